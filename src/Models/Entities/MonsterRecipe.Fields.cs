/*
 * Recipe data: the source monster id, the resulting monster, up to five material monsters and a
 * gold amount. MonsterRecipe.cs gathers the materials into a list.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    using NotSupportedException = System.NotSupportedException;

    public partial class MonsterRecipe
    {
        public long id;
        public long fromMonsterId;
        public Monster toMonster;
        public MaterialMonster materialMonster1;
        public MaterialMonster materialMonster2;
        public MaterialMonster materialMonster3;
        public MaterialMonster materialMonster4;
        public MaterialMonster materialMonster5;
        public long gold;
    }
}
