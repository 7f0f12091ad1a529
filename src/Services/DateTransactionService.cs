/*
 * Checks whether a stored date-finish result is waiting to be played and hands it to one of two
 * callbacks. It also holds nested data classes for a touch-interaction data set: a kind string,
 * character offsets and touch rectangles, and the lines and voices to play on entry and on
 * reaction. The DAO is supplied once at construction and read on every check. The nested classes
 * only carry data, except GetKind, which turns the kind string into an enum value.
 */
using System;
using UnityEngine;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Services
{
	public class DateTransactionService
	{
		DateFinishResultDao dateFinishResultDao;
		
		public DateTransactionService (DateFinishResultDao dateFinishResultDao)
		{
			this.dateFinishResultDao = dateFinishResultDao;
		}
		
		/// <summary>
		/// Runs synchronously and calls exactly one of the two callbacks, depending on whether the
		/// DAO's loaded option holds a value.
		/// </summary>
		public void CheckUnplayedResult (Action<DateFinishResult> onExists, Action onNotExists)
		{
			var dateFinishResultOption = dateFinishResultDao.Load ();
			
			if (dateFinishResultOption.IsDefined ()) {
				onExists (dateFinishResultOption.Get ());
			} else {
				onNotExists ();
			}
		}
		
		public class OsawariScene
		{
			/// <summary>
			/// The trailing comments pair each value with a suffix string.
			/// </summary>
			public enum Type
			{
				Before = 0,// "_before"
				After = 1// "_after"
			}
		}
		
		public class OsawariJson
		{
			// ----- JsonというかMasterData -----
			public string kind;
			public Character character;
			public Word word;
			
			/// <summary>
			/// Matching is exact and case-sensitive. Any other string, including null (which falls
			/// past every case), throws InvalidOperationException.
			/// </summary>
			public Kind GetKind ()
			{
				switch (kind) {
				case "Nadenade":
					return Kind.Nadenade;
				case "Osawari":
					return Kind.Osawari;
				}
				throw new System.InvalidOperationException ();
			}
			
			// ---- 以下、Json（以下、OsawariDataSet）を各グループで小分けしてます。 ----
			
			public class Character
			{
				public Position position;
				public TouchRect touchRect;
			}
			
			public class Position
			{
				public float zoomInMoveY;
				public float zoomUpMoveY;
			}
			
			/// <summary>
			/// Its three regions (all, face, bust) line up with the three fields of
			/// ReactionSetting.
			/// </summary>
			public class TouchRect
			{
				public Rect all;
				public Rect face;
				public Rect bust;
			}
			
			public class Rect
			{
				public float x;
				public float y;
				public float width;
				public float height;
			}

			public class Word
			{
				public EntrySetting entry;
				public ReactionSetting reaction;
			}
			
			public class EntrySetting
			{
				public Action first;
				public Action second;
				public Action third;
				public Action fourth;
			}
			
			public class ReactionSetting
			{
				public ReactionOperationSet all;
				public ReactionOperationSet face;
				public ReactionOperationSet bust;
			}
			
			/// <summary>
			/// Separates the lines played for a touch from those played for a swipe on the same
			/// region.
			/// </summary>
			public class ReactionOperationSet
			{
				public ReactionStageSet touch;
				public ReactionStageSet swipe;
			}
			
			/// <summary>
			/// Each stage holds an array of Action entries rather than a single one.
			/// </summary>
			public class ReactionStageSet
			{
				public Action[] first;
				public Action[] second;
				public Action[] third;
			}
			
			// セリフを載せるのに必要な情報定義クラス
			public class Action
			{
				public string timeLine;// セリフを載せるタイミング(1.0で1秒
				public string talk;// セリフ
				public string voice;// セリフ音声ファイル名
			}
			
			// * json上のOsawariDataSetにおいて、文字列表現から参照先の確認出来る。
			public enum Kind
			{
				Nadenade,
				Osawari
			}
			
		}
	}
}
