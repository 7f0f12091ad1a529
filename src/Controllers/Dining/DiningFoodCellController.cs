// Written from its caller (DiningFoodAreaController): one owned food of the dining list, with its count, its
// selection mark and its visibility under the rarity tabs.
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Dining
{
	public class DiningFoodCellController : SelririxMonoBehaviour
	{
		[SerializeField] private Image iconImage;
		[SerializeField] private Text nameText;
		[SerializeField] private Text countText;
		[SerializeField] private Image selectedImage;
		[SerializeField] private Button selectButton;

		public Button SelectButton
		{ get { return selectButton; } }

		public Food Food { get; private set; }

		/// <summary>
		/// Set to Some in Initialize; it is unset until then.
		/// </summary>
		public Option<UserFood> MaybeUserFood { get; private set; }

		public bool IsSelected
		{
			// Selection has no field of its own; it is stored as the enabled state of
			// selectedImage.
			get { return selectedImage.enabled; }
			set { selectedImage.enabled = value; }
		}

		/// <summary>
		/// Set-only: shows or hides the whole cell's GameObject.
		/// </summary>
		public bool IsActive
		{ set { gameObject.SetActive(value); } }

		public void Initialize(Food food, UserFood userFood)
		{
			Food = food;
			MaybeUserFood = new Some<UserFood>(userFood);
			// The selection mark is cleared on every Initialize.
			IsSelected = false;
			nameText.text = food.name;
			// Shows the count as, for example, "x3".
			countText.text = "x{0}".Formats(userFood.itemCount);
			// The icon arrives asynchronously and is set as overrideSprite in the callback; until
			// then the prefab's own sprite shows.
			SceneSelririxMonoBehaviour<CookingResourceManager>.Instance.AnSyncLoadFoodIcon(food, sprite => iconImage.overrideSprite = sprite);
		}
	}
}
