/*
 * Holds one album button. Initialize stores the album and blanks the label, Render then writes the
 * album title, and a click passes this cell to the OnClick handler. Render and HandleOnClick do
 * nothing until Initialize has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.ScenarioAlbum
{
	public class ScenarioAlbumCellController : SelririxMonoBehaviour
	{
		public Text labelText;
		public Button button;
		public Selririx.Moefan.Models.Entities.ScenarioAlbum Album { get; private set; }
		public Action<ScenarioAlbumCellController> OnClick { private get; set; }
		public bool Interactable {
			get { return button.interactable; }
			set { button.interactable = value; }
		}

		/// <summary>
		/// Set only by Initialize, so Render cannot read a null Album.
		/// </summary>
		bool initialized = false;

		public void Initialize(Selririx.Moefan.Models.Entities.ScenarioAlbum album)
		{
			Album = album;
			labelText.text = string.Empty;
			initialized = true;
		}

		public void Render()
		{
			if (initialized == false) { return; }
			labelText.text = Album.title;
		}

		public void HandleOnClick()
		{
			if (initialized == false) { return; }
			if (OnClick != null) { OnClick(this); }
		}
	}
}
