using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Entities.Reward;
using Selririx.Moefan.Models.Entities.SpecialAreaStory;
using Selririx.Moefan.Models.EntityData;
using Selririx.Moefan.Models.JsonChan.Request;
using Selririx.Moefan.Models.JsonChan.Response;
using Selririx.Moefan.CommonUI.Moduls;
using Selririx.Moefan.Models.JsonChan.DummyResponse.Battle.Resume;
using Selririx.Moefan.Models.Basis;
using Selririx.Moefan.Models.Entities.SkillView;
using Selririx.Moefan.CommonUI;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Models.Entities.Array;
using Selririx.Moefan.CommonPopup;
using Selririx.Moefan.Models.Entities.Info;
using Selririx.Moefan.Models.Entities.Param;
using Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Models.Entities.Sephid;
using Selririx.Moefan.Models.Entities.Master;
using Selririx.Moefan.Models.Entities.Learn;
using Selririx.Moefan.Models.Entities.Mission;
using Selririx.Moefan.Models.Entities.EventData;
using Selririx.Moefan.Models.Entities.Trait;
using Selririx.Moefan.Models.Entities.TheatreStory;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities.UI.Components;
using Selririx.Moefan.Models.Entities.Enemy;
using Selririx.Moefan.Models.Entities.EventInfo;
using TextFx.LegacyContent;
using Selririx.Moefan.Models.Entities.MasterDetail;


namespace Selririx.Moefan.Controllers.Battle
{
	public class BattleSystemGameSpeedPauseOverlayController : SelririxMonoBehaviour
	{
		//--------------------------------------------------------------------
		#region Public
		//--------------------------------------------------------------------

		public void Show()
		{
			// Activating the object shows the pause overlay. Nothing else is reset or started
			// here.
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			// Deactivating the object hides the overlay. Unity also stops any coroutine running on
			// this object's components, so nothing started from the overlay keeps running while it
			// is hidden.
			this.gameObject.SetActive(false);
		}
		#endregion Public
		//--------------------------------------------------------------------
	}
}
