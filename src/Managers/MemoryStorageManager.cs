/*
 * Keeps arbitrary objects in memory under string keys for as long as the component exists. This
 * gives one part of the game a place to leave data for another. Awake creates the backing
 * Hashtable, so no other method may be called before Awake has run. Save, Delete, Clear and
 * PopLoad lock on the table, while Exists and Load read without taking the lock. Load wraps
 * results in Some or None. PopLoad combines Load and Delete under one lock for one-shot handoffs.
 * StorageKey gathers the named key strings.
 */
namespace Selririx.Moefan.Managers
{
    using Selririx.Framework;
    using Selririx.Moefan.Utils;
    using System;
    using System.Collections;

    public class MemoryStorageManager : ApplicationSelririxMonoBehaviour<MemoryStorageManager>
    {
        /// <summary>
        /// This is both the storage and the lock object for every mutating method. It stays null
        /// until Awake assigns it.
        /// </summary>
        private Hashtable hash;

        private void Awake()
        {
            this.hash = new Hashtable();
        }

        /// <summary>
        /// Removes all entries under the lock; any Option already returned by Load still holds its
        /// own value.
        /// </summary>
        public void Clear()
        {
            lock (this.hash)
            {
                this.hash.Clear();
            }
        }

        /// <summary>
        /// Removing a key that is not present leaves the table unchanged; Hashtable.Remove does not
        /// throw for a missing key.
        /// </summary>
        public void Delete(string key)
        {
            lock (this.hash)
            {
                this.hash.Remove(key);
            }
        }

        /// <summary>
        /// Hashtable accepts null values, so a key saved with null gives true here while Load
        /// returns None for it.
        /// </summary>
        public bool Exists(string key)
        {
            return this.hash.Contains(key);
        }

        /// <summary>
        /// The indexer returns null for a missing key, so a missing key and a key holding null both
        /// give None. A stored object that is not a T makes the cast throw InvalidCastException. A
        /// boxed value type such as int 0 is non-null and comes back as Some(0).
        /// </summary>
        public Option<T> Load<T>(string key)
        {
            object obj2 = this.hash[key];
            return ((obj2 != null) ? (Option<T>) new Some<T>((T) obj2) : new None<T>());
        }

        /// <summary>
        /// The lock is held across both steps, so no other locked writer can change the entry
        /// between the read and the removal. Delete's nested lock on the same object is allowed
        /// because C# locks are re-entrant on the same thread. A missing key returns None and
        /// removes nothing.
        /// </summary>
        public Option<T> PopLoad<T>(string key)
        {
            Option<T> option;
            lock (this.hash)
            {
                option = this.Load<T>(key);
                this.Delete(key);
            }
            return option;
        }

        /// <summary>
        /// Replaces any existing value for the key; value types are boxed, and saving null makes
        /// Exists true while Load gives None.
        /// </summary>
        public void Save<T>(string key, T value)
        {
            lock (this.hash)
            {
                this.hash[key] = value;
            }
        }

        /// <summary>
        /// Keys are compared by string content, so a new constant whose text matches an existing
        /// one would share that entry.
        /// </summary>
        public static class StorageKey
        {
            public static readonly string TitleCallVoiceId = "TitleCallVoiceId";
            public static readonly string QuestTransaction = "QuestTransaction";
            public static readonly string QuestFinishResult = "QuestFinishResult";
            public static readonly string SelectedArea = "SelectedArea";
            public static readonly string SelectedQuest = "SelectedQuest";
            public static readonly string DateReplayAlbumResult = "DateReplayAlbumResult";
            public static readonly string StoryPlan = "StoryPlan";
            public static readonly string StoryPlanBackgroundId = "StoryPlanBackgroundId";
            public static readonly string StoryPlanSkipActive = "StoryPlanSkipActive";
            public static readonly string StoryPlanNextScene = "StoryPlanNextScene";
            public static readonly string OpenedQuest = "OpenedQuest";
            public static readonly string OpenedArea = "OpenedArea";
            public static readonly string SelectedAreaId = "SelectedAreaId";
            public static readonly string SpecialQuestTransition = "SpecialQuestTransition";
            public static readonly string MonsterListInitMode = "MonsterList.InitMode";
            public static readonly string GachaDrawResult = "GachaDirector.GachaDrawResult";
            public static readonly string TutorialGachaDrawResult = "GachaDirector.TutorialGachaDrawResult";
            public static readonly string DrawingGacha = "GachaDirector.DrawingGacha";
            public static readonly string DrawingGachaBanner = "GachaDirector.DrawingGachaBanner";
            public static readonly string EvolutionResult = "EvolutionDirector.EvolutionResult";
            public static readonly string EnhancedTemporaryUserMonsterIdName = "MonsterEnhancedTemporaryUserMonsterIdName";
            public static readonly string CurrencyItemReserveUpdate = "CurrencyItemService.ReserveUpdate";
            public static readonly string UpdateRecommendFriend = "FriendService.UpdateRecommendFriend";
            public static readonly string UpdateRecievedPetition = "FriendService.UpdateRecievedPetition";
            public static readonly string UpdateSentPetition = "FriendService.UpdateSentPetition";
            public static readonly string UpdateFriend = "FriendService.UpdateFriend";
            public static readonly string LoginBonueReceived = "LoginBonusReceiveService.Receive";
            public static readonly string PresentReserve = "PresentReceiveService.ReserveUpdate";
            public static readonly string MissionUpdate = "MissionReadService.MissionUpdate";
            public static readonly string QuestUpdated = "QuestService.Updated";
            public static readonly string HelpCategory = "HelpCategory";
            public static readonly string UsableMoneyLimitation = "UsableMoneyLimitation";
            public static readonly string IsReadNotice = "IsReadNotice";
            public static readonly string WebViewLoadingSceneArgs = "WebViewLoadingSceneArgs";
            public static readonly string HomeGreetingUserMonsterIdFromResult = "HomeGreetingUserMonsterIdFromResult";
            public static readonly string DefaultFont = "Fonts_Default";
            public static readonly string LastLoginTime = "DatabaseDownloadService.LastLoginTime";
            public static readonly string SortFilterWindowSortTabIsActive = "OverlayMonsterListSortFilterWindowController.SortTabIsActive";
            public static readonly string ScenarioAlbumsUpdated = "ScenarioAlbumService.AlbumsUpdated";
            public static readonly string ScenarioChaptersUpdated = "ScenarioAlbumService.ChaptersUpdated";
            public static readonly string ScenarioAlbumInitialAlbumId = "ScenarioAlbumInitialAlbumId";
            public static readonly string ScenarioAlbumInitialVerticalNormalizedPosition = "ScenarioAlbumInitialVerticalNormalizedPosition";
            public static readonly string ScenarioAlbumInitialMonster = "ScenarioAlbumInitialMonster";
            public static readonly string SelectedCastleQuest = "CastleQuest.SelectedCastleQuest";
            public static readonly string CastleQuestUpdated = "CastleQuestService.Updated";
            public static readonly string CastleQuestRankingUpdated = "CastleQuestRankingService.Updated";
            public static readonly string MonsterListSorted = "UserMonsterListController.MonsterListSorted";
            public static readonly string UserKitchenUpdated = "UserKitchen.Updated";
            public static readonly string KitchenRecipeSelectedTabRank = "UserKitchen.KitchenRecipeSelectedTabRank";
            public static readonly string UserFoodsUpdated = "UserFoods.Updated";
            public static readonly string UserMonsterIdForDining = "UserMonsterIdForDining";
            public static readonly string UserMonsterSlotIdxForDining = "UserMonsterSlotIdxForDining";
            public static readonly string TitleReplaceCheckEnded = "TitleReplaceCheckEnded";
            public static readonly string InquireNewerNoticeEnded = "InquireNewerNoticeEnded";
            public static readonly string TutorialBackgroundDownload = "TutorialBackgroundDownload";
            public static readonly string TutorialSkipConfirm = "TutorialSkipConfirm";
            public static readonly string NowForAreaQuestPointOverride = "NowForAreaQuestPointOverride";
            public static readonly string MissionFirstProgressionApiRequest = "MissionFirstProgressionApiRequest";
        }
    }
}
