// Stand-in for the game server's store (not rebuilt): accounts, tokens and each account's data, in memory only.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Player
    {
        public long Id, Exp, Gold, GachaPoint, Stone, FreeStone, LeaderUserMonsterId;
        public string Username, Password, AliasId, Nickname;
        public int QuestPoint, DatePoint, MaxMonsterStockCount, TutorialStatus;
        public DateTime QuestPointTime = GameServerState.Now, DatePointTime = GameServerState.Now; // where the next point's recovery counts from
        public DateTime LastAccess = DateTime.Now;
        public List<PlayerMonster> Monsters = new List<PlayerMonster>();
        public HashSet<long> Album = new HashSet<long>();                       // monster ids ever owned
        public Dictionary<long, long> CurrencyItems = new Dictionary<long, long>(); // item id → count
        public Dictionary<long, long> ClearedQuests = new Dictionary<long, long>(); // quest id → times cleared
        public QuestTransactionState QuestTransaction;                         // the quest in play, if any
        public Dictionary<long, long> AreaKeys = Routes.NewUserAreaKeys();     // area key id → count
        public Dictionary<long, DateTime> AreaUnlocks = new Dictionary<long, DateTime>(); // area id → end of its key unlock
        public Dictionary<long, (DateTime Time, List<long> Team)> CastleRuns = new Dictionary<long, (DateTime, List<long>)>(); // castle floor quest id → its last start before cleared
        public Dictionary<long, long> Foods = KitchenState.StartFoods();       // food id → count
        public KitchenState Kitchen = new KitchenState();
        public List<PlayerPresent> Presents = new List<PlayerPresent>();        // the present box
        public HashSet<string> MissionsReceived = new HashSet<string>();       // "missionSetItemId@loop start" whose reward was taken
        public HashSet<long> SerialCodeCampaigns = new HashSet<long>();        // campaigns whose code was registered
        public bool InvitationRegistered;                                      // a friend's invitation ID was entered
        public Dictionary<long, DateTime> GachaDraws = new Dictionary<long, DateTime>(); // gacha id → last draw
        public Dictionary<string, long> GachaSteps = new Dictionary<string, long>();     // step-up display group → draws made
        public Dictionary<string, object> GachaTokens = new Dictionary<string, object>(); // draw token → its answer (a retry repeats it)
        public Dictionary<string, string> PaymentPayloads = new Dictionary<string, string>(); // started purchase payload → product id
        public HashSet<string> PaymentOrders = new HashSet<string>();                 // store order ids already granted
        public List<PlayerPresent> PresentHistory = new List<PlayerPresent>();        // received presents, DeliveredTime = when received
        public DateTime LoginBonusTime;                                               // the last login bonus
        public int LoginBonusDays;                                                    // login bonuses received so far
        public bool[] ProtectRarities;                                                // auto-protect rarity 4, 5, 6 once set (else the configuration's)
        public List<long> TutorialDraw;                                               // the tutorial gacha's last draw, not yet committed
        public bool TutorialPicked;                                                   // the tutorial's free monster was picked

        public PlayerMonster AddMonster(long monsterId)
        {
            var m = new PlayerMonster { Id = GameServerState.NextId(), MonsterId = monsterId, Level = 1, LoveLevel = 1, GotTime = DateTime.Now,
                FoodAbilityIds = Master.List("foodAbilitySlots").ConvertAll(x => Convert.ToInt64(x)), Protection = Routes.AutoProtected(this, monsterId) };
            Monsters.Add(m);
            Album.Add(monsterId);
            return m;
        }
    }

    public class PlayerMonster
    {
        public long Id, MonsterId, Exp, LoveExp;
        public int Level, LoveLevel;
        public bool Protection;
        public DateTime GotTime;
        public List<long> FoodAbilityIds;
        public int[] SkillLevels = { 1, 1, 1 };
    }

    public class Petition
    {
        public long Id, FromId, ToId;
        public DateTime Time;
    }

    public class PlayerPresent
    {
        public long Id, ItemId, ItemCount;
        public string ItemKind, Name, Description;
        public DateTime DeliveredTime = DateTime.Now;
    }

    public class Friendship
    {
        public long Id, AId, BId;
        public DateTime Time;
    }

    public class QuestTransactionState
    {
        public long Id, QuestId, HelperUserMonsterId;
        public List<long> UserMonsterIds;
        public DateTime ExpiryTime;
    }

    public static class GameServerState
    {
        /// <summary>Stand-in only (no client route): when set, every route answers 503 with this message.</summary>
        public static string Maintenance;
        /// <summary>Stand-in only: how long an access token lives.</summary>
        public static TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);
        /// <summary>Stand-in only: how far a test has moved the server's clock (Now) past real time.</summary>
        public static TimeSpan ClockOffset;
        /// <summary>Stand-in only, as GoogleIAB.TestOnlyPurchaseResult on the client: a store receipt passes verification only
        /// while a test's own call sets this; nothing in the server's start, settings or data does.</summary>
        public static bool TestOnlyReceiptValid;

        /// <summary>The server's clock, one across runs: real time, moved by ClockOffset. Timed things (cooking, point recovery) count on it.</summary>
        public static DateTime Now { get { return DateTime.Now + ClockOffset; } }

        public static readonly object Lock = new object();
        public static readonly Dictionary<long, Player> Players = new Dictionary<long, Player>();
        public static readonly Dictionary<string, (long player, DateTime expiry)> AccessTokens = new Dictionary<string, (long, DateTime)>();
        public static readonly Dictionary<string, long> RefreshTokens = new Dictionary<string, long>();
        public static readonly List<Petition> Petitions = new List<Petition>();
        public static readonly List<Friendship> Friendships = new List<Friendship>();
        static long lastId;

        public static long NextId() { return ++lastId; }
    }
}
