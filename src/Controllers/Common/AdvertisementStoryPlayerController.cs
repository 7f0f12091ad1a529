/*
 * Plays one or more advertisement stories in order, each shown between fades to and from black.
 * Initialize must run first to attach a ScenarioAlbumService. Play checks the initialized and
 * Playing flags, optionally calls ReserveUpdate on the service, and starts a coroutine. The
 * coroutine fades the global menu out and calls OnFadeOutBeforePlay. For each advertisement it
 * instantiates a story player from the prefab, deserializes the scenario JSON into a Story,
 * applies the background options, fades in, waits for the player's completion callback, then fades
 * out and destroys the instance. Afterwards it calls OnFadeOutAfterPlay, fades back in, clears
 * Playing and calls the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.Common
{
    public class AdvertisementStoryPlayerController : SelririxMonoBehaviour
    {

        //------------------------------------------------------------
        // Public ---
        //------------------------------------------------------------
        public bool Playing { get; private set; }
        /// <summary>
        /// Called once the screen is black, before the first story player is created; a frame is
        /// yielded after it runs.
        /// </summary>
        public Action OnFadeOutBeforePlay { private get; set; }
        /// <summary>
        /// Called after the last story player is destroyed, while the screen is still black.
        /// </summary>
        public Action OnFadeOutAfterPlay { private get; set; }
       
        /// <summary>
        /// Instantiated as a child once per advertisement; its StoryPlayerController is used
        /// without a null check, so the prefab must carry one.
        /// </summary>
        public GameObject storyPlayerPrefab;

        /// <summary>
        /// Only the first call takes effect; later calls keep the first service, even if a
        /// different one is passed.
        /// </summary>
        public void Initialize(ScenarioAlbumService scenarioAlbumService)
        {
            if (initialized) return;
            this.scenarioAlbumService = scenarioAlbumService;
            initialized = true;
        }

        /// <summary>
        /// Builds a service from new DAO instances; like the other overload, it does nothing once
        /// initialized.
        /// </summary>
        public void Initialize()
        {
            Initialize(new ScenarioAlbumService(new ScenarioAlbumDao(), new ScenarioAlbumChapterDao()));
        }


        /// <summary>
        /// Wraps the single advertisement in a one-element list and uses the list overload.
        /// </summary>
        public void Play(Advertisement advertisement, Action onFinish, bool reserve = true)
        {
            var advertisements = new List<Advertisement>();
            advertisements.Add(advertisement);
            Play(advertisements, onFinish, reserve);
        }

        /// <summary>
        /// Throws InvalidOperationException before Initialize or while a playback is running, so
        /// callers must wait for onFinish before calling again. onFinish is invoked without a null
        /// check.
        /// </summary>
        public void Play(List<Advertisement> advertisements, Action onFinish, bool reserve = true)
        {
            if (!initialized) throw new InvalidOperationException("not initialied");
            if (Playing) throw new InvalidOperationException("can't initialize. this instance is playing.");

            // Set before the coroutine starts, so a second Play in the same frame is rejected.
            Playing = true;

            if (reserve)
            {
                scenarioAlbumService.ReserveUpdate();
            }

            // The wrapper clears Playing before calling onFinish, so the callback can start a new
            // Play.
            StartCoroutine(PlayCoroutine(advertisements, () =>
            {
                Playing = false;
                onFinish();
            }));
        }

        //------------------------------------------------------------
        // Private vars ---
        //------------------------------------------------------------
        private bool initialized = false;
        private ScenarioAlbumService scenarioAlbumService;
        
        //------------------------------------------------------------
        // Private methods ---
        //------------------------------------------------------------
        private IEnumerator PlayCoroutine(List<Advertisement> advertisements, Action onFinish)
        {
            // Fades only when the screen is not already faded out; the 0.6 second wait outlasts
            // the 0.5 second fade.
            if (!GlobalMenuManager.Instance.IsFadeOut())
            {
                GlobalMenuManager.Instance.FadeOut(0.5f, Color.black);
                yield return new WaitForSeconds(0.6f);
            }

            if(OnFadeOutBeforePlay != null){
                OnFadeOutBeforePlay();
                yield return new WaitForEndOfFrame();    
            }

            // With an empty list the loop is skipped, but the fade out, both hooks, the final fade
            // in and onFinish still run.
            for (int i = 0; i < advertisements.Count; i++)
            {
                var advertisement = advertisements[i];
                string scenario = advertisement.GetScenarioScript().GetOrException();
                // A frame is yielded between instantiation, deserialization and initialization, so
                // the setup is spread over several frames while the screen stays black.
                GameObject storyPlayerInstance = InstantiateAsChild(storyPlayerPrefab);
                yield return new WaitForEndOfFrame();

                // シナリオを生成
                Selririx.Moefan.Models.Entities.Story story = JsonReader.Deserialize<Selririx.Moefan.Models.Entities.Story>(scenario);
                yield return new WaitForEndOfFrame();
               
                // ストーリーコントローラを初期化
                var storyPlayerController = storyPlayerInstance.GetComponent<StoryPlayerController>();
                storyPlayerController.Initialize(story);
                yield return new WaitForEndOfFrame();

                // 背景を差し替え
                advertisement.GetStoryOption().ForEach((o) =>
                {
                    // Each story option replaces a background area on the initialized player,
                    // chosen by its backgroundId and type.
                    storyPlayerController.SetBackgroundArea(o.backgroundId, o.type);
                });


                yield return new WaitForEndOfFrame();
                // Fades in only after setup, with a 0.5 second wait that outlasts the 0.4 second
                // fade.
                GlobalMenuManager.Instance.FadeIn(0.4f);
                yield return new WaitForSeconds(0.5f);

                // 再生
                var wait = true;
                // The loop below polls the flag once per frame until the player's completion
                // callback clears it; until then the coroutine stays here.
                storyPlayerController.TurnSkipButton(true);
                storyPlayerController.Play(() =>
                {
                    wait = false;
                });
                while(wait){
                    yield return new WaitForEndOfFrame();    
                }

                // Fades to black before destroying the instance, so the next story or the
                // after-play hook starts on a black screen.
                GlobalMenuManager.Instance.FadeOut(0.3f, Color.black);
                yield return new WaitForSeconds(0.4f);

                Destroy(storyPlayerInstance);
                yield return new WaitForEndOfFrame();
            }

            if(OnFadeOutAfterPlay != null){
                OnFadeOutAfterPlay();
                yield return new WaitForEndOfFrame();    
            }
            
            // The final fade in runs after the last story and the hook; onFinish follows once the
            // 0.5 second wait ends.
            GlobalMenuManager.Instance.FadeIn(0.4f);
            yield return new WaitForSeconds(0.5f);

            onFinish();
        }
    }
}
