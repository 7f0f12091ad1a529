// Rewritten from its callers: the base of the effects; one counts as ended once its Execute has run FinalizeExecution.
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public abstract class BaseEffect : Effect
	{
		bool finished;

		public abstract IEnumerator Execute();

		public bool IsFinished()
		{
			return finished;
		}

		/// <summary>
		/// The last step of Execute; until it runs the next effect does not start.
		/// </summary>
		protected IEnumerator FinalizeExecution()
		{
			finished = true;
			yield break;
		}

		/// <summary>
		/// Runs beside the effect on the scene's BattleEffectManager, which stops it along with the effects.
		/// </summary>
		protected Coroutine StartCoroutine(IEnumerator routine)
		{
			return SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.StartCoroutine(routine);
		}
	}
}
