/*
 * Holds a serializable list that pairs a time in seconds with the SEKey to play, which
 * SEPlayEffect reads.
 */
using UnityEngine;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.ButtonSound
{
	[System.Serializable]
	public class SETimelineTable : TableBase<float,SEKey,SETimelinePair>
	{
		
	}
	
	[System.Serializable]
	public class SETimelinePair : KeyAndValue<float,SEKey>
	{
		public SETimelinePair(float key, SEKey value)  : base(key,value)
		{
		}

	}
}
