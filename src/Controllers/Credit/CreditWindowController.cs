/*
 * Credit window that blocks the Android back key and plays FadeIn on two tween players when it
 * starts; OnClose lifts the block before closing, keeping the two calls paired.
 */
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Credit {
	public class CreditWindowController : OverlayWindowContentController {

		public BasicTweenPlayer basicTweenPlayer;

		public BasicTweenPlayer windowTweenPlayer;

		public void Start() {
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
			this.basicTweenPlayer.Play("FadeIn", null);
			this.windowTweenPlayer.Play("FadeIn", null);
		}

		public void OnClose() {
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
			Close();
		}
	}
}
