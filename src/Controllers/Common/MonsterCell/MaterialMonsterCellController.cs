// Rewritten from its callers: one material cell of the evolution confirm screen.
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// One material of an evolution recipe: its icon and how many usable ones the user owns. A
    /// material the user lacks is greyed out.
    /// </summary>
    public class MaterialMonsterCellController : SelririxMonoBehaviour
    {
        public Image iconImage;
        public Text countText;

        public void SetMonster(MaterialMonster material, long count)
        {
            iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(material.id);
            countText.text = string.Format("x{0} 所持", count);
        }

        public void SetEnable(bool enable)
        {
            iconImage.color = enable ? Color.white : new Color(Color.gray.r, Color.gray.g, Color.gray.b, 1f);
        }
    }
}
