// Rewritten from its callers: effects run one after another (SequentialEffect) or all at once (SynchronousEffect).
using System.Collections;
using System.Collections.Generic;

namespace Selririx.Moefan.Views.Battle
{
	public class SequentialEffect : BaseEffect
	{
		protected readonly List<Effect> effects = new List<Effect>();

		public void Add(Effect effect)
		{
			effects.Add(effect);
		}

		/// <summary>
		/// Each effect starts once the one before has finished; effects added while running are run too.
		/// </summary>
		public override IEnumerator Execute()
		{
			for (int i = 0; i < effects.Count; i++)
			{
				yield return effects[i].Execute();
				while (!effects[i].IsFinished()) yield return null;
			}
			yield return FinalizeExecution();
		}
	}

	public class SynchronousEffect : SequentialEffect
	{
		/// <summary>
		/// All effects start together; this ends once every one has finished.
		/// </summary>
		public override IEnumerator Execute()
		{
			var running = effects.ConvertAll(e => StartCoroutine(e.Execute()));
			foreach (var coroutine in running) yield return coroutine;
			while (!effects.TrueForAll(e => e.IsFinished())) yield return null;
			yield return FinalizeExecution();
		}
	}
}
