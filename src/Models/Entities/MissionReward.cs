/*
 * A mission reward. Its kind string resolves through Item.GetKind, and an itemId of zero is
 * treated as no id.
 */
namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    public class MissionReward
    {
        public string name;
        public string itemKind;
        public long itemId;
        public long itemAmount;

        /// <summary>
        /// Leaves every field at its default: null strings and zero numbers.
        /// </summary>
        public MissionReward()
        {
        }

        public MissionReward(string name, string itemKind, long itemId, long itemAmount)
        {
            this.name = name;
            this.itemKind = itemKind;
            this.itemId = itemId;
            this.itemAmount = itemAmount;
        }

        public Item.Kind ItemKind
        {
            get { return Item.GetKind(this.itemKind); }
        }

        public Option<long> ItemId
        {
            get
            {
                // Zero marks a missing id, so a reward with itemId 0 gives None.
                if (this.itemId == 0) { return new None<long>(); }
                return new Some<long>(this.itemId);
            }
        }
    }
}
