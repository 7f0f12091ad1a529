/*
 * Shows a monster in the detail window either as its battle sprite on an Image or as an
 * instantiated emote character, and switches between the two on request. The first Initialize
 * overload loads the battle sprite asynchronously and runs the caller's callback once the sprite
 * arrives. The second overload takes a sprite that is already loaded and starts no load. Finalize
 * clears the state and bumps a generation counter, so a load that finishes afterwards is ignored.
 * CachedMonsterBattleSprite survives Finalize, which lets the sprite be reused when the view is
 * rebuilt.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Common.MonsterCell.Detail
{
    public class UserMonsterDetailWindowCharacterController : SelririxMonoBehaviour
    {
        public GameObject characterCanvas; 
        public Image battleImage;
        public GameObject emoteCharacterPrefab;
        [SortingLayer, SerializeField]
        public string layerName;
        [SerializeField]
        public int sortingOrder;
        public Vector2 emotePosition;
        public bool Initialized { get; private set; }
        public Sprite MonsterBattleSprite { get; private set; }
        /// <summary>
        /// Unlike MonsterBattleSprite, this is not cleared by Finalize, so the window can rebuild
        /// the view without reloading.
        /// </summary>
        public Sprite CachedMonsterBattleSprite { get; private set; }
        public enum ViewType {
            Battle,
            Emote
        }
        /// <summary>
        /// Finalize keeps this value and the sprite-taking Initialize does not set it, so a
        /// re-initialized view renders in the mode it had before.
        /// </summary>
        public ViewType CurrentViewType { get; private set; }
        public Action OnRenderWithViewTypeBattle;
        public Action OnRenderWithViewTypeEmote;

        private Monster monster;
        private Canvas rootCanvas;
        private GameObject emoteCharacterInstance;
        private Configuration configuration;
        /// <summary>
        /// Finalize increments this. Each load captures the value when it starts and discards its
        /// result if the value no longer matches.
        /// </summary>
        private int loadGeneration;

        public void Initialize(Configuration configuration, Monster monster, Canvas rootCanvas, 
            ViewType viewType, Action callback)
        {
            this.configuration = configuration;
            this.monster = monster;
            this.rootCanvas = rootCanvas;
            CurrentViewType = viewType;
            // The image stays hidden until a render assigns the sprite. The callback runs only if
            // the load passes the checks in AnsyncLoadBattleImage; otherwise it never runs.
            battleImage.color = Color.clear;
            Initialized = true;

            AnsyncLoadBattleImage(() => {
                callback();
            });
        }
        public void Initialize(Configuration configuration, Monster monster, Canvas rootCanvas,
           Sprite monsterBattleSprite)
        {
            this.configuration = configuration;
            this.monster = monster;
            this.rootCanvas = rootCanvas;
            battleImage.color = Color.clear;
            Initialized = true;
            MonsterBattleSprite = monsterBattleSprite;
            CachedMonsterBattleSprite = monsterBattleSprite;
        }

        /// <summary>
        /// Does nothing when not initialized. It destroys any emote instance, so the next emote
        /// render creates a new one.
        /// </summary>
        public void Finalize()
        {
            if (!Initialized)
            {
                return;
            }
            monster = null;
            rootCanvas = null;
            battleImage.color = Color.clear;
            battleImage.overrideSprite = null;
            MonsterBattleSprite = null;
            loadGeneration++;
            FinalizeEmote();
            Initialized = false;
        }

        private void FinalizeEmote()
        {
            if (emoteCharacterInstance != null)
            {
                Destroy(emoteCharacterInstance);
                emoteCharacterInstance = null;
            }
        }

        private void AnsyncLoadBattleImage(Action callback) {
            MonsterResourceManager monsterResourceManager = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance;
            int requestGeneration = loadGeneration;
            // The result is dropped if the component has been destroyed, has been finalized (the
            // generation changed) or already shows an override sprite. Only in the remaining case
            // are both sprite properties set and the callback run. The sprite is stored here but
            // not drawn.
            monsterResourceManager.AnSyncReadBattleImage(monster.GetBattleImageId(), (sprite) => {
                // 非同期処理の解決が遅い場合のことも考え、ここで存在チェックをする
                if (this != null && battleImage != null && battleImage.overrideSprite == null && Initialized
                    && requestGeneration == loadGeneration)
                {
                    MonsterBattleSprite = sprite;
                    CachedMonsterBattleSprite = sprite;
                    callback();
                } 
            });
        }

        /// <summary>
        /// Battle switches to Emote and Emote switches to Battle. Each render updates
        /// CurrentViewType and fires the matching notification.
        /// </summary>
        public void RenderWithToggleViewType()
        {
            if (!Initialized)
            {
                return;
            }
            switch (CurrentViewType)
            {
                case ViewType.Battle:
                    RenderWithViewTypeEmote();
                    break;
                case ViewType.Emote:
                    RenderWithViewTypeBattle();
                    break;
                default:
                    throw new InvalidOperationException("unsupport ImageType: " + CurrentViewType);
            }
        }

        public void RenderWithCurrentViewType() {
            if (!this.Initialized) {
                return;
            }
            switch (CurrentViewType) {
                case ViewType.Battle:
                    RenderWithViewTypeBattle();
                    break;
                case ViewType.Emote:
                    RenderWithViewTypeEmote();
                    break;
                default:
                    throw new InvalidOperationException("unsupport ImageType: " + CurrentViewType);
            }
        }

        private void RenderWithViewTypeBattle()
        {
            if (!Initialized)
            {
                return;
            }
            // Leaving emote mode destroys the emote instance. If no battle sprite has loaded yet,
            // the image stays clear, but the mode still becomes Battle and the notification still
            // fires.
            FinalizeEmote();
            if (MonsterBattleSprite != null)
            {
                battleImage.overrideSprite = MonsterBattleSprite;
                battleImage.color = Color.white;
            }
            CurrentViewType = ViewType.Battle;
            if (OnRenderWithViewTypeBattle != null) {
                OnRenderWithViewTypeBattle();
            }
        }

        private void RenderWithViewTypeEmote()
        {
            if (!Initialized)
            {
                return;
            }
            battleImage.color = Color.clear;
            // An existing instance is reused. A new one is parented under characterCanvas without
            // keeping its world position, configured with the sorting layer, order and position
            // fields, and loads the monster with no completion callback.
            if (emoteCharacterInstance == null)
            {
                emoteCharacterInstance = Instantiate(emoteCharacterPrefab);
                characterCanvas.AppendChild(emoteCharacterInstance, false);
                CanvasEmoteCharacterController cec = emoteCharacterInstance.GetComponent<CanvasEmoteCharacterController>();
                cec.Initialize(rootCanvas, layerName, sortingOrder,emotePosition,configuration);
                cec.AnsyncLoad(monster, null);
            }
            CurrentViewType = ViewType.Emote;
            if (OnRenderWithViewTypeEmote != null) {
                OnRenderWithViewTypeEmote();
            }
        }
    }
}
