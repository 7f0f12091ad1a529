// Written from its caller (EnemyBattleEffectController): the short enemy skill cut-in (picture and skill name only), a clone destroyed when done.
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class MonsterSkillShortEffectController : SelririxMonoBehaviour
	{
		public Image monsterImage;
		public Text skillNameText;

		public IEnumerator DoCutIn(EnemyBattleMonster monster, UserSkill skill, float cutInSecond, float waitSecond)
		{
			monsterImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());
			skillNameText.text = skill.name;
			yield return new WaitForSeconds(cutInSecond + waitSecond);
			Destroy(gameObject);
		}
	}
}
