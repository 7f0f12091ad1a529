/*
 * Shows or hides the pause overlay by switching its whole game object on or off, so every child of
 * the overlay appears or disappears with it.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using TextFx.LegacyContent;


namespace Selririx.Moefan.Controllers.Battle
{
	public class BattleSystemGameSpeedPauseOverlayController : SelririxMonoBehaviour
	{
		//--------------------------------------------------------------------
		#region Public
		//--------------------------------------------------------------------

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
		#endregion Public
		//--------------------------------------------------------------------
	}
}
