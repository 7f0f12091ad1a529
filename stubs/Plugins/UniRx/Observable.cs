// Stand-in for UniRx's Observable operators, AddTo and the uGUI extensions: not UniRx; operators hand on to System.Reactive, coroutines run on a hidden MonoBehaviour of the engine stand-in, Throttle waits on its simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	/// <summary>
	/// Operators other than FromCoroutine and Throttle forward to System.Reactive. Those two run
	/// Unity coroutines on one hidden MainThreadDispatcher object, made on first use and kept
	/// across scene loads. Each stops once its subscription is disposed: FromCoroutine between
	/// steps, Throttle at its next frame check.
	/// </summary>
	public static class Observable
	{
		// Runs the coroutine when subscribed; pushes one Unit when it ends, then completes. Disposing stops it between steps.
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
		{
			return Rx.Create<Unit>(observer => {
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.Run(Steps(coroutine(), observer, cancel));
				return cancel;
			});
		}

		static IEnumerator Steps(IEnumerator routine, IObserver<Unit> observer, BooleanDisposable cancel)
		{
			while (!cancel.IsDisposed) {
				bool more;
				try {
					more = routine.MoveNext();
				} catch (Exception e) {
					observer.OnError(e);
					yield break;
				}
				if (!more) {
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					yield break;
				}
				yield return routine.Current;
			}
		}

		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, IEnumerator coroutine) => SelectMany(source, () => coroutine);

		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> selector) => Rx.SelectMany(source, _ => FromCoroutine(selector));

		public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

		public static IObservable<TR> CombineLatest<TL, TRight, TR>(this IObservable<TL> left, IObservable<TRight> right, Func<TL, TRight, TR> selector) => Rx.CombineLatest(left, right, selector);

		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);

		// Pushes the latest value once no new value came for dueTime of simulated time (Time.time, checked each frame).
		public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Rx.Create<T>(observer => {
				var due = (float)dueTime.TotalSeconds;
				var stop = new BooleanDisposable();
				var pending = false;
				var last = 0f;
				T value = default(T);
				IEnumerator Wait()
				{
					while (!stop.IsDisposed && Time.time - last < due) {
						yield return null;
					}
					if (pending && !stop.IsDisposed) {
						pending = false;
						observer.OnNext(value);
					}
				}
				var subscription = System.ObservableExtensions.Subscribe(source, v => {
					value = v;
					last = Time.time;
					if (!pending) {
						pending = true;
						MainThreadDispatcher.Run(Wait());
					}
				}, observer.OnError, () => {
					if (pending) {
						pending = false;
						observer.OnNext(value);
					}
					observer.OnCompleted();
				});
				return new CompositeDisposable(subscription, stop);
			});
		}
	}

	public static class DisposableExtensions
	{
		// Disposed when the component's GameObject is destroyed (at once if it already is).
		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null) {
				disposable.Dispose();
				return disposable;
			}
			var go = gameObjectComponent.gameObject;
			var trigger = go.GetComponent<DisposeOnDestroy>();
			if (trigger == null) {
				trigger = go.AddComponent<DisposeOnDestroy>();
			}
			trigger.disposables.Add(disposable);
			return disposable;
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Rx.Create<Unit>(observer => {
				UnityEngine.Events.UnityAction call = () => observer.OnNext(Unit.Default);
				button.onClick.AddListener(call);
				return Disposable.Create(() => button.onClick.RemoveListener(call));
			});
		}

		public static IDisposable SubscribeToText(this IObservable<string> source, Text text) => System.ObservableExtensions.Subscribe(source, x => text.text = x);
	}

	// Hidden helper components (not UniRx API).
	internal sealed class DisposeOnDestroy : MonoBehaviour
	{
		internal readonly List<IDisposable> disposables = new List<IDisposable>();

		void OnDestroy()
		{
			foreach (var d in disposables.ToArray()) {
				d.Dispose();
			}
			disposables.Clear();
		}
	}

	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		internal static void Run(IEnumerator routine)
		{
			if (instance == null) {
				var go = new GameObject("UniRx.MainThreadDispatcher");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MainThreadDispatcher>();
			}
			instance.StartCoroutine(routine);
		}
	}
}
