/*
 * Checks views in isolation: a UIImageAlphaCurveTween played by BasicTweenPlayer on a bare
 * GameObject, and the global confirm popup opened on Title. The tween test steps Engine.Run to see
 * a midway alpha, then the final alpha and a single callback. The popup test reads the host's show
 * output before and after a button tap.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ViewsTests : GameTest
	{
		[Fact]
		public void TweenReachesItsEndValueAndCallsBackOnce()
		{
			var go = new GameObject("Fade");
			var image = go.AddComponent<Image>();
			var tween = go.AddComponent<UIImageAlphaCurveTween>();
			tween.group = "FadeOut";
			tween.time = 1f;
			var calls = 0;
			go.AddComponent<BasicTweenPlayer>().Play("FadeOut", () => calls++);
			Engine.Run(0.5f);
			Assert.InRange(image.color.a, 0.3f, 0.7f);
			// Running past the 1 s time must land exactly on alpha 1 without a second callback.
			Engine.Run(1f);
			Assert.Equal(1f, image.color.a);
			Assert.Equal(1, calls);
		}

		[Fact]
		public void ConfirmPopupShowsItsTextAndAnswersItsButtons()
		{
			Load("Boot");
			RunUntilScene("Title");
			var answer = "";
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow("確認", "よろしいですか？", () => answer = "yes", () => answer = "no");
			Assert.Contains("よろしいですか？", Host.Show());
			Host.Execute("tap NoButton");
			Assert.Equal("no", answer);
			Assert.DoesNotContain("よろしいですか？", Host.Execute("show"));
		}
	}
}
