/*
 * Describes a quest mission, its completion flag and its reward. The reward keeps a raw item kind
 * string, an item id and a count. Its properties turn the kind string into Item.Kind and expose
 * the id only for four kinds.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class QuestMission
    {
        /// <summary>
        /// ミッションID
        /// </summary>
		public long id = 0;

        /// <summary>
        /// ミッション名
        /// </summary>
		public string name = null;

        /// <summary>
        /// ミッション達成済みか？
        /// </summary>
		public bool isCompleted = false;

        /// <summary>
        /// ミッション報酬
        /// </summary>
		public QuestMissionReward reward = null;
    }


    /// <summary>
    /// クエスト関連上でミッション報酬として扱う型
    /// </summary>
    public class QuestMissionReward
    {
        /// <summary>
        /// アイテム種別
        /// </summary>
		public string itemKind = null;

        /// <summary>
        /// アイテムID
        /// </summary>
		public long itemId = 0;

        /// <summary>
        /// アイテム数
        /// </summary>
		public long itemCount = 0;

        public Item.Kind ItemKind
        {
            get { return Item.GetKind(this.itemKind); }
        }

        public Option<long> ItemId
        {
            get
            {
                // A zero itemId gives None before the kind is looked at. Otherwise only Monster,
                // GachaTicket, AreaKey and CurrencyItem give Some, so itemId 7 with Monster gives
                // Some(7), and itemId 7 with any other kind gives None.
                if (this.itemId == 0)
                {
                    return new None<long>();
                }

                var kind = this.ItemKind;
                if (kind == Item.Kind.Monster ||
                    kind == Item.Kind.GachaTicket ||
                    kind == Item.Kind.AreaKey ||
                    kind == Item.Kind.CurrencyItem)
                {
                    return new Some<long>(this.itemId);
                }
                else
                {
                    return new None<long>();
                }

            }
        }

    }
}
