/*
 * Serializable, non-generic table and pair types that map a time in seconds to a BattleAudio
 * entry, so they can be set up in the Unity inspector.
 */
using Selririx.Framework;
using Selririx.Moefan.Views;
using UnityEngine;

namespace Selririx.Moefan.Views
{
	/*
	 * Unityのインスペクタからインスタンスを設定したいので、ジェネリッククラスは使用しない。
	 *
	 */
	[System.Serializable]
	public class BattleAudioTimelineTable : TableBase<float, BattleAudio, BattleAudioTimelinePair>
	{

	}

	[System.Serializable]
	public class BattleAudioTimelinePair : KeyAndValue<float, BattleAudio>
	{
		/// <summary>
		/// The pair only forwards its key and value to KeyAndValue.
		/// </summary>
		public BattleAudioTimelinePair(float key, BattleAudio value) : base(key, value)
		{

		}
	}
}
