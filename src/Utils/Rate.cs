// Rewritten from its callers: a rate in 1/10000 units added to 100%, e.g. 5000 is +50%, -3400 is -34%.
// new Rate() is +0%, the neutral value for convert and +.
using System;

namespace Selririx.Moefan.Utils
{
	public class Rate
	{
		public const int Base = 10000;

		public int Value { get; private set; }

		public Rate() : this(0)
		{
		}

		public Rate(long value)
		{
			Value = (int)value;
		}

		public static Rate toRate(int percentage)
		{
			return new Rate(percentage * (Base / 100));
		}

		public int ToPercentage()
		{
			return Value / (Base / 100);
		}

		// Rounds to the nearest: Rate(5000).convert(3) is 5 (4.5 rounded up).
		public int convert(long value)
		{
			return (int)Math.Round(Scale(value), MidpointRounding.AwayFromZero);
		}

		public int convertWithFloor(long value)
		{
			return (int)Math.Floor(Scale(value));
		}

		private double Scale(long value)
		{
			return (double)value * (Base + Value) / Base;
		}

		public static Rate operator +(Rate a, Rate b)
		{
			return new Rate(a.Value + b.Value);
		}
	}
}
