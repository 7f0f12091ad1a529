/*
 * Combines a character picture or Emote animation with a talk balloon. Awake loads the
 * configuration, which the emote setters read for the bust scale, so they depend on Awake having
 * run. Each emote load resets the player to the neutral timeline label. The DisplayOn overloads
 * forward to TalkBalloonController; those taking a timeline switch the player's label first and
 * wrap the caller's callback so the label returns to neutral when the balloon reports completion.
 * The voice overloads also start a clip before showing the balloon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Controllers.Common
{
    /// <summary>
    /// キャラクター+会話ウィンドウを制御するコントローラー.
    /// </summary>
    public class CharacterTalkBalloonController : SelririxMonoBehaviour
    {
        /// <summary>
        /// キャラクター画像プレイヤー.
        /// </summary>
        public EmotePlayer player;

        /// <summary>
        /// キャラクター画像.
        /// </summary>
        public Image characterSpriteRenderer;

        /// <summary>
        /// 会話コントローラー.
        /// </summary>
        public TalkBalloonController talkBalloonController;

        /// <summary>
        /// 位置制御.
        /// </summary>
        private CanvasRelativePositioner canvasRelativePositioner;

        /// <summary>
        /// Held for the component's lifetime; only EmoteBustActionScale is read from it, by both
        /// emote setters.
        /// </summary>
        private Configuration configuration;

        /// <summary>
        /// 起動時処理.
        /// </summary>
        private void Awake()
        {
            var dao = new ConfigurationDao();
            configuration = dao.LoadOrException();
        }

        /// <summary>
        /// キャラクター画像設定.
        /// </summary>
        /// <param name="monsterId">モンスターID.</param>
        public void SetCharacterSprite(long monsterId)
        {
            // Sets only the static image; the Emote player is left untouched.
            var sprite = MonsterResourceManager.Instance.ReadStandImage(monsterId);
            characterSpriteRenderer.sprite = sprite;
        }
        
        /// <summary>
        /// キャラクターエモーション設定.
        /// （ タイムラインの指定は行なっていないので必要に応じて mainTimelineLabel を使用する必要あり ）.
        /// </summary>
        /// <param name="monsterId">モンスターID.</param>
        /// <param name="isNPC">NPCとして読み込むかどうか.</param>
        public void SetCharacterEmote(long monsterId, bool isNPC = false)
        {
            // Loads synchronously, then applies the configured bust scale and overwrites any
            // earlier timeline with the neutral label.
            player.LoadData(MonsterResourceManager.Instance.ReadEmote(monsterId, isNPC));
            player.bustScale = configuration.EmoteBustActionScale;
            player.mainTimelineLabel = "ニュートラル";
        }
        
        /// <summary>
        /// 非同期でキャラクターエモーションを設定.
        /// （ タイムラインの指定は行なっていないので必要に応じて mainTimelineLabel を使用する必要あり ）.
        /// </summary>
        /// <param name="monsterId">モンスターID.</param>
        /// <param name="isNPC">NPCとして読み込むかどうか.</param>
        public void AnsyncSetCharacterEmote(long monsterId, bool isNPC = false, Action callback = null)
        {
            // The bytes can arrive later, after this component may have been destroyed.
            MonsterResourceManager.Instance.AnSyncReadEmote(monsterId, isNPC, (bytes) =>
            {
                // Unity's overloaded equality makes `this` compare equal to null once the
                // component is destroyed, so a late load is dropped and the caller's callback is
                // not invoked in that case.
                if (this != null && player != null) {
                    player.LoadData(bytes);
                    player.bustScale = configuration.EmoteBustActionScale;
                    player.mainTimelineLabel = "ニュートラル";

                    // コールバック
                    if (callback != null) callback ();
                }
            });
        }
        
        /// <summary>
        /// 会話ウィンドウ表示.
        /// </summary>
        /// <param name="name">キャラクター名.</param>
        /// <param name="talk">会話内容.</param>
        /// <param name="callback">会話ウィンドウを表示完了時に呼ばれるコールバック.</param>
        public void DisplayOn(string name, string talk, Action callback = null)
        {
            // The timeline is not changed here and the callback is passed through unwrapped, so
            // the label is not reset afterwards.
            talkBalloonController.DisplayOn(name, talk, callback);
        }

        /// <summary>
        /// 会話ウィンドウ表示.
        /// </summary>
        /// <param name="name">キャラクター名.</param>
        /// <param name="talk">会話内容（複数行）.</param>
        /// <param name="callback">会話ウィンドウを表示完了時に呼ばれるコールバック.</param>
        public void DisplayOn(string name, string[] talk, Action callback = null)
        {
            talkBalloonController.DisplayOn(name, talk, callback);
        }
        
        /// <summary>
        /// エモーション + 会話ウィンドウ表示.
        /// </summary>
        /// <param name="name">キャラクター名.</param>
        /// <param name="timeLine">タイムライン名.</param>
        /// <param name="talk">会話内容.</param>
        /// <param name="callback">会話ウィンドウを表示完了時に呼ばれるコールバック.</param>
        public void DisplayOn(string name, string timeLine, string talk, Action callback = null)
        {
            // A null or empty timeline keeps whatever label is playing, but completion still
            // resets it to neutral.
            if (timeLine != null && timeLine != string.Empty)
            {
                player.mainTimelineLabel = timeLine;
            }
            
            // The wrapper restores the neutral label before the caller's callback, so the callback
            // sees the player already back in neutral.
            talkBalloonController.DisplayOn(name, talk, () => {
                player.mainTimelineLabel = "ニュートラル";
                if (callback != null)
                {
                    callback();
                }
            });
        }
        
        /// <summary>
        /// エモーション + 会話ウィンドウ表示.
        /// </summary>
        /// <param name="name">キャラクター名.</param>
        /// <param name="timeLine">タイムライン名.</param>
        /// <param name="talk">会話内容（複数行）.</param>
        /// <param name="callback">会話ウィンドウを表示完了時に呼ばれるコールバック.</param>
        public void DisplayOn(string name, string timeLine, string[] talk, Action callback = null)
        {
            // Unlike the single-string overload, there is no empty check, so a null or empty
            // timeline is assigned as given.
            player.mainTimelineLabel = timeLine;
            talkBalloonController.DisplayOn(name, talk, () => {
                player.mainTimelineLabel = "ニュートラル";
                if (callback != null)
                {
                    callback();
                }
            });
        }
        
        /// <summary>
        /// エモーション + ボイス再生 + 会話ウィンドウ表示.
        /// </summary>
        /// <param name="name">キャラクター名.</param>
        /// <param name="timeLine">タイムライン名.</param>
        /// <param name="talk">会話内容（複数行）.</param>
        /// <param name="callback">会話ウィンドウを表示完了時に呼ばれるコールバック.</param>
        public void DisplayOn(long monsterId, string name, string timeLine, string[] talk, string voice, Action callback = null)
        {
            player.mainTimelineLabel = timeLine;
            // When voice is empty, no clip is read and only the timeline and balloon are shown.
            if (!voice.IsEmpty())
            {
                var clip = MonsterResourceManager.Instance.ReadVoice(monsterId, voice);
                // The clip starts before the balloon appears and is not stopped by the completion
                // wrapper.
                AudioManager.PlayForVoice(clip);
            }

            talkBalloonController.DisplayOn(name, talk, () => {
                player.mainTimelineLabel = "ニュートラル";
                if (callback != null)
                {
                    callback();
                }
            });
        }
        
        /// <summary>
        /// エモーション + ボイス再生 + 会話ウィンドウ表示.
        /// </summary>
        /// <param name="name">キャラクター名.</param>
        /// <param name="timeLine">タイムライン名.</param>
        /// <param name="talk">会話内容.</param>
        /// <param name="callback">会話ウィンドウを表示完了時に呼ばれるコールバック.</param>
        public void DisplayOn(long monsterId, string name, string timeLine, string talk, string voice, Action callback = null)
        {
            // Same order as the multi-line voice overload: timeline first, then voice, then the
            // balloon.
            player.mainTimelineLabel = timeLine;
            if (!voice.IsEmpty())
            {
                var clip = MonsterResourceManager.Instance.ReadVoice(monsterId, voice);
                AudioManager.PlayForVoice(clip);
            }

            talkBalloonController.DisplayOn(name, talk, () => {
                player.mainTimelineLabel = "ニュートラル";
                if (callback != null) { callback(); }
                });
        }
        
        /// <summary>
        /// 会話ウィンドウ非表示.
        /// </summary>
        public void DisplayOff()
        {
            Debug.Log("---------------- CharacterTalkBalloonController Call DisplayOff");
            talkBalloonController.DisplayOff();
        }
        
        /// <summary>
        /// X座標移動.
        /// </summary>
        /// <param name="addX">加算するX値.</param>
        public void SetSlideXPosition(float addX)
        {
            // The positioner is fetched lazily from the player's GameObject on the first call and
            // cached for later calls.
            if (canvasRelativePositioner == null) {
                canvasRelativePositioner = player.GetComponent<CanvasRelativePositioner>();
            }
            // Both offsets move by addX and accumulate across calls; for example, addX 50 with
            // anchoredPosition (100, 20) gives (150, 20) and raises relativePosition.x by 50.
            canvasRelativePositioner.relativePosition.x += addX;
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x + addX, rectTransform.anchoredPosition.y);
        }
    }
}
