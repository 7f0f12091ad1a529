/*
 * Highlights the tapped element filter and remembers which one it is. Each OnTap method passes its
 * element to UpdateView, which stores it and recolors the five images. GetSelectedElement returns
 * the last choice. Initalize starts the selection on All.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	public class PopupWindowOsusumeSelectView : SelririxMonoBehaviour {

		public Image allElementImage;
		public Image fireElementImage;
		public Image waterElementImage;
		public Image airElementImage;
		public Image earthElementImage;
		public Color selectedColor;
		public Color noneSelectColor;

		/// <summary>
		/// This holds no tapped choice until Initalize or an OnTap method runs.
		/// </summary>
		Element selectedElement;

		public Element GetSelectedElement(){
			return this.selectedElement;
		}

		public void Initalize(){
			OnTapAll ();
		}

		public void OnTapAll(){
			UpdateView (Element.All);
		}

		public void OnTapFire(){
			UpdateView (Element.Fire);
		}

		public void OnTapWater(){
			UpdateView (Element.Water);
		}

		public void OnTapAir(){
			UpdateView (Element.Air);
		}

		public void OnTapEarth(){
			UpdateView (Element.Earth);
		}

		/// <summary>
		/// All five images are reset to noneSelectColor before one is highlighted, so only one
		/// looks selected. An element outside the five cases is still stored but leaves every image
		/// unselected.
		/// </summary>
		void UpdateView(Element element){
			this.selectedElement = element;
			this.allElementImage.color = noneSelectColor;
			this.fireElementImage.color = noneSelectColor;
			this.waterElementImage.color = noneSelectColor;
			this.airElementImage.color = noneSelectColor;
			this.earthElementImage.color = noneSelectColor;
			switch(selectedElement){
			case Element.All:
				this.allElementImage.color = selectedColor;
				break;
			case Element.Fire:
				this.fireElementImage.color = selectedColor;
				break;
			case Element.Water:
				this.waterElementImage.color = selectedColor;
				break;
			case Element.Air:
				this.airElementImage.color = selectedColor;
				break;
			case Element.Earth:
				this.earthElementImage.color = selectedColor;
				break;
			}
		}
	}
}
