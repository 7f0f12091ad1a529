// Rewritten from its callers: builds effects: sequences, parallel groups, a coroutine as an effect, a pause.
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public static class EffectUtils
	{
		public static SequentialEffect Seq(params Effect[] effects)
		{
			return Fill(new SequentialEffect(), effects);
		}

		public static SynchronousEffect Sync(params Effect[] effects)
		{
			return Fill(new SynchronousEffect(), effects);
		}

		public static Effect Exec(IEnumerator action)
		{
			return new ExecEffect(action);
		}

		public static Effect Wait(float second)
		{
			// Each call builds a new WaitFor enumerator, because an enumerator can be run only
			// once.
			return Exec(WaitFor(second));
		}

		/// <summary>
		/// SynchronousEffect must derive from SequentialEffect for Sync to call this, so both share
		/// Fill; effects are added in argument order.
		/// </summary>
		static T Fill<T>(T effect, Effect[] effects) where T : SequentialEffect
		{
			foreach (var e in effects) effect.Add(e);
			return effect;
		}

		static IEnumerator WaitFor(float second)
		{
			yield return new WaitForSeconds(second);
		}

		class ExecEffect : BaseEffect
		{
			readonly IEnumerator action;

			public ExecEffect(IEnumerator action)
			{
				this.action = action;
			}

			public override IEnumerator Execute()
			{
				// When run as a Unity coroutine, yielding the enumerator waits for it to finish
				// before FinalizeExecution is yielded.
				yield return action;
				yield return FinalizeExecution();
			}
		}
	}
}
