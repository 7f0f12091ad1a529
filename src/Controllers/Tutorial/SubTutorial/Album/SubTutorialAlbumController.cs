/*
 * Runs the album sub-tutorial while moving every EmotePlayer object in the scene aside. It shifts
 * them 200 units left at the start. It then passes the base StartSubTutorial a talk key, a
 * function that sets finishedAlbum, and a coroutine factory that shifts them 200 units right.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Album
{
    public class SubTutorialAlbumController : SubTutorialSimpleController
    {
        private readonly float EmoteHiddenLocalPositionX = -200;

        public void StartSubTutorial()
        {
            var emotes = GetEmotes();
            SetEmotesLocalPositionX(emotes, EmoteHiddenLocalPositionX);

            StartSubTutorial(
                "SubTutorial/Album/sub_tutorial_album_01",
                s => { s.finishedAlbum = true; return s; },
                () => DoSetEmotesLocalPositionX(emotes, -EmoteHiddenLocalPositionX)
            );
        }

        List<GameObject> GetEmotes()
        {
            // Only emotes that exist when StartSubTutorial is called are collected, so only those
            // are moved and moved back.
            return Object.FindObjectsOfType<EmotePlayer>().Select(emotePlayer => emotePlayer.gameObject).ToList();
        }

        /// <summary>
        /// Adds x to each local x rather than setting it: with -200 and then 200, an emote at 50
        /// goes to -150 and back to 50.
        /// </summary>
        void SetEmotesLocalPositionX(List<GameObject> emotes, float x)
        {
            emotes.ForEach(emote =>
            {
                var position = emote.transform.localPosition;
                position.x += x;
                emote.transform.localPosition = position;
            });
        }

        IEnumerator DoSetEmotesLocalPositionX(List<GameObject> emotes, float x)
        {
            SetEmotesLocalPositionX(emotes, x);
            yield return null;
        }
    }
}
