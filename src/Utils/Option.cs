// Rewritten from its callers: the game's optional value (Some or None).
using System;

namespace Selririx.Moefan.Utils
{
	public abstract class Option<T>
	{
		public abstract bool IsDefined();

		public abstract T Get();

		public T GetOrException(Exception exception = null)
		{
			if (!IsDefined()) {
				// A null argument falls back to InvalidOperationException, so on None this always
				// throws something.
				throw exception ?? new InvalidOperationException("Option is None");
			}
			return Get();
		}

		public T GetOrException<E>(Func<E> exception) where E : Exception
		{
			// exception() is called only on None; on Some, null is passed on and Get returns the
			// value.
			return GetOrException(IsDefined() ? null : exception());
		}

		public T GetOrElse(T other)
		{
			return IsDefined() ? Get() : other;
		}

		/// <summary>
		/// other runs only on None, unlike GetOrElse(T), whose argument the caller has already
		/// computed.
		/// </summary>
		public T GetOrElse(Func<T> other)
		{
			return IsDefined() ? Get() : other();
		}

		public Option<R> Map<R>(Func<T, R> f)
		{
			return IsDefined() ? new Some<R>(f(Get())) : new None<R>();
		}

		public Option<R> FlatMap<R>(Func<T, Option<R>> f)
		{
			// f's own None is passed through, so a chain stops at the first missing value.
			return IsDefined() ? f(Get()) : new None<R>();
		}

		public Option<T> Filter(Func<T, bool> predicate)
		{
			// Returns this same instance when the value is kept, and a new None otherwise.
			return IsDefined() && predicate(Get()) ? this : new None<T>();
		}

		public bool Exists(Func<T, bool> predicate)
		{
			return IsDefined() && predicate(Get());
		}

		public void Each(Action<T> action)
		{
			if (IsDefined()) {
				action(Get());
			}
		}

		public void ForEach(Action<T> action)
		{
			Each(action);
		}
	}

	public class Some<T> : Option<T>
	{
		private readonly T value;

		public Some(T value)
		{
			this.value = value;
		}

		public override bool IsDefined()
		{
			return true;
		}

		public override T Get()
		{
			return value;
		}
	}

	public class None<T> : Option<T>
	{
		public override bool IsDefined()
		{
			return false;
		}

		public override T Get()
		{
			throw new InvalidOperationException("None has no value");
		}
	}
}
