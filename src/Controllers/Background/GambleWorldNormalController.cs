/*
 * Runs the normal-type backdrop of the gamble world with the same steps as the boss version: it
 * requests five textures named after the ResourceNames members, shows the back and reel frame, and
 * runs an endless reel coroutine. ReadCoins here only builds the coin name list and hides the coin
 * image.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
	public class GambleWorldNormalController : BackgroundController
	{
		private enum ResourceNames
		{
			back = 0,
			reel_fail = 1,
			reel_fever = 2,
			reel_progress = 3,
			reel_frame = 4
		}

		/// <summary>
		/// Coin names, kept apart from the reel resources that LoadResourceTargets requests.
		/// </summary>
		private enum AddResourceNames
		{
			coin1 = 0,
			coin2 = 1,
			coin3 = 2,
			coin4 = 3
		}

		public Image back;

		public Image reel;

		public Image reelFrame;

		public Image coin;

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Normal;
		}

		protected override List<string> LoadResourceTargets()
		{
			List<string> list = new List<string>();
			foreach (ResourceNames value in Enum<ResourceNames>.GetValues())
			{
				list.Add(value.ToString());
			}
			return list;
		}

		protected override void OnLoaded(Dictionary<string, Texture> resources)
		{
			SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
			SetImageByTexture(reelFrame, resources.GetValueOption(ResourceNames.reel_frame.ToString()).Get());
			StartCoroutine(ReelAnimation(reel, resources.GetValueOption(ResourceNames.reel_progress.ToString()).Get(), resources.GetValueOption(ResourceNames.reel_fever.ToString()).Get(), resources.GetValueOption(ResourceNames.reel_fail.ToString()).Get()));
			ReadCoins();
		}

		/// <summary>
		/// Same six-second cycle as the boss reel, but fever shows only when the roll from
		/// Random.Range(0, 1) is at most 0.2, roughly one pass in five; any higher roll puts the
		/// reel back on fail.
		/// </summary>
		private IEnumerator ReelAnimation(Image target, Texture progress, Texture fever, Texture fail)
		{
			SetImageByTexture(target, fail);
			float feverRate = 0.2f;
			while (true)
			{
				yield return new WaitForSeconds(3f);
				SetImageByTexture(target, progress);
				yield return new WaitForSeconds(3f);
				if (UnityEngine.Random.Range(0f, 1f) <= feverRate)
				{
					SetImageByTexture(target, fever);
					continue;
				}
				SetImageByTexture(target, fail);
			}
		}

		private void ReadCoins()
		{
			List<string> list = new List<string>();
			foreach (AddResourceNames value in Enum<AddResourceNames>.GetValues())
			{
				list.Add(value.ToString());
			}
			// The coin stays hidden here; StartCoinAnime is what sets it active again after a
			// one-second wait.
			coin.gameObject.SetActive(value: false);
		}

		private IEnumerator StartCoinAnime()
		{
			yield return new WaitForSeconds(1f);
			coin.gameObject.SetActive(value: true);
		}
	}
}
