/*
 * Fills one skill-level row with a level number and a description, and can dim all three texts to
 * gray.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

using Selririx.Framework;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class SkillLevelInfoController : SelririxMonoBehaviour {

		public Text levelLogo;
		public Text levelValue;
		public Text description;
		
		public void SetLevel(int level) {
			levelValue.text = String.Format("{0}", level);
		}

		public void SetDescription(string description) {
			// The parameter has the same name as the field, so this. is needed to reach the Text
			// field.
			this.description.text = description;
		}

		/// <summary>
		/// Gray and white are the only two states, and all three texts always change together.
		/// </summary>
		public void SetTextColorGray(bool gray) {
			if (gray == true) {
				levelLogo.color = Color.gray;
				levelValue.color = Color.gray;
				description.color = Color.gray;
			} else {
				levelLogo.color = Color.white;
				levelValue.color = Color.white;
				description.color = Color.white;
			}
		}
	}
}
