/*
 * Shows a skill's name and slides that label into its current position from one side of the screen
 * over effectSecond seconds. SetSkill sets the text, and DoEffect runs the slide and waits for it
 * to finish.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
    public class MonsterSkillCutInController : SelririxMonoBehaviour
    {
        public Text skillNameText;

        public void SetSkill(UserSkill skill)
        {
            skillNameText.text = skill.name;
        }

        public IEnumerator DoEffect(float effectSecond, bool isRightIn)
        {
            Move(skillNameText.gameObject, isRightIn, effectSecond);
            yield return new WaitForSeconds(effectSecond);
        }

        private void Move(GameObject obj, bool isRightIn, float effectSecond)
        {
            // World-space position of the viewport's top-right corner, used as the offset scale.
            // For example, if its x is 5, the label starts 10 units to the right when isRightIn is
            // true, or 10 units to the left otherwise.
            Vector3 viewRectBound = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f));
            // The position is captured before the offset is applied, so the tween returns the
            // label to where it was laid out.
            Vector3 originPoint = obj.transform.position;
            if (isRightIn)
            {
                obj.transform.position = obj.transform.position + new Vector3(viewRectBound.x * 2f, 0f, viewRectBound.z);
            }
            else
            {
                obj.transform.position = obj.transform.position - new Vector3(viewRectBound.x * 2f, 0f, viewRectBound.z);
            }
           iTween.MoveTo(obj, iTween.Hash("position", originPoint, "easetype", iTween.EaseType.easeOutQuart, "time", effectSecond));
            
        }
    }
}
