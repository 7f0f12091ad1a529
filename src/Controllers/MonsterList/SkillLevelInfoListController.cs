/*
 * Adds one skill-level row per call as a child of this object, and Reset removes all the rows.
 */
using UnityEngine;


using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class SkillLevelInfoListController : SelririxMonoBehaviour {
	
		public GameObject skillLevelInfoPrefab;

		public void SetSkillLevelInfo(int level, string description, bool gray) {
			var skillLevelInfo = InstantiateAsChild(skillLevelInfoPrefab);
			// The prefab must carry a SkillLevelInfoController on its root object.
			var controller = skillLevelInfo.GetComponent<SkillLevelInfoController>();
			controller.SetLevel(level);
			controller.SetDescription(description);
			controller.SetTextColorGray(gray);
		}
		
		public void Reset() {
			foreach (Transform child in transform) {
				// Destroy takes effect at the end of the frame, so the children still exist until
				// then.
				Destroy(child.gameObject);
			}
		}
	}
}
