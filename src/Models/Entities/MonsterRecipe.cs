/*
 * Exposes material slots 2 to 5 as Option values and builds an ordered list of the materials once.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    partial class MonsterRecipe
    {
        /// <summary>
        /// Cache for MaterialMonsterList; it stays null until the first read.
        /// </summary>
        private List<MaterialMonster> _materialMonsterList;

        public Option<MaterialMonster> MaterialMonster2
        {
            get
            {
                if (materialMonster2 == null) { return new None<MaterialMonster>(); }
                return new Some<MaterialMonster>(materialMonster2);
            }
        }

        public Option<MaterialMonster> MaterialMonster3
        {
            get
            {
                if (materialMonster3 == null) { return new None<MaterialMonster>(); }
                return new Some<MaterialMonster>(materialMonster3);
            }
        }

        public Option<MaterialMonster> MaterialMonster4
        {
            get
            {
                if (materialMonster4 == null) { return new None<MaterialMonster>(); }
                return new Some<MaterialMonster>(materialMonster4);
            }
        }

        public Option<MaterialMonster> MaterialMonster5
        {
            get
            {
                if (materialMonster5 == null) { return new None<MaterialMonster>(); }
                return new Some<MaterialMonster>(materialMonster5);
            }
        }

        public List<MaterialMonster> MaterialMonsterList
        {
            get
            {
                // The list is built only on the first read, so later changes to the
                // materialMonster fields do not show in it.
                if (_materialMonsterList == null)
                {
                    List<MaterialMonster> list = new List<MaterialMonster>();
                    // Slot 1 is added with no null check, while slots 2 to 5 are added only when
                    // set.
                    list.Add(materialMonster1);
                    // Slot order is kept and gaps are skipped: with slots 1, 2 and 4 set, the list
                    // holds those three in that order.
                    MaterialMonster2.Each(v => { list.Add(v); });
                    MaterialMonster3.Each(v => { list.Add(v); });
                    MaterialMonster4.Each(v => { list.Add(v); });
                    MaterialMonster5.Each(v => { list.Add(v); });

                    _materialMonsterList = list;
                }
                // The same list instance comes back every time, so edits a caller makes to it stay
                // in the cache.
                return _materialMonsterList;
            }
        }
    }
}
