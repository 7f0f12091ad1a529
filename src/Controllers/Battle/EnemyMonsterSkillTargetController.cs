// Written from its caller (EnemyMonsterController): the marker showing how a chosen skill's element meets this enemy.
using Selririx.Framework;
using Selririx.Moefan.Models;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	public class EnemyMonsterSkillTargetController : SelririxMonoBehaviour
	{
		public GameObject good;
		public GameObject bad;
		public GameObject even;

		public bool IsSelected { get; private set; }

		public void Show()
		{
			IsSelected = true;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void SetType(SkillTargetType type)
		{
			good.SetActive(type == SkillTargetType.Good);
			bad.SetActive(type == SkillTargetType.Bad);
			even.SetActive(type == SkillTargetType.Even);
		}

		public void RemoveSelection()
		{
			IsSelected = false;
			Hide();
		}
	}
}
