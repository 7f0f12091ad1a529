/*
 * Popup content that shows one monster. SetMonster creates a user monster cell under the grid
 * object, turns on automatic image loading before assigning the monster, then refreshes the cell's
 * info.
 */
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class ChangeLeaderMonsterPopupWindowController : SelririxMonoBehaviour

		{
		public GameObject userMonsterCellPrefab;
		public GameObject userMonsterCellGridObject;

		public void SetMonster (WrappedUserMonster monster)
		{
			// Each call adds another cell; cells from earlier calls stay in the grid.
			var userMonsterCell = (GameObject)Instantiate(userMonsterCellPrefab);
			userMonsterCell.transform.SetParent(userMonsterCellGridObject.transform, false);
			var userMonsterCellController = userMonsterCell.GetComponent<UserMonsterCellController>();
			userMonsterCellController.AutoImageLoad = true;
			userMonsterCellController.SetMonster(monster);
			userMonsterCellController.UpdateInfo();
		}
	}
}
