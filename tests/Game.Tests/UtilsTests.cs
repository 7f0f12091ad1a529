/*
 * Checks small utilities with no scene. It covers Option's Some and None branches, the Formats
 * extension reusing numbered placeholders, and EncryptInt and EncryptLong returning what was
 * stored.
 */
using System;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Xunit;

namespace Game.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void OptionTakesTheSomeOrTheNoneBranch()
		{
			Option<int> some = new Some<int>(4);
			Option<int> none = new None<int>();
			Assert.Equal(5, some.Map(v => v + 1).GetOrElse(0));
			Assert.Equal(0, none.Map(v => v + 1).GetOrElse(0));
			Assert.False(some.Filter(v => v > 4).IsDefined());
			Assert.True(some.FlatMap(v => (Option<string>)new Some<string>("x" + v)).Exists(s => s == "x4"));
			Assert.Throws<InvalidOperationException>(() => none.GetOrException(new InvalidOperationException()));
		}

		[Fact]
		public void FormatsFillsNumberedPlaceholders()
		{
			// {0} appears twice, so both copies take 2 and {1} takes 10.
			Assert.Equal("2/10 Lv.2", "{0}/{1} Lv.{0}".Formats(2, 10));
		}

		[Fact]
		public void EncryptedNumbersGiveBackWhatWasStored()
		{
			var i = new EncryptInt(-123);
			var l = new EncryptLong(9000000000L);
			l.Value += 1;
			Assert.Equal(-123, i.Value);
			Assert.Equal(9000000001L, l.Value);
		}
	}
}
