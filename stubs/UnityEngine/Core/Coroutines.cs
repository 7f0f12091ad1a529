// Stand-in for Unity's coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation): not Unity; the Engine loop resumes each coroutine at the point of the frame its yield asks for, on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		// Nested IEnumerators run inside the same coroutine, innermost on top.
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int readyFrame;
		internal double until;
		internal bool done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		public bool allowSceneActivation { get; set; } = true;
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) {
				throw new NullReferenceException("routine is null");
			}
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var c in running) {
				if (ReferenceEquals(c.owner, owner)) {
					c.done = true;
				}
			}
		}

		// Resumes the coroutines whose wait ends at this point of the frame.
		internal static void Tick(Phase phase)
		{
			for (int i = 0; i < running.Count; i++) {
				var c = running[i];
				if (!c.done && c.readyFrame <= Time.frameCount && Due(c, phase)) {
					Step(c);
				}
			}
			running.RemoveAll(c => c.done);
		}

		static bool Due(Coroutine c, Phase phase)
		{
			return c.wait switch {
				WaitForEndOfFrame => phase == Phase.EndOfFrame,
				WaitForFixedUpdate => phase == Phase.Fixed,
				_ => phase == Phase.Update && c.wait switch {
					WaitForSeconds => Time.now >= c.until,
					Coroutine other => other.done,
					AsyncOperation operation => operation.isDone,
					_ => true
				}
			};
		}

		static void Step(Coroutine c)
		{
			while (!c.done) {
				var top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e, c.owner);
					c.done = true;
					return;
				}
				if (c.done) {
					return;
				}
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) {
						// Those waiting on this coroutine go on at once, as in Unity.
						c.done = true;
						foreach (var waiting in running.ToArray()) {
							if (!waiting.done && ReferenceEquals(waiting.wait, c) && waiting.readyFrame <= Time.frameCount) {
								Step(waiting);
							}
						}
					}
					continue;
				}
				var yielded = top.Current;
				if (yielded is IEnumerator nested) {
					c.stack.Push(nested);
					continue;
				}
				c.wait = yielded;
				// A WaitForEndOfFrame yielded before this frame's end resumes at it; everything else waits for a later frame.
				bool thisFrame = yielded is WaitForEndOfFrame && Engine.phase != Phase.None && Engine.phase < Phase.EndOfFrame;
				c.readyFrame = Time.frameCount + (thisFrame ? 0 : 1);
				if (yielded is WaitForSeconds w) {
					c.until = Time.now + w.seconds - 1e-6;
				}
				return;
			}
		}
	}
}
