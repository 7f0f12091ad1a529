/*
 * Shows one monster's scenario album entry. Initialize must run before Render to store the wrapped
 * monster, its Monster and the list's scroll position. Render sets the element background, loads
 * the battle image asynchronously, and adds a first-get cell. For Normal-category monsters it also
 * adds date cells according to the highest love level read for the race. Clicking cell 0 hides the
 * window and plays the get direction, showing the window again afterwards. Any other cell saves
 * restore data, fetches replay data from the API and loads DateTalk.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
    public class MonsterScenarioAlbumDetailWindowController : OverlayWindowContentController
    {
        public Image battleImage;
        public Image backgroundElementImage;
        public Sprite[] backgroundSprites;
        public GameObject cellsContainer;
        public GameObject monsterScenarioCellPrefab;
        public GameObject monsterGetDirectorPrefab;
        public GameObject rootContainer;

        /// <summary>
        /// These indexes map each element to a slot in backgroundSprites: Fire 0, Water 1, Air 2,
        /// Earth 3.
        /// </summary>
        private int WaterSpriteIndex = 1;
        private int AirSpriteIndex = 2;
        private int EarthSpriteIndex = 3;
        private int FireSpriteIndex = 0;

        private UserRaceCollectionDao userRaceCollectionDao;

        private WrappedUserMonster wrappedUserMonster;
        private Monster monster;
        /// <summary>
        /// This value is only kept here and written to memory storage before leaving for DateTalk.
        /// </summary>
        private float verticalNormalizedPosition;

        public void Initialize(WrappedUserMonster wrappedUserMonster, float verticalNormalizedPosition)
        {
            this.userRaceCollectionDao = new UserRaceCollectionDao();

            this.wrappedUserMonster = wrappedUserMonster;
            this.monster = this.wrappedUserMonster.Monster;
            this.verticalNormalizedPosition = verticalNormalizedPosition;
        }

        public void Render()
        {
            SetBackground();
            StartLoadBattleImage();

            LoadFirstGetCell();
            if (monster.GetCategory() == Monster.Category.Normal) {
                StartLoadDateScenarioCells();
            }

            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => Close());
        }

        private void StartLoadBattleImage()
        {
            // The image stays transparent until the sprite arrives. The callback can fire after
            // the window is destroyed, and Unity's overloaded null check on this and battleImage
            // skips the update in that case.
            battleImage.color = Color.clear;
            ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.AnSyncReadBattleImage(
                monster.GetBattleImageId(),
                (sprite) => {
                    if ((this != null) && (this.battleImage != null)) {
                        battleImage.color = Color.white;
                        battleImage.sprite = sprite;
                    }
                }
            );
        }

        private void LoadFirstGetCell()
        {
            CreateCell(0, "初ゲット");
        }

        private void StartLoadDateScenarioCells()
        {
            StartCoroutine(LoadDateScenarioCellsCoroutine());
        }

        private IEnumerator LoadDateScenarioCellsCoroutine()
        {
            // If no collection record exists the level stays 1, so no date cells are added.
            int maxLoveLevel = 1;
            bool wait = true;

            // The lookup is handed to SimpleThreadManager. The coroutine polls the wait flag every
            // frame until the result callback clears it.
            ApplicationSelririxMonoBehaviour<SimpleThreadManager>.Instance.Request(() => {
                Option<UserRaceCollection> option = this.userRaceCollectionDao.FindByRace(this.monster.race);
                if (option.IsDefined()) {
                    maxLoveLevel = option.Get().maxLoveLevel;
                }
                return maxLoveLevel;
            }, (result) => {
                maxLoveLevel = (int)result;
                wait = false;
            });

            while(wait) {
                yield return new WaitForEndOfFrame();
            }

            // Thresholds: level 2 adds cell 1, level 3 adds cells 1 and 2, and level 4 or more
            // adds cells 1 to 4. Cell 4 always comes with cell 3. A yield between cells spreads
            // instantiation over frames.
            if (1 < maxLoveLevel) {
                CreateCell(1, "初めてのデート");
                yield return new WaitForEndOfFrame();
            }
            if (2 < maxLoveLevel) {
                CreateCell(2, "素敵なデート");
                yield return new WaitForEndOfFrame();
            }
            if (3 < maxLoveLevel) {
                CreateCell(3, "クライマックスデート");
                yield return new WaitForEndOfFrame();

                CreateCell(4, "ラブラブデート♥");
            }
        }

        private void SetBackground()
        {
            var element = wrappedUserMonster.Element;
            // An element outside the four cases keeps index 0, the Fire sprite.
            var index = 0;
            switch (element) {
                case Element.Fire:  index = FireSpriteIndex;    break;
                case Element.Water: index = WaterSpriteIndex;   break;
                case Element.Air:   index = AirSpriteIndex;     break;
                case Element.Earth: index = EarthSpriteIndex;   break;
            }
            backgroundElementImage.sprite = backgroundSprites[index];
        }

        private void CreateCell(int id, string title)
        {
            // Each cell reports its id back through OnClickCell. Id 0 is the first-get cell and
            // ids 1 to 4 are scenario levels passed to the replay request.
            var cell = GameObject.Instantiate(monsterScenarioCellPrefab);
            cellsContainer.AppendChild(cell);

            var controller = cell.GetComponent<MonsterScenarioCellController>();
            controller.Initialize(id, title);
            controller.onClick += this.OnClickCell;
            controller.Render();
        }

        private void OnClickCell(int id)
        {
            if (id == 0) {
                this.OnClickFirstGet();
            } else {
                this.OnClickDate(id);
            }
        }

        private void OnClickFirstGet()
		{
            // The window is hidden after the fade and the director is created. Render's callback
            // shows the window again and destroys the director.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.3f, () => {
                this.Hide();

                var director = GameObject.Instantiate(monsterGetDirectorPrefab);
                var controller = director.GetComponent<MonsterGetDirectionController>();
                controller.Initialize(this.wrappedUserMonster, true, false);
                controller.Render(() => {
                    this.Show();
                    GameObject.Destroy(director);
                });
            });
        }

        private void OnClickDate(int scenarioLevel)
        {
            // Three values are saved before the scene change so the album can be restored: the
            // initial album id, the list scroll position and the wrapped monster.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
                MemoryStorageManager.StorageKey.ScenarioAlbumInitialAlbumId,
                -1L
            );
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
                MemoryStorageManager.StorageKey.ScenarioAlbumInitialVerticalNormalizedPosition,
                verticalNormalizedPosition
            );
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
                MemoryStorageManager.StorageKey.ScenarioAlbumInitialMonster,
                wrappedUserMonster
            );

            // The replay result is stored under DateReplayAlbumResult before DateTalk loads.
            StartCoroutine(DateReplayCoroutine(scenarioLevel, (DateReplayAlbumResult result) => {
                ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(
                    MemoryStorageManager.StorageKey.DateReplayAlbumResult,
                    result
                );
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, () => {
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.DateTalk);
                });
            }));
        }

        /// <summary>
        /// Sends the replay request for this monster and level. The coroutine waits each frame
        /// until the success handler sets result and clears wait, then passes result to the
        /// callback.
        /// </summary>
        private IEnumerator DateReplayCoroutine(int scenarioLevel, Action<DateReplayAlbumResult> callback) {
            DateReplayAlbumResult result = null;
            bool wait = true;

            var request = new DateReplayAlbumApiRequest(this.monster.id, scenarioLevel) {
                ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<DateReplayAlbumResult>>((res) => {
                    var response = (ApiResponse<ApiDataSimple<DateReplayAlbumResult>>)res.GetApiResponse();
                    result = response.Data.entry;
                    wait = false;
                }, (res) => true)
            };
            request.Send();

            while(wait) {
                yield return new WaitForEndOfFrame();
            }

            callback(result);
        }

        /// <summary>
        /// Show and Hide are mirror images: they switch the global menu layout, the background and
        /// the root container together.
        /// </summary>
        private void Show()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.ScenarioAlbum);
            BackgroundOn();
            rootContainer.SetActive(true);
        }

        private void Hide()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.None);
            BackgroundOff();
            rootContainer.SetActive(false);
        }

        /// <summary>
        /// Render pushed a back-key action that calls Close. The button path closes the window and
        /// also removes the first back-key action.
        /// </summary>
        public void OnCloseButton()
        {
            Close();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
        }
    }
}
