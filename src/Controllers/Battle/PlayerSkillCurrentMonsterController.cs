/*
 * Fills a panel with the current monster's mug shot, its element icon and up to three skill lamps.
 * Each lamp's fill shows the recast rate of the skill at the same position. Initialize stores the
 * monster before calling SetLamp, because SetLamp reads its skills.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerSkillCurrentMonsterController : SelririxMonoBehaviour
	{
		public Image mugShot;
		public Image elementIcon;
		public Image skillIndicatorLamp1;
		public Image skillIndicatorLamp2;
		public Image skillIndicatorLamp3;
		public Image skillIndicatorLampMain1;
		public Image skillIndicatorLampMain2;
		public Image skillIndicatorLampMain3;

		private BattleMonster playerMonster;

		public void Initialize(PlayerSkillCurrentMonster playerSkillCurrentMonster, BattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;
			mugShot.sprite = playerSkillCurrentMonster.MugShot;
			elementIcon.sprite = playerSkillCurrentMonster.ElementIcon;
			SetLamp(skillIndicatorLamp1, skillIndicatorLampMain1, playerSkillCurrentMonster, 1);
			SetLamp(skillIndicatorLamp2, skillIndicatorLampMain2, playerSkillCurrentMonster, 2);
			SetLamp(skillIndicatorLamp3, skillIndicatorLampMain3, playerSkillCurrentMonster, 3);
		}

		/// <summary>
		/// index is 1-based. With two sprites, lamps 1 and 2 are shown and lamp 3 is hidden. The
		/// same position indexes playerMonster.Skills, so that list needs at least as many entries
		/// as there are sprites.
		/// </summary>
		private void SetLamp(Image lamp, Image lampMain, PlayerSkillCurrentMonster playerSkillCurrentMonster, int index)
		{
			var sprites = playerSkillCurrentMonster.SkillIndicatorLampSprites;
			var i = index - 1;
			if (sprites.Count > i)
			{
				lamp.gameObject.SetActive(true);
				lampMain.gameObject.SetActive(true);
				lamp.sprite = sprites[i];
				lampMain.sprite = sprites[i];

				var skill = playerMonster.Skills[i];
				// Unity clamps Image.fillAmount to the range 0–1.
				lampMain.fillAmount = skill.GetRecastRate();
			}
			else
			{
				lampMain.gameObject.SetActive(false);
				lamp.gameObject.SetActive(false);
			}
		}
	}
}
