/*
 * Drives one food tab. Outside code sets IsActive, Start watches that flag, and each change swaps
 * the tab sprite and toggles the tab button. Turning a tab on also scrolls its list to the top and
 * draws the tab in front of the other tabs.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningFoodTabController : SelririxMonoBehaviour
	{
		/* ------------------------------------------
		 * SerializeFields
		 * ------------------------------------------ */
		[SerializeField] private Image tabImage;
		[SerializeField] private Sprite enableSprite;
		[SerializeField] private Sprite disableSprite;
		[SerializeField] private Button tabButton;
		[SerializeField] private int foodRarity;
		[SerializeField] private ScrollRect scrollRect;
		
		public Button TabButton 
		{ get { return tabButton;} }
		
		public int FoodRarity
		{ get {return foodRarity;} }
		
		/* ------------------------------------------
		 * Reactive Properties
		 * ------------------------------------------ */
		private ReactiveProperty<bool> isActive = new ReactiveProperty<bool>(false);
		public bool IsActive
		{
			get{ return this.isActive.Value; }
			set{ this.isActive.Value = value; }
		}
		
		/* ------------------------------------------
		 * UnityEvents
		 * ------------------------------------------ */
		private void Start()
		{
			// ReactiveProperty pushes its current value when subscribed, so TurnTab(false) runs
			// once at Start and every tab begins with the disabled sprite and a usable button.
			this.isActive.DistinctUntilChanged().Subscribe((v) =>{
				this.TurnTab(v);
			});
		}
		
		/* ------------------------------------------
		 * privates
		 * ------------------------------------------ */
		private void TurnTab (bool on)
		{
			if (on)
			{
				this.tabImage.sprite = this.enableSprite;
				this.scrollRect.verticalNormalizedPosition = 1f;
				// The last sibling is drawn over the other tabs, and the button is disabled so the
				// active tab cannot be tapped again.
				this.gameObject.transform.SetAsLastSibling();
				this.tabButton.enabled = false;
			}
			else
			{
				this.tabImage.sprite = this.disableSprite;
				this.tabButton.enabled = true;
			}
		}
	}
}
