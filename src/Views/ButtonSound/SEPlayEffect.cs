/*
 * Plays sound effects from a SETimelineTable on a timer. Each entry fires once the elapsed time
 * reaches its key in seconds.
 */
using UnityEngine;
using System.Collections;

using Selririx.Framework;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.ButtonSound
{
	public class SEPlayEffect : SelririxMonoBehaviour
	{
		public SETimelineTable table;

		private IEnumerator Start()
		{
			int currentIndex = 0;
			float currentSecond = 0;
			float maxSecond = 0;

			var list = table.GetList();
			// Leaves maxSecond at the key of the last entry. With keys 0.5 and 1.2 the loop runs
			// until the elapsed time passes 1.2.
			list.ForEach(f => maxSecond = f.Key);

			while(currentSecond <= maxSecond){
				currentSecond += Time.deltaTime;

				// Entries are consumed in list order, at most one per frame, so two entries
				// sharing a key play on consecutive frames.
				if(currentIndex < list.Count){
					var currentAudio = list[currentIndex];

					if(currentSecond >= currentAudio.Key){
						AudioManager.PlayForSE(currentAudio.Value);
						currentIndex ++;
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}
	}
}
