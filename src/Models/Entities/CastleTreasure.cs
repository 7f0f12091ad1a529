/*
 * Treasure reward with its item, count and unlock condition; the condition type and item kind are
 * kept as text and converted by the two properties.
 */
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class CastleTreasure
    {
        public long id;
        public long itemId;
        public string itemKind;
        public long itemCount;
        public string itemName;
        public string conditionType;
        public long conditionValue;
        public string conditionDescription;
        public int monsterTotalPlus;

        /// <summary>
        /// Parsed through Enum Parse on every read, as is ItemKind, so unknown text surfaces only
        /// when read.
        /// </summary>
        public CastleTreasureConditionType ConditionType
        {
            get
            {
                return Enum<CastleTreasureConditionType>.Parse(conditionType, true);
            }
        }
        public Item.Kind ItemKind
        {
            get
            {
                return Enum<Item.Kind>.Parse(itemKind, true);
            }
        }
    }
}
