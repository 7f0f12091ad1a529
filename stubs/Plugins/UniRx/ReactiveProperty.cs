// Stand-in for UniRx's reactive properties (ReactiveProperty<T>, FloatReactiveProperty, ReadOnlyReactiveProperty<T>, Unit): not UniRx; a value that pushes its current value on Subscribe and each change after it, on System.Reactive subjects.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
	public struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();
		public bool Equals(Unit other) => true;
		public override string ToString() => "()";
	}

	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		new T Value { get; set; }
	}

	// Setting the value it already holds notifies nobody.
	public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
	{
		readonly BehaviorSubject<T> subject;

		public ReactiveProperty() : this(default(T)) { }

		public ReactiveProperty(T initialValue)
		{
			subject = new BehaviorSubject<T>(initialValue);
		}

		public T Value {
			get { return subject.Value; }
			set {
				if (!EqualityComparer<T>.Default.Equals(subject.Value, value)) {
					subject.OnNext(value);
				}
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);

		public void Dispose() => subject.OnCompleted();

		public override string ToString() => Value == null ? "null" : Value.ToString();
	}

	public class FloatReactiveProperty : ReactiveProperty<float>
	{
		public FloatReactiveProperty() { }
		public FloatReactiveProperty(float initialValue) : base(initialValue) { }
	}

	// Subscribes to its source at once and keeps the latest distinct value; a subscriber gets that value first.
	public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
	{
		readonly Subject<T> subject = new Subject<T>();
		readonly IDisposable source;
		bool hasValue;
		T value;

		public ReadOnlyReactiveProperty(IObservable<T> source)
		{
			this.source = System.ObservableExtensions.Subscribe(source, v => {
				if (!hasValue || !EqualityComparer<T>.Default.Equals(value, v)) {
					hasValue = true;
					value = v;
					subject.OnNext(v);
				}
			}, subject.OnError, subject.OnCompleted);
		}

		public T Value => value;

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (hasValue) {
				observer.OnNext(value);
			}
			return subject.Subscribe(observer);
		}

		public void Dispose() => source.Dispose();
	}
}
