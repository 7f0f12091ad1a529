// Rewritten from its callers: the profile tab of the monster detail window.
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common.MonsterCell.Detail
{
    /// <summary>
    /// The profile tab of the monster detail window: name, race, voice actor and description.
    /// </summary>
    public class MonsterProfileSetController : SelririxMonoBehaviour
    {
        public Text nameText;
        public Text raceText;
        public Text characterVoiceText;
        public Text descriptionText;
        public ScrollRect profileScrollRect;

        public void SetMonster(WrappedUserMonster wrappedUserMonster)
        {
            Monster monster = wrappedUserMonster.Monster;
            nameText.text = monster.name;
            raceText.text = monster.race;
            characterVoiceText.text = string.IsNullOrEmpty(monster.characterVoiceName) ? string.Empty : string.Format("CV:{0}", monster.characterVoiceName);
            descriptionText.text = monster.description;
            // Each monster's profile starts scrolled to the top.
            profileScrollRect.verticalNormalizedPosition = 1.0f;
        }
    }
}
