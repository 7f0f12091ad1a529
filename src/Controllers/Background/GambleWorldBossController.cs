/*
 * Runs the boss-type backdrop of the gamble world. It requests five textures named after the
 * ResourceNames members, and once the base class passes them to OnLoaded it sets the static back
 * and reel frame, starts an endless reel coroutine and starts a second load for the two coin
 * sprite sequences. The coins stay hidden until that second load's callback has started both coin
 * animations and a further one-second delay has passed.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
	public class GambleWorldBossController : BackgroundController
	{
		/// <summary>
		/// Member names double as resource keys: ToString on an enum value yields its name, so
		/// LoadResourceTargets requests strings such as "reel_fail", and OnLoaded looks them up
		/// with the same strings.
		/// </summary>
		private enum ResourceNames
		{
			back = 0,
			reel_fail = 1,
			reel_fever = 2,
			reel_progress = 3,
			reel_frame = 4
		}

		/// <summary>
		/// Loaded separately by ReadCoins, not through LoadResourceTargets; eight frames per coin,
		/// coin1_1 to coin1_8 and coin2_1 to coin2_8.
		/// </summary>
		private enum AddResourceNames
		{
			coin1_1 = 0,
			coin1_2 = 1,
			coin1_3 = 2,
			coin1_4 = 3,
			coin1_5 = 4,
			coin1_6 = 5,
			coin1_7 = 6,
			coin1_8 = 7,
			coin2_1 = 8,
			coin2_2 = 9,
			coin2_3 = 10,
			coin2_4 = 11,
			coin2_5 = 12,
			coin2_6 = 13,
			coin2_7 = 14,
			coin2_8 = 15
		}

		public Image back;

		public Image reel;

		public Image reelFrame;

		public Image coin1;

		public Image coin2;

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Boss;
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
		/// Never ends: it starts on the fail image, then on each pass waits three seconds, shows
		/// progress, waits three more and shows fever or fail. With feverRate 1, the check
		/// Random.Range(0, 1) &lt;= 1 always passes, so every pass ends on fever and fail is only
		/// seen at the start.
		/// </summary>
		private IEnumerator ReelAnimation(Image target, Texture progress, Texture fever, Texture fail)
		{
			SetImageByTexture(target, fail);
			float feverRate = 1f;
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
			Dictionary<string, Texture> resources = new Dictionary<string, Texture>();
			// Hidden before the load starts, so neither coin image appears before its animation
			// has been started.
			coin1.gameObject.SetActive(value: false);
			coin2.gameObject.SetActive(value: false);
			// The callback reads from the same dictionary instance that is handed to LoadTextures,
			// and builds each coin's eight frames in numeric order.
			StartCoroutine(LoadTextures(list, resources, delegate
			{
				Texture[] textures = new Texture[8]
				{
					resources.GetValueOption(AddResourceNames.coin1_1.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_2.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_3.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_4.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_5.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_6.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_7.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_8.ToString()).Get()
				};
				SpriteAnimation spriteAnimation = new SpriteAnimation(coin1, textures, 0.1f);
				StartCoroutine(spriteAnimation.Animation());
				Texture[] textures2 = new Texture[8]
				{
					resources.GetValueOption(AddResourceNames.coin2_1.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_2.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_3.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_4.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_5.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_6.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_7.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_8.ToString()).Get()
				};
				SpriteAnimation spriteAnimation2 = new SpriteAnimation(coin2, textures2, 0.1f, 0.4f, value: false, 0.4f);
				StartCoroutine(spriteAnimation2.Animation());
				StartCoroutine(StartCoinAnime());
			}));
		}

		/// <summary>
		/// Started last in the load callback, so the coins are revealed one second after both
		/// sprite animations have begun.
		/// </summary>
		private IEnumerator StartCoinAnime()
		{
			yield return new WaitForSeconds(1f);
			coin1.gameObject.SetActive(value: true);
			coin2.gameObject.SetActive(value: true);
		}
	}
}
