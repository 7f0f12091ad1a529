/*
 * Plays a timeline table's sound effects as a coroutine, using each entry's critical or normal
 * key, and ends just after the last entry's time.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views
{
	public class BattleAudioPlayEffect : SelririxMonoBehaviour
	{
		public BattleAudioTimelineTable table;

		public IEnumerator StartEffect(bool isCritical)
		{
			int currentIndex = 0;
			float currentSecond = 0f;
			float maxSecond = 0f;

			var list = table.GetList();
			// maxSecond ends up as the key of the last entry, so the table must be in ascending
			// time order for the loop to last until every entry fires.
			list.ForEach((f) =>
			{
				maxSecond = f.Key;
			});

			while (currentSecond <= maxSecond) {
				currentSecond += UnityEngine.Time.deltaTime;

				// At most one entry plays per frame, so entries closer together than a frame play
				// on successive frames.
				if (currentIndex < list.Count) {
					BattleAudioTimelinePair currentAudio = list[currentIndex];
					if (currentSecond >= currentAudio.Key) {
						if(isCritical){
							AudioManager.PlayForSE(currentAudio.Value.criticalAudioClip);
						}else{
							AudioManager.PlayForSE(currentAudio.Value.normalAudioClip);						
						}
						currentIndex++;
					}
				}

				yield return new UnityEngine.WaitForEndOfFrame();
			}

		}
	}
}
