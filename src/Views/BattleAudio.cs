/*
 * Holds the two sound effect keys for one timeline entry, one for normal hits and one for critical
 * hits.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views
{
	public class BattleAudio : SelririxMonoBehaviour
	{
		public SEKey normalAudioClip;
		public SEKey criticalAudioClip;
	}
}
