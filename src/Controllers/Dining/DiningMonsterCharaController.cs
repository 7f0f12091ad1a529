/*
 * Shows the selected monster as an animated emote character under this object. Awake loads the
 * configuration once. Each Initialize stores the monster and reruns ReadEmote. ReadEmote reuses
 * the emote instance made on the first call and reinitializes it with the inspector's canvas,
 * sorting and position settings. It then starts an asynchronous load, and the load's callback
 * fades the character in.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningMonsterCharaController : SelririxMonoBehaviour
	{
		/* ------------------------------------------
		 * SerializeFields
		 * ------------------------------------------ */
		public GameObject emoteCharacterPrefab;
		/// <summary>
		/// The sorting layer and order set how the emote renders and go straight to the emote
		/// controller's Initialize.
		/// </summary>
		[SortingLayerAttribute] [SerializeField] public string layerName;
		[SerializeField]public int sortingOrder;
		public Vector2 emotePosition;
		public Canvas rootCanvas;

		/* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
		private GameObject emoteCharacterInstance;
		private CanvasEmoteCharacterController emoteController;
		private Configuration configuration;
        private UserMonster selectedUserMonster;

		private readonly string SelectedTimeLineLabelDefault = "嬉しい";
		private readonly string SelectedTimeLineLabelMyWife = "告白";
		
		/* ------------------------------------------
		 * UnityEvents
		 * ------------------------------------------ */
		private void Awake()
		{
			ConfigurationDao configurationDao = new ConfigurationDao();
			this.configuration = configurationDao.LoadOrException();
		}
		
		/* ------------------------------------------
		 * publics
		 * ------------------------------------------ */
        public void Initialize(UserMonster selectedUserMonster)
        {
            this.selectedUserMonster = selectedUserMonster;
            this.ReadEmote();
        }
        
		/* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
		private void ReadEmote()
		{
			// The instance and its controller are created only on the first call, so repeated
			// Initialize calls reload the same character object instead of stacking new ones.
			if (this.emoteCharacterInstance == null) 
			{
				this.emoteCharacterInstance = Instantiate(this.emoteCharacterPrefab);
				this.gameObject.AppendChild(this.emoteCharacterInstance);
			}
			if (this.emoteController == null) 
			{
				this.emoteController = this.emoteCharacterInstance.GetComponent<CanvasEmoteCharacterController>();
			}
			
            this.emoteController.Initialize(this.rootCanvas, this.layerName, this.sortingOrder, this.emotePosition, this.configuration);
			var col = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
			// The character stays fully transparent until loading finishes so a half-loaded
			// character is not seen. The callback then applies the opaque mid-grey tint and starts
			// the fade-in.
			this.emoteController.SetMaterialColor(Color.clear);
			this.emoteController.AnsyncLoad(selectedUserMonster.monster, () =>
			{
				this.emoteController.SetMaterialColor(col);
				this.emoteController.FadeIn();
			});
		}
	}
}
