/*
 * Picks a title-call voice entry to play at boot from a fixed table of monster ids and voice ids.
 * GetTitleCallVoices rebuilds the table on each call with the default entry at index 0, which
 * GetDefault relies on. GetRandomTitleCall shuffles the table and keeps entries whose event flag
 * matches the caller's. It returns the first entry that is the default or whose sound
 * MonsterResourceManager reports as present, otherwise the default.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Boot
{
    public class TitleCallVoice
    {
        /// <summary>
        /// Zero marks the default entry, as IsDefault checks.
        /// </summary>
        public long monsterId;
        public string selririxCallVoiceId;
        public string titleCallVoiceId;
        public bool isNPC;
        public bool isEvent;

        public TitleCallVoice(long monsterId, string selririxCallVoiceId, string titleCallVoiceId, bool isNPC, bool isEvent)
        {
            this.monsterId = monsterId;
            this.selririxCallVoiceId = selririxCallVoiceId;
            this.titleCallVoiceId = titleCallVoiceId;
            this.isNPC = isNPC;
            this.isEvent = isEvent;
        }

        public static TitleCallVoice GetDefault()
        {
            return TitleCallVoice.GetTitleCallVoices()[0];
        }

        public bool IsDefault()
        {
            return this.monsterId == 0L;
        }

        public static TitleCallVoice GetRandomTitleCall(bool hasResource, bool isInEvents)
        {
            List<TitleCallVoice> voices = TitleCallVoice.GetTitleCallVoices();
			// Sorting by a fresh random key per element shuffles the list, so the first acceptable
			// entry found below is a random one.
			List<TitleCallVoice> shuffledVoices = voices.OrderBy((TitleCallVoice l) => UnityEngine.Random.value).ToList();
            if (hasResource)
            {
				// With isInEvents true, only event entries remain, so the non-event default can
				// come back only through the null fallback. With false, the default stays in and
				// ends the search wherever the shuffle placed it.
				List<TitleCallVoice> filteredVoices = shuffledVoices.Filter((TitleCallVoice l) => l.isEvent == isInEvents);

				TitleCallVoice existVoice = filteredVoices.Find(delegate(TitleCallVoice v)
                {
					Debug.Log ("--------------- TitleCallVoice monster[{0}], isNPC[{1}], isEvent[{2}]".Formats (v.monsterId, v.isNPC, v.isEvent));
                    if (v.IsDefault())
                    {
                        return true;
                    }
                    if (!isInEvents && v.isEvent)
                    {
                        return false;
                    }
                    // A non-default entry counts only if the manager finds that voice's sound for
                    // that monster.
                    return ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ExistsSound(v.monsterId, v.selririxCallVoiceId, v.isNPC);
                });
                if (null == existVoice)
                {
                    return TitleCallVoice.GetDefault();
                }
                return existVoice;
            }
            else
            {
                // Without resources, no sound lookup is tried.
                return TitleCallVoice.GetDefault();
            }
        }

        public static List<TitleCallVoice> GetTitleCallVoices()
        {
            // GetDefault takes index 0, so the default entry must stay first.
            return new List<TitleCallVoice>
            {
				new TitleCallVoice(0, "0", "0", true, false),
				new TitleCallVoice(1, "001", "002", true, false),
				new TitleCallVoice(2, "001", "002", true, false),
				new TitleCallVoice(3, "001", "002", true, false),
                new TitleCallVoice(492, "031", "032", false, true),
                new TitleCallVoice(494, "031", "032", false, true),
                new TitleCallVoice(496, "031", "032", false, true),
                new TitleCallVoice(498, "031", "032", false, true),
                new TitleCallVoice(500, "031", "032", false, true),
                new TitleCallVoice(593, "031", "032", false, true),
                new TitleCallVoice(595, "031", "032", false, true),
                new TitleCallVoice(597, "031", "032", false, true),
                new TitleCallVoice(599, "030", "031", false, true)
            };
        }
    }
}
