/*
 * Holds the inspector-assigned audio sources for the evolve sequence and plays the three cut-in
 * sounds in turn. Start resets the counter and fills the list in the order cutIn, cutIn2, cutIn3,
 * so PlayCutInSounds needs Start to have run first.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Images;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Battle;



namespace Selririx.Moefan.Managers.Evolve {

	public class EvolveSoundManager : SelririxMonoBehaviour {
		public AudioSource materialIn;
		public AudioSource cutIn;
		public AudioSource cutIn2;
		public AudioSource cutIn3;
        public AudioSource showUp;
        public AudioSource voice;


		int cutInSoundPlayCount;
		List<AudioSource> cutInSounds = new List<AudioSource>();

        void Awake() {
		}

        void Start() {
			cutInSoundPlayCount = 0;
            
			cutInSounds.Add(cutIn); cutInSounds.Add(cutIn2); cutInSounds.Add(cutIn3);
		}

		void Update() {
		}

        /// <summary>
        /// Plays the current source and then advances, wrapping to 0 after the third. Successive
        /// calls play cutIn, cutIn2, cutIn3, cutIn, and so on.
        /// </summary>
        public void PlayCutInSounds() {
            cutInSounds[cutInSoundPlayCount].Play();
            cutInSoundPlayCount++;
            if (cutInSoundPlayCount >= cutInSounds.Count) {
				cutInSoundPlayCount = 0;
			}
		}
	}
}
