// Stand-in for Unity's UnityEngine.MonoBehaviour: not Unity; the base of game scripts. Its message methods (Awake, Start, Update, ...) are found by reflection and sent by the Engine loop; it starts and stops coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine is not null && ReferenceEquals(routine.owner, this)) {
				routine.done = true;
			}
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}
	}
}
