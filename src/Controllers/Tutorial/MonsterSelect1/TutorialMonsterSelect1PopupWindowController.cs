/*
 * Shows a monster's icon in the popup window of the first monster-selection tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;

using Selririx.Framework;

using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Utils.Extensions;

using Selririx.Moefan.Utils;


using UniRx;


using Selririx.Moefan.Controllers.MonsterList.Sort;

namespace Selririx.Moefan.Controllers.Tutorial.MonsterSelect1
{
    public class TutorialMonsterSelect1PopupWindowController : SelririxMonoBehaviour
    {
        public GameObject userMonsterCellPrefab;
        public GameObject userMonsterCellGridObject;
        public Image iconImage;

        /// <summary>
        /// Looks up the sprite through MonsterResourceManager.ReadIconImage using the monster's
        /// battle image id and assigns it to iconImage; nothing else in the popup changes.
        /// </summary>
        public void SetMonster(WrappedUserMonster monster)
        {
            Sprite sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(monster.Monster.GetBattleImageId());
            iconImage.sprite = sprite;
        }
    }
}
