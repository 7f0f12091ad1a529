/*
 * Lists item kinds and maps kind strings to them; MissionReward.ItemKind relies on GetKind.
 */
using System.ComponentModel;

namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    public class Item
    {
        public enum Kind
        {
            // 所持量に上限があるもの
            Gold,
            Stone,
            GachaTicket,
            GachaPoint,
            QuestPoint,
            Monster,
            AreaKey,
            CurrencyItem,

            // 上を含め、Food については、所持量に上限はない
            Food
        }

        /// <summary>
        /// Matches exact, case-sensitive strings, so "Food" gives Kind.Food but "food" throws. Any
        /// unlisted string, null included, throws InvalidEnumArgumentException carrying the name.
        /// </summary>
        public static Kind GetKind(string name)
        {
            switch (name)
            {
#pragma warning disable 162
                case "Gold": return Kind.Gold;
                case "Stone": return Kind.Stone;
                case "GachaTicket": return Kind.GachaTicket;
                case "GachaPoint": return Kind.GachaPoint;
                case "QuestPoint": return Kind.QuestPoint;
                case "Monster": return Kind.Monster;
                case "AreaKey": return Kind.AreaKey;
                case "CurrencyItem": return Kind.CurrencyItem;
                case "Food": return Kind.Food;
                default: throw new InvalidEnumArgumentException(name);
#pragma warning restore 162
            }
        }
    }
}
