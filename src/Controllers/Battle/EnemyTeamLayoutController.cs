/*
 * Places an enemy team on the screen by pairing each entry of enemyLayoutSettings, in list order,
 * with the next monster from the team. It initializes every EnemyMonsterController under that
 * layout with the monster and collects those controllers. The sizes of the filled slots are then
 * reduced to an order-independent string key and compared with twelve fixed size combinations. A
 * match selects a function from slot size to life-bar status, and that function is applied to
 * every EnemyLifeBarSetting found under the layouts' monster controllers. Initialize must run
 * before GetEnemyMonsterControllers, whose list it creates.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;


namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyTeamLayoutController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Layout slots that are filled in list order, one monster per slot; slots beyond the
        /// team's size stay unassigned, and monsters beyond the slot count are never placed.
        /// </summary>
        public List<EnemyLayoutSetting> enemyLayoutSettings;
        private EnemyMonsterTeam enemyTeam;
        private List<EnemyMonsterController> enemyMonsterControllers;

        public EnemyTeamLayoutController()
        {
        }

        /// <summary>
        /// The controller list is replaced on each call, so controllers from an earlier call are
        /// not kept.
        /// </summary>
        public void Initialize(EnemyMonsterTeam enemyTeam)
        {
            enemyMonsterControllers = new List<EnemyMonsterController>();
            this.enemyTeam = enemyTeam;
            var enemies = this.enemyTeam.GetMonsters();
            var sizeList = new List<EnemyLayoutSetting.EnemySize>();
            // Index into enemies; it advances only when a slot receives a monster.
            var loopCount = 0;
            foreach (var layout in enemyLayoutSettings)
            {
                // Uses continue rather than break, so every remaining slot is also skipped once
                // the monsters run out. For example, 3 slots and 2 monsters fill slots 0 and 1 and
                // skip slot 2.
                if (loopCount >= enemies.Count)
                {
                    continue;
                }
                var monster = enemies[loopCount++];
                layout.Initalize(monster.Param.Monster);
                sizeList.Add(layout.GetEnemySize());
                // Only a Small slot sets isBossOption to true; every other size sets it to false.
                monster.isBossOption = layout.GetEnemySize() == EnemyLayoutSetting.EnemySize.Small;

                // monster is declared inside the loop body, so each iteration's delegate captures
                // its own monster rather than the last one.
                ForAllChildComponents<EnemyMonsterController>(layout.gameObject, delegate(EnemyMonsterController controller)
                {
                    controller.Initialize(monster);
                    enemyMonsterControllers.Add(controller);
                }); 
            }
            // sizeList holds only the filled slots, so a two-monster team is matched against the
            // two-size patterns.
            AdjustEnemyInfoSize(sizeList);
        }

        /// <summary>
        /// Compares this team's sorted size key against fixed combinations; because the keys are
        /// sorted, the slot order does not matter. For example, XLarge, Middle, Large sorts to
        /// Large, Middle, XLarge and matches pattern5.
        /// </summary>
        private void AdjustEnemyInfoSize(List<EnemyLayoutSetting.EnemySize> sizeList)
        {
            var pattern = GetEnemySizePattern(sizeList);
            var pattern1 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.Middle, EnemyLayoutSetting.EnemySize.Middle, EnemyLayoutSetting.EnemySize.Middle);
            var pattern2 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Large);
            var pattern3 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Middle);
            var pattern4 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Large);
            var pattern5 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Middle);
            var pattern6 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Middle, EnemyLayoutSetting.EnemySize.Middle);
            var pattern7 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Large);
            var pattern8 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Middle);
            var pattern9 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.Large, EnemyLayoutSetting.EnemySize.Middle, EnemyLayoutSetting.EnemySize.Middle);
            var pattern10 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.Middle, EnemyLayoutSetting.EnemySize.Middle);
            var pattern11 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Large);
            var pattern12 = GetEnemySizePattern(EnemyLayoutSetting.EnemySize.XLarge, EnemyLayoutSetting.EnemySize.Middle);

            // Stays null when nothing matches: a single enemy, four or more, or any team
            // containing a Small slot. In that case the life bars are left untouched.
            Func<EnemyLayoutSetting.EnemySize, EnemyLifeBarSetting.EnemyLifeBarStatus> converter = null;
            if (pattern == pattern1)
            {
                converter = delegate { return EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern2)
            {
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Nano : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern3)
            {
                // XLarge slots get Mini and the Middle slot gets Nano.
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Mini : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern4)
            {
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Nano : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern5)
            {
                // XLarge gets Mini, while Large and Middle both get Nano.
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? l == EnemyLayoutSetting.EnemySize.Large ? EnemyLifeBarSetting.EnemyLifeBarStatus.Nano : EnemyLifeBarSetting.EnemyLifeBarStatus.Mini  : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern6)
            {
                // The XLarge slot gets Normal and both Middle slots get Mini.
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Normal : EnemyLifeBarSetting.EnemyLifeBarStatus.Mini; };
            }
            else if (pattern == pattern7)
            {
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Large ? EnemyLifeBarSetting.EnemyLifeBarStatus.Normal : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern8)
            {
                // Both Large slots get Nano and the Middle slot gets Mini.
                converter = delegate (EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Large ? EnemyLifeBarSetting.EnemyLifeBarStatus.Mini : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern9)
            {
                // The Large slot gets Nano and both Middle slots get Mini.
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Large ? EnemyLifeBarSetting.EnemyLifeBarStatus.Mini : EnemyLifeBarSetting.EnemyLifeBarStatus.Nano; };
            }
            else if (pattern == pattern10)
            {
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Mini : EnemyLifeBarSetting.EnemyLifeBarStatus.Mini; };
            }
            else if (pattern == pattern11)
            {
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Mini : EnemyLifeBarSetting.EnemyLifeBarStatus.Mini; };
            }
            else if (pattern == pattern12)
            {
                converter = delegate(EnemyLayoutSetting.EnemySize l) { return l != EnemyLayoutSetting.EnemySize.Middle ? EnemyLifeBarSetting.EnemyLifeBarStatus.Normal : EnemyLifeBarSetting.EnemyLifeBarStatus.Normal; };
            }
            if (converter != null)
            {
                SetEnemyInfoSize(converter);
            }
        }

        /// <summary>
        /// Each life bar is sized from its enclosing layout slot's size, not from the monster. The
        /// size and converter are evaluated per life bar in the innermost delegate.
        /// </summary>
        private void SetEnemyInfoSize(Func<EnemyLayoutSetting.EnemySize, EnemyLifeBarSetting.EnemyLifeBarStatus> converter)
        {
            ForAllChildComponents<EnemyLayoutSetting>(delegate(EnemyLayoutSetting l)
            {
                l.ForAllChildComponents<EnemyMonsterController>(delegate(EnemyMonsterController ll)
                {
                    ll.ForAllChildComponents<EnemyLifeBarSetting>(delegate(EnemyLifeBarSetting lll)
                   {
                       var enemySize = l.GetEnemySize();
                       var status = converter(enemySize);
                       lll.SetSize(enemySize, status);
                   });
                });
            });
        }

        /// <summary>
        /// Wraps the fixed sizes in a list so that they go through the same key building as the
        /// real sizeList, which makes the two keys comparable.
        /// </summary>
        private string GetEnemySizePattern(params EnemyLayoutSetting.EnemySize[] p)
        {
            var list = new List<EnemyLayoutSetting.EnemySize>();
            list.AddRange(p);
            return GetEnemySizePattern(list);
        }

        /// <summary>
        /// Sorting the size names removes slot order but keeps duplicates, so the count matters.
        /// Two Middle sizes (pattern10) produce a different key from three (pattern1).
        /// </summary>
        private string GetEnemySizePattern(List<EnemyLayoutSetting.EnemySize> list)
        {
            var sortList = list.Map(l => l.ToString());
            sortList.Sort();
            return sortList.MkString("_");
        }

        /// <summary>
        /// Returns the live list rather than a copy; it is null before Initialize and is replaced
        /// by each later call.
        /// </summary>
        public List<EnemyMonsterController> GetEnemyMonsterControllers()
        {
            return enemyMonsterControllers;
        }
    }
}
