/*
 * Builds a titled sequence of text lines that share one display interval. Add appends LineMessage
 * objects, and enumeration hands them out with the interval applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Selririx.Moefan.Models
{
	public class LineMessage
	{
		public string Text
		{
			get;
			private set;
		}
		
		public TimeSpan Interval
		{
			get;
			set;
		}
		
		public LineMessage(string t)
		{
			this.Text = t;
		}
	}
	
	public class Message : IEnumerable, global::System.Collections.Generic.IEnumerable<global::Selririx.Moefan.Models.LineMessage>
	{
		private string title;
		
		private List<global::Selririx.Moefan.Models.LineMessage> texts;
		
		/// <summary>
		/// Defaults to 5000 ms in the title constructor, which the parameterless constructor also
		/// reaches with an empty title.
		/// </summary>
		private TimeSpan interval;
		
		public Message() : this(string.Empty)
		{
		}
		
		public Message(string title)
		{
			this.title = title;
			this.texts = new List<global::Selririx.Moefan.Models.LineMessage>();
			this.interval = TimeSpan.FromMilliseconds(5000.0);
		}
		
		IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		
		/// <summary>
		/// Stamps the current interval onto each line as it is yielded, so SetInterval works even
		/// after lines were added. It also overwrites any Interval set on a line directly. Adding
		/// lines while enumerating makes the list enumerator throw.
		/// </summary>
		public IEnumerator<global::Selririx.Moefan.Models.LineMessage> GetEnumerator()
		{
			List<global::Selririx.Moefan.Models.LineMessage>.Enumerator enumerator = this.texts.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					global::Selririx.Moefan.Models.LineMessage lineMessage = enumerator.Current;
					lineMessage.Interval = this.interval;
					yield return lineMessage;
				}
			}
			finally
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		
		public string GetTitle()
		{
			return this.title;
		}
		
		public void Add(string message)
		{
			global::Selririx.Moefan.Models.LineMessage item = new global::Selririx.Moefan.Models.LineMessage(message);
			this.texts.Add(item);
		}
		
		public void SetInterval(TimeSpan interval)
		{
			this.interval = interval;
		}
	}
}
