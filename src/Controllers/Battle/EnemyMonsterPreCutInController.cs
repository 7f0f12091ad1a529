// Written from its caller (EnemyMonsterController): the short picture shown before an enemy's warned attack.
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class EnemyMonsterPreCutInController : SelririxMonoBehaviour
	{
		public Image image;
		public float second = 2f;

		public void DoCutIn(EnemyBattleMonster monster)
		{
			image.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());
			Destroy(gameObject, second);
		}
	}
}
