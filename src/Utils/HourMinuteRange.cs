/*
 * Builds a daily time window from two hhmm strings placed on the calendar day of a base date. Each
 * HourMinute caches its total minutes, which the range compares to decide whether the window
 * crosses midnight before fixing the begin and end times used by IsInRange and NextEndTime.
 */
using UnityEngine;

namespace Selririx.Moefan.Utils
{
	/// <summary>
	/// 開始時刻と終了時刻の管理。
	/// 終了時刻が開始時刻より前の場合は日付をまたぐ範囲として扱い、isOverDateがtrueになります。
	/// </summary>
	public class HourMinuteRange
	{

		public class HourMinute
		{
			public HourMinute(int hour, int minute)
			{
				this.hour = hour;
				this.minute = minute;
				Initialize();
			}

			public HourMinute (System.DateTime date)
			{
				this.hour = int.Parse(date.ToString("%H"));
				this.minute = int.Parse(date.ToString("%m"));
				Initialize();
			}


			public HourMinute (string time)
			{
				// The first two characters become the hour and the next two the minute, so "0930"
				// gives 9 and 30 (570 total minutes); shorter strings or non-digits throw, and
				// values are not range-checked.
				this.hour = int.Parse (time.Substring (0, 2));
				this.minute = int.Parse (time.Substring (2, 2));
				Initialize();
			}

			private void Initialize() {
				totalMinute = hour * 60 + minute;
			}

			public int TotalMinute { get { return totalMinute; } }
			public int hour;
			public int minute;
			private int totalMinute;
			
		}
		
		public HourMinute begin;
		public HourMinute end;
		

		public System.DateTime baseTime;
		

		
		/// <summary>
		/// 開始時間終了時間を hhmm 形式で指定する。
		/// </summary>
		/// <param name="baseTime">基準日時</param>
		/// <param name="begin">開始時間</param>
		/// <param name="end">終了時間</param>
		public HourMinuteRange( System.DateTime baseTime, string begin, string end ) 
		{

			this.baseTime = baseTime;

			this.begin = new HourMinute(begin);
			this.end = new HourMinute(end);


			Initialize();
		}

		public System.DateTime NextEndTime (System.DateTime now)
		{
			if (now >= endTime) {
				return endTime.AddDays (1);
			}
			return endTime;
		}

		public bool isOverDate;
		
		System.DateTime baseDay;
		System.DateTime beginTime;
		System.DateTime endTime;
		
		private void Initialize() {
			// Equal times count as not crossing midnight, which leaves the window empty because
			// begin <= now < end can never hold.
			isOverDate = end.TotalMinute < begin.TotalMinute;
			
			// System.DateTime用にdayの範囲のみを取得する
			baseDay = baseTime.Date;
			
			beginTime = baseDay.AddHours( begin.hour ).AddMinutes( begin.minute );
			endTime = baseDay.AddHours( end.hour ).AddMinutes( end.minute );
			
		}

		public bool IsInRange( System.DateTime now ) {

			if( isOverDate ) {
				// With begin 2200 and end 0500, this matches 22:00 up to midnight and 00:00 up to
				// 05:00, both on the base day.
				return ( beginTime <= now &&  baseDay.AddDays(1) > now )
					|| (baseDay <= now  &&  endTime > now);
			} else {
				return beginTime <= now && endTime > now;
			}
		}
	}
}
