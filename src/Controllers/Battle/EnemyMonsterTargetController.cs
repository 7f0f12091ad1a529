// Written from its caller (EnemyMonsterController): the marker of the enemy the player chose as normal target.
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	public class EnemyMonsterTargetController : SelririxMonoBehaviour
	{
		public GameObject targetMark;

		public bool IsSelected { get; private set; }

		public void Activate()
		{
			gameObject.SetActive(true);
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
		}

		public void SetSelection()
		{
			IsSelected = true;
			targetMark.SetActive(true);
		}

		public void RemoveSelection()
		{
			IsSelected = false;
			targetMark.SetActive(false);
		}
	}
}
