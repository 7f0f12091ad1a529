/*
 * Holds quest monster data. Each QuestMonster pairs a UserMonster with a priority, an optional
 * drop, an optional drop food and a list of strategies. Each QuestMonsterStrategy keeps its action
 * kind as a raw string, and GetKind turns that string into Attack or Skill.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    /// <summary>
    /// サーバから送られてくるクエストのモンスター情報に
    /// ランダムレアモンスターなどの擬似モンスターが含まれるため、
    /// 通常のUserMonsterにはない属性等をもつ
    /// </summary>
    public class QuestMonster : BaseEntity
    {
        public int priority = 0;
        public UserMonster monster = null;
        public QuestMonsterDrop drop = null;
        public UserFood dropFood = null;
        public List<QuestMonsterStrategy> strategies = null;
    }

    public class QuestMonsterDrop : BaseEntity
    {
        public UserMonster monster = null;
        public bool isPlus = false;
    }

    public class QuestMonsterStrategy : BaseEntity
    {
        public int threshold = 0;
        public int rotationOrder = 0;
        public int weight = 0;
        public string kind = null;
        public int value = 0;
        public bool isWarning = false;

        /// <summary>
        /// カテゴリ（Attack、 Skill）
        /// </summary>
        /// <returns>QuestMonsterStrategy.ActionKindを返す</returns>
        public ActionKind GetKind()
        {
            // When ParseOption gives an empty result, because the kind string is not read as
            // Attack or Skill, the method throws InvalidEnumArgumentException with a message that
            // carries the raw kind.
            var category = Enum<ActionKind>.ParseOption(this.kind, true);
            if (category.IsDefined())
            {
                return category.Get();
            }
            else
            {
                throw new System.ComponentModel.InvalidEnumArgumentException("kind is {0}".Formats(this.kind));
            }
        }

        public enum ActionKind
        {
            Attack,
            Skill
        }

    }

}
