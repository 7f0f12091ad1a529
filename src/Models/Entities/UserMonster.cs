/*
 * Holds the state of one owned monster. Level, exp, the four plus counts and the three skill
 * levels are each kept in an EncryptInt or EncryptLong wrapper that is created on first get or
 * set, so a new instance reads 0. The plus getters also read the linked Monster: when the
 * monster's category matches that stat, a stored value of 0 or less is raised to 1 and written
 * back. WrappedUserMonster reads these fields to derive stats, and the food ability helpers treat
 * -1 entries as empty slots.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selririx.Moefan.Models.Entities
{
    /// <summary>所持しているモンスター</summary>
    public class UserMonster
    {
        /// <summary>ID</summary>
        public long id;

        /// <summary>ユーザID</summary>
        public long userId;

        /// <summary>
        /// The backing wrapper stays null until the property is first read or written. Both
        /// accessors then create an EncryptInt holding 0, so a new instance reports level 0 rather
        /// than failing.
        /// </summary>
        private EncryptInt _level = null;
        /// <summary>現在のレベル</summary>
        public int level
        {
            get
            {
                if (_level == null)
                {
                    _level = new EncryptInt(0);
                }
                return _level.Value;
            }
            set
            {
                if (_level == null)
                {
                    _level = new EncryptInt(0);
                }
                _level.Value = value;
            }
        }

        /// <summary>親密Lv</summary>
        public MonsterLoveLevel currentLoveLevel;

        /// <summary>次の親密Lv</summary>
        public MonsterLoveLevel nextLoveLevel;

        /// <summary>次の親密Lv（なければNone）</summary>
        public Option<MonsterLoveLevel> NextLoveLevel
        {
            // Turns the nullable nextLoveLevel field into an Option, so callers such as
            // WrappedUserMonster.IsLoveLevelMax can test for the last love level. A new Some or
            // None is built on every read.
            get
            {
                if (nextLoveLevel == null)
                {
                    return new None<MonsterLoveLevel>();
                }
                else
                {
                    return new Some<MonsterLoveLevel>(nextLoveLevel);
                }
            }

        }

        /// <summary>現在の親密Lvの値</summary>
        public long loveExp;

        /// <summary>
        /// Unlike the other backing wrappers, this one is public. If it is found null, the exp
        /// property recreates a zero EncryptLong.
        /// </summary>
        public EncryptLong _exp = null;
        /// <summary>現在の経験値</summary>
        public long exp
        {
            get
            {
                if (_exp == null)
                {
                    _exp = new EncryptLong(0);
                }
                return _exp.Value;
            }
            set
            {
                if (_exp == null)
                {
                    _exp = new EncryptLong(0);
                }
                _exp.Value = value;
            }
        }

        private EncryptInt _lifePointPlus = null;
        /// <summary>HP保有数</summary>
        public int lifePointPlus
        {
            get
            {
                if (_lifePointPlus == null)
                {
                    _lifePointPlus = new EncryptInt(0);
                }
                // Reading has a side effect. For an HpPlus-category monster, a stored count of 0
                // or below is overwritten with 1 before it is returned, so such a monster reports
                // at least one HP plus. This needs monster to be set; with monster null, the read
                // throws NullReferenceException.
                if (monster.GetCategory() == Monster.Category.HpPlus && _lifePointPlus.Value <= 0)
                {
                    _lifePointPlus.Value = 1;
                }
                return _lifePointPlus.Value;
            }
            set
            {
                if (_lifePointPlus == null)
                {
                    _lifePointPlus = new EncryptInt(0);
                }
                // The setter stores any value, including 0 for an HpPlus monster, but the next
                // read turns it back into 1.
                _lifePointPlus.Value = value;
            }
        }
        private EncryptInt _attackPowerPlus = null;
        /// <summary>こうげき保有数</summary>
        public int attackPowerPlus
        {
            get
            {
                if (_attackPowerPlus == null)
                {
                    _attackPowerPlus = new EncryptInt(0);
                }
                if (monster.GetCategory() == Monster.Category.AttackPlus && _attackPowerPlus.Value <= 0)
                {
                    _attackPowerPlus.Value = 1;
                }
                return _attackPowerPlus.Value;
            }
            set
            {
                if (_attackPowerPlus == null)
                {
                    _attackPowerPlus = new EncryptInt(0);
                }
                _attackPowerPlus.Value = value;
            }
        }
        private EncryptInt _curePowerPlus = null;
        /// <summary>かいふく保有数</summary>
        public int curePowerPlus
        {
            get
            {
                if (_curePowerPlus == null)
                {
                    _curePowerPlus = new EncryptInt(0);
                }
                // Uses the same raise-to-1 rule as lifePointPlus, applied only when the category
                // is CurePlus; attackPowerPlus and speedPlus do the same for their own categories.
                if (monster.GetCategory() == Monster.Category.CurePlus && _curePowerPlus.Value <= 0)
                {
                    _curePowerPlus.Value = 1;
                }

                return _curePowerPlus.Value;
            }
            set
            {
                if (_curePowerPlus == null)
                {
                    _curePowerPlus = new EncryptInt(0);
                }
                _curePowerPlus.Value = value;
            }
        }
        private EncryptInt _speedPlus = null;
        /// <summary>すばやさ保有数</summary>
        public int speedPlus
        {
            get
            {
                if (_speedPlus == null)
                {
                    _speedPlus = new EncryptInt(0);
                }
                if (monster.GetCategory() == Monster.Category.SpeedPlus && _speedPlus.Value <= 0)
                {
                    _speedPlus.Value = 1;
                }
                return _speedPlus.Value;
            }
            set
            {
                if (_speedPlus == null)
                {
                    _speedPlus = new EncryptInt(0);
                }
                _speedPlus.Value = value;
            }
        }


        /// <summary>
        /// The three skill levels use the same lazy zero-initialised wrapper as level, with no
        /// category rule.
        /// </summary>
        private EncryptInt _skill1Level = null;
        /// <summary>スキル1のレベル</summary>
        public int skill1Level
        {
            get
            {
                if (_skill1Level == null)
                {
                    _skill1Level = new EncryptInt(0);
                }
                return _skill1Level.Value;
            }
            set
            {
                if (_skill1Level == null)
                {
                    _skill1Level = new EncryptInt(0);
                }
                _skill1Level.Value = value;
            }
        }

        private EncryptInt _skill2Level = null;
        /// <summary>スキル2のレベル</summary>
        public int skill2Level
        {
            get
            {
                if (_skill2Level == null)
                {
                    _skill2Level = new EncryptInt(0);
                }
                return _skill2Level.Value;
            }
            set
            {
                if (_skill2Level == null)
                {
                    _skill2Level = new EncryptInt(0);
                }
                _skill2Level.Value = value;
            }
        }

        private EncryptInt _skill3Level = null;
        /// <summary>スキル3のレベル</summary>
        public int skill3Level
        {
            get
            {
                if (_skill3Level == null)
                {
                    _skill3Level = new EncryptInt(0);
                }
                return _skill3Level.Value;
            }
            set
            {
                if (_skill3Level == null)
                {
                    _skill3Level = new EncryptInt(0);
                }
                _skill3Level.Value = value;
            }
        }

        /// <summary>食事補助効果</summary>
        public List<long> foodAbilityIds;

        /// <summary>所持数</summary>
        public long stockCount;

        /// <summary>保護指定かどうか</summary>
        public bool protection;

        /// <summary>入手日</summary>
        public string gotTime;

        /// <summary>モンスター</summary>
        public Monster monster;

        #region
        /// <summary>現在の個数を返す</summary>
        public long GetCurrentCount()
        {
            // A stockable monster is one record with a stockCount. Any other record stands for
            // exactly one monster, so 1 is returned whatever stockCount holds; monster must be
            // non-null.
            if (monster.CanStock())
            {
                return stockCount;
            }
            return 1;
        }

        /// <summary>セットされた食事補助効果のスロット（強化価値0のものをフィルタしている）</summary>
        public List<long> AvailableFoodAbilityIds()
        {
            // Entries of 0 or below are dropped, which removes the -1 empty-slot markers; for
            // example, [-1, 12, 0, 7] gives [12, 7].
            if (foodAbilityIds != null)
            {
                return foodAbilityIds.Filter(f => f > 0);
            }
            else
            {
                // When the list is null, a new empty list is stored in the field and returned.
                // Later calls and hasEmptyFoodAbilitySlot then see an empty list instead of null.
                return foodAbilityIds = new List<long>();
            }
        }

        /// <summary>空き食事補助効果スロットがあるかどうか</summary>
        public bool hasEmptyFoodAbilitySlot()
        {
            // -1 marks an open slot; a null list counts as having none.
            return foodAbilityIds != null && foodAbilityIds.Contains(-1);
        }

        /// <summary>空きスロットの数</summary>
        public int GetEmptyFoodAbilitySlotCount()
        {
            if (foodAbilityIds != null)
            {
                // Counts only exact -1 entries; for example, [-1, 5, -1] gives 2, and zeros and
                // positive ids are not counted.
                return foodAbilityIds.Filter(t => t == -1).Count;
            }
            else
            {
                return 0;
            }
        }
        #endregion
    }
}
