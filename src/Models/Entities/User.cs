/*
 * Holds a player's account state and derives display and timing values from it. The castle rank
 * string becomes an enum with NotRanked for null, nextLevel becomes an Option that is None when
 * there is no next level, and the nickname comes back without line breaks and never null. The
 * recovery properties turn total recovery seconds into seconds until the next single point, and
 * the displayable properties cap values at limits from GlobalSetting.
 */
using System;

using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class User
    {
        /// <summary>
        /// Explicit numbers fix each step's value; only Clear (99) counts as finished in
        /// IsFinishTutorial.
        /// </summary>
        public enum TutorialStatus
        {
            Story1 = 0,                         // ストーリー1
            Battle1 = 1,                        // バトル1
            Date1 = 2,                          // デート1
            Home1 = 3,                          // ホーム1
            Quest1 = 4,                         // クエスト1
            Battle2 = 5,                        // バトル2
            BattleResult1 = 6,                  // バトルリザルト1
            Quest2 = 7,                         // クエスト2
            TeamOrganization1 = 8,              // パーティ編成1
            Battle3 = 9,                        // バトル3
            Home2 = 10,                         // ホーム2
            Gacha1 = 11,                        // ガチャ1
            Gacha1Result = 12,                  // ガチャ1結果
            MonsterList1 = 13,                  // モンスターリスト1
            MonsterList2 = 14,                  // モンスターリスト2
            MonsterSelect1 = 15,                // 可愛い娘選択1
            MonsterSelect1Result = 16,          // 可愛い娘選択結果
            
            Clear = 99
        }

        public enum CastleCompletedRank
        {
            NotRanked,
            RankFirst,
            RankSecond,
            RankThird,
            RankOthers,
        }

        public long id;
        public string aliasId;
        public string nickname;
        public UserLevel currentLevel;
        public UserLevel nextLevel;
        public long exp;
        public long gold;
        public long gachaPoint;
        public int questPoint;
        public int datePoint;
        public int maxMonsterStockCount;
        public UserWallet wallet;
        public long leaderUserMonsterId;
        public long questPointRecoverySeconds;
        public long datePointRecoverySeconds;
        public long oneQuestPointRecoverySeconds;
        public long oneDatePointRecoverySeconds;
        public TutorialStatus tutorialStatus;
        public string currentCastleCompletedRank; // NotRanked, RankFirst, RankSecond, RankThird, RankOthers
		
		public CastleCompletedRank GetCastleCompletedRank()
		{
			if (currentCastleCompletedRank == null)
			{
				return CastleCompletedRank.NotRanked;
			}
			// Non-null text must name a CastleCompletedRank member for Utils.Enum.Parse.
			return Utils.Enum<CastleCompletedRank>.Parse(currentCastleCompletedRank, true);
		}
		
        /// <summary>
        /// None when nextLevel is null, which RestExpToNextLevel carries through as no remaining
        /// exp.
        /// </summary>
        public Option<UserLevel> NextLevel { get { return nextLevel == null ? (Option<UserLevel>)new None<UserLevel>() : new Some<UserLevel>(nextLevel); } }

        public long NextQuestPointRecoverySeconds
        {
            get
            {
                // The remainder is time to the next point: 700 total with 300 per point gives 100.
                // A remainder of 0, as with 600 or 0 total, returns a full 300. A per-point value
                // of 0 makes the modulo throw DivideByZeroException.
                long retval = questPointRecoverySeconds % oneQuestPointRecoverySeconds;
                return retval != 0 ? retval : oneQuestPointRecoverySeconds;
            }
        }

        public long NextDatePointRecoverySeconds
        {
            get
            {
                // Same rule as quest points: 250 total with 100 per point gives 50, and 200 gives
                // 100.
                long retval = datePointRecoverySeconds % oneDatePointRecoverySeconds;
                return retval != 0 ? retval : oneDatePointRecoverySeconds;
            }
        }

        public long DisplayableGold
        {
            // Caps only the shown value; gold itself is unchanged.
            get { return Math.Min(GlobalSetting.DisplayableGoldMax, this.gold); }
        }

        public long DisplayableStaminaMax
        {
            // Caps the current questPoint, not the level's maxQuestPoint.
            get { return Math.Min(GlobalSetting.DisplayableStaminaMax, this.questPoint); }
        }

        public Option<long> RestExpToNextLevel {
            get {
                // Exp already past the threshold clamps to 0: next level exp 1000 with 1200 held
                // gives 0, and 800 held gives 200.
                return NextLevel.Map(nl => StructUtil.Wrap(Math.Max(0, nl.exp - this.exp)));
            }
        }

        public bool isLeaderMonster(long userMonsterId)
        {
            return this.leaderUserMonsterId == userMonsterId;
        }

        public bool IsFinishTutorial()
        {
            return tutorialStatus == TutorialStatus.Clear;
        }

        public string GetNickname()
        {
            // Null gives an empty string, unlike TrimForNickname, which returns null.
            if (nickname == null)
            {
                return string.Empty;
            }
            return TrimForNickname(nickname);
        }

        // 改行コードを削除。
        public static string TrimForNickname(string value)
        {
            if (value == null)
            {
                return null;
            }
            // "\r\n" is removed before "\n", so "a\r\nb\nc" becomes "abc"; a lone "\r" stays.
            return value.Replace("\r\n", string.Empty)
                        .Replace("\n", string.Empty);
        }
    }
}
