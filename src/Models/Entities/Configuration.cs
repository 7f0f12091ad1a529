/*
 * Client-wide settings delivered as one record: stone costs, monster stock limits, loading images
 * and tips, feature flags, gacha direction settings, castle and kitchen settings, per-monster stat
 * bonuses, rarity protection flags and BGM overrides. The nested classes give the shape of the
 * nested parts. Only EmoteBustActionScale and the BGMOverride mode checks compute anything;
 * everything else is read as stored.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class Configuration
    {
        public class Tip
        {
            public string title;
            public string description;
        }

        /// <summary>
        /// Groups the draw-stage and result-stage gacha direction values.
        /// </summary>
        public class GachaDirectionSetting
        {
            public GachaDrawDirectionSetting draw;

            public GachaResultDirectionSetting result;
        }

        /// <summary>
        /// One GachaDrawDirectionRate for each case: new rarity 5, rarity 5, and all others.
        /// </summary>
        public class GachaDrawDirectionSetting
        {
            public GachaDrawDirectionRate caseNewRare5;

            public GachaDrawDirectionRate caseRare5;

            public GachaDrawDirectionRate caseOther;
        }

        public class GachaDrawDirectionRate
        {
            public int level4;

            public int level3;

            public int level2;
        }

        public class GachaResultDirectionSetting
        {
            public int transformNewRare5;
        }

        /// <summary>
        /// Per-monster additions to life, attack, cure and speed, keyed by monsterId.
        /// </summary>
        public class MonsterPlus
        {
            public long monsterId;

            public int lifePointPlus;

            public int attackPowerPlus;

            public int curePowerPlus;

            public int speedPlus;
        }

        /// <summary>
        /// Wraps a ProtectFormat holding one flag each for rarities 4, 5 and 6.
        /// </summary>
        public class ProtectSetting
        {
            public ProtectFormat protectSetting;
        }

        public class ProtectFormat
        {

            public bool rarity4;

            public bool rarity5;

            public bool rarity6;
        }
        
        /// <summary>
        /// Overrides the BGM for one quest; mode selects which battle kind it applies to.
        /// </summary>
        public class BGMOverride
        {
            public int bgmKey;
            public long questId;
            public string fileName;
            public string mode;
            public bool useIntro;
            /// <summary>
            /// Exact, case-sensitive comparisons; a mode other than "normal" or "boss" makes both
            /// checks false.
            /// </summary>
            public bool IsMobBattle()
            {
                return mode == "normal";
            }
            public bool IsBossBattle()
            {
                return mode == "boss";
            }
        }

        public int continueUseStone;

        public int recoverQuestPointStone;

        public int extendMaxMonsterStockStone;

        public int extendMaxMonsterStockCount;

        public int limitMaxMonsterStock;

        public List<Monster> resourceDownloadImageMonsters;

        public List<Monster> loadingImageMonsters;

        public List<Tip> loadingTips;

        public bool serialCodeActive;

        public bool serialCodeInputActive;

        public bool released;

        public bool emoteBustReactionActive;

        public bool tapjoyOfferWallActive;

        public string noticeTopUrl;

        public int giveGachaPointForFriend;

        public int giveGachaPointForOther;

        public float swipeAdditionalLoveValue;

        public float tapAdditionalLoveValue;

        public float tutorialSwipeAdditionalLoveValue;

        public float tutorialTapAdditionalLoveValue;

        public long emoteBustActionScale;

        public GachaDirectionSetting gachaDirectionSetting;

        public int castleQuestOpenLevel;

        public bool castleQuestActive;

        public List<MonsterPlus> monsterPluses;
        public int enemyMaxLevel;
        public int maxKitchenSpaceNumber;
        public long spaceReleaseOneNeedStone;
        public long spaceReleaseTwoNeedStone;
        public ProtectSetting protectSetting;
        public bool openedKitchen;
        public List<BGMOverride> bgmOverrides;
        /// <summary>
        /// The stored value is scaled by 10000, so 15000 reads as 1.5f and 10000 as 1.0f.
        /// </summary>
        public float EmoteBustActionScale
        {
            get
            {
                return this.emoteBustActionScale / 10000f;
            }
        }
    }
}
