// Rewritten from its callers: the icons of the extra statuses in force on a battle monster or team.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// The icons of the extra statuses in force on a monster or a team: one icon a shown image,
	/// buffs before debuffs. Icons are made from iconPrefab as needed and hidden when unused.
	/// </summary>
	public class MonsterStatusIconsController : SelririxMonoBehaviour
	{
		public GameObject iconPrefab;

		private Func<List<ExistentExtraStatus>> getExtraStatuses;
		private List<Image> icons = new List<Image>();

		public void Initialize(Func<List<ExistentExtraStatus>> getExtraStatuses)
		{
			this.getExtraStatuses = getExtraStatuses;
			RefreshIcons();
		}

		public void RefreshIcons()
		{
			var settings = getExtraStatuses()
				.Select(s => s.ExtraStatus.Setting())
				.Where(s => s.IsShow)
				.OrderBy(s => s.IsBuff ? 0 : 1)
				.GroupBy(s => s.ImageId)
				.Select(g => g.First())
				.ToList();
			while (icons.Count < settings.Count) {
				icons.Add(InstantiateAsChild(iconPrefab).GetComponent<Image>());
			}
			for (int i = 0; i < icons.Count; i++) {
				icons[i].gameObject.SetActive(i < settings.Count);
				if (i < settings.Count) {
					icons[i].sprite = BattleResourceManager.Instance.LoadMonsterStatusIcon(settings[i].ImageId);
				}
			}
		}
	}
}
