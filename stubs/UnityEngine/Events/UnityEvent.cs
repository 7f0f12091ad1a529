// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>): not Unity; runtime listeners only (not copied by Instantiate), called in the order added; Invoke calls the listeners present when it starts.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Kept outside the event's fields, so a copy made by Instantiate starts without them, as in Unity.
		static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> listeners = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

		List<Delegate> Listeners => listeners.GetOrCreateValue(this);
		protected void Add(Delegate call) { if (call != null) Listeners.Add(call); }
		protected void Remove(Delegate call) => Listeners.RemoveAll(l => l.Equals(call));
		protected Delegate[] Calls() => Listeners.ToArray();
		public void RemoveAllListeners() => Listeners.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { foreach (UnityAction c in Calls()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls()) c(arg0); }
	}
}
