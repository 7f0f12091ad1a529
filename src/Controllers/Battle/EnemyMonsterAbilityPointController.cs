/*
 * A MonoBehaviour component whose Initialize accepts a battle monster and does nothing with it.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterAbilityPointController : SelririxMonoBehaviour
    {
        public void Initialize(BattleMonster monster)
        {
        }
    }
}
