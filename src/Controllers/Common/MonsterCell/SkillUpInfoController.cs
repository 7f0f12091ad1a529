// Rewritten from its callers: the skill-up mark on a material monster cell.
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// Marks a material that will raise a skill level of the base monster.
    /// </summary>
    public class SkillUpInfoController : SelririxMonoBehaviour
    {
        public enum SkillUpType
        {
            None,
            Fixing,
        }

        public Text skillUpText;

        private void Awake()
        {
            this.UpdateView(SkillUpType.None);
        }

        public void UpdateView(SkillUpType skillUpType)
        {
            skillUpText.text = skillUpType == SkillUpType.Fixing ? "スキルUP" : string.Empty;
            skillUpText.enabled = skillUpType != SkillUpType.None;
        }
    }
}
