// Written from its callers (PlayerMonsterController, PlayerBattleEffectController, EnemyBattleEffectController): the full skill cut-in (picture, skill name, voice).
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class MonsterSkillEffectController : SelririxMonoBehaviour
	{
		public Image monsterImage;
		public Text skillNameText;
		public float cutInSecond = 1.2f;

		public event Action onDoCutInAfter = () => { };

		public IEnumerator DoCutIn(UserSkill skill, AudioClip voice, Element element, Sprite sprite, Vector2 center, Vector2 size)
		{
			gameObject.SetActive(true);
			monsterImage.sprite = sprite;
			monsterImage.rectTransform.anchoredPosition = -center;
			monsterImage.rectTransform.sizeDelta = size;
			skillNameText.text = skill.name;
			if (voice != null)
			{
				AudioManager.PlayForVoice(voice);
			}
			yield return new WaitForSeconds(cutInSecond);
			onDoCutInAfter();
			// A placeholder clone made for one cut-in is removed; the panel's own one only hides.
			gameObject.SetActive(false);
		}
	}
}
