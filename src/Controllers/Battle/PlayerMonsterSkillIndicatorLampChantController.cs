/*
 * Blinks a lamp's chant graphic. StartChanting activates the object and starts a looping iTween
 * fade, StopChanting stops the tween and hides the object, and isChanting makes a repeated start
 * or stop do nothing.
 */
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillIndicatorLampChantController : SelririxMonoBehaviour
	{
		bool isChanting;
		float chantingLoopTime = 0.3f;

		public void StartChanting()
		{
			if (isChanting)
			{
				return;
			}

			isChanting = true;
			gameObject.SetActive(true);
			Chant();
		}

		public void StopChanting()
		{
			if (!isChanting)
			{
				return;
			}

			iTween.Stop(gameObject);
			gameObject.SetActive(false);
			isChanting = false;
		}

		private void Chant()
		{
			iTween.FadeFrom(gameObject, iTween.Hash(
				"alpha", 1f,
				"amount", 0f,
				"time", chantingLoopTime,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop));
		}
	}
}
