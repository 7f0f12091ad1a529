/*
 * Shows the base monster of an enhancement. Initialize turns on the icon image and sets its sprite
 * from the monster's battle image id, and each Effect method spawns its prefab and attaches it as
 * a child of this object.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{

	public class BaseController : SelririxMonoBehaviour
	{
		public GameObject smallFlashPrefab;
		public GameObject largeFlashPrefab;
		public GameObject haloPrefab;

		public Image baseIconImage;

		void Awake ()
		{
		}

		public void Initialize(Monster monster)
		{
			this.baseIconImage.enabled = true;
			this.baseIconImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(monster.GetBattleImageId());
		}

		public void EffectSmallFlash()
		{
			var smallFlash = UnityEngine.Object.Instantiate(smallFlashPrefab);

			this.gameObject.AppendChild(smallFlash, false);
		}

		public void EffectLargeFlash()
		{
			var largeFlash = UnityEngine.Object.Instantiate(largeFlashPrefab);

			this.gameObject.AppendChild(largeFlash, false);
		}

		public void EffectHalo()
		{
			// Only the halo is spawned at this object's position and rotation. It alone is
			// attached with true; both flashes use false.
			var halo = UnityEngine.Object.Instantiate(haloPrefab, transform.position, transform.rotation) as GameObject;

			this.gameObject.AppendChild(halo, true);
		}
	}
}
