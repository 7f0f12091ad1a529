/*
 * Keeps audio volumes and a frame-rate choice, clamping each value in its setter so stored volumes
 * stay within VolumeMin..VolumeMax and the pattern stays within 1..3.
 */
using UnityEngine;

namespace Selririx.Moefan.Models
{
	public class GameConfig
	{
		/// <summary>
		/// Never assigned, so it keeps the float default of 0.
		/// </summary>
		public readonly float VolumeMin;
		
		public readonly float VolumeMax = 1f;
		
		private float volumeBGM = 1f;
		
		private float volumeSE = 1f;
		
		private float volumeVoice = 1f;
		
		private int frameRatePattern = 2;
		
		public GameConfig()
		{
		}
		
		public float VolumeBGM
		{
			get
			{
				return this.volumeBGM;
			}
			set
			{
				this.volumeBGM = this.NormalizeVolume(value);
			}
		}
		
		public float VolumeSE
		{
			get
			{
				return this.volumeSE;
			}
			set
			{
				this.volumeSE = this.NormalizeVolume(value);
			}
		}
		
		public float VolumeVoice
		{
			get
			{
				return this.volumeVoice;
			}
			set
			{
				this.volumeVoice = this.NormalizeVolume(value);
			}
		}
		
		private float NormalizeVolume(float volume)
		{
			// Clamps into range: 1.5 becomes 1 and -0.2 becomes 0.
			return Mathf.Max(this.VolumeMin, Mathf.Min(volume, this.VolumeMax));
		}
		
		public int FrameRatePattern
		{
			get
			{
				return this.frameRatePattern;
			}
			set
			{
				this.frameRatePattern = this.NormalizeFrameRatePattern(value);
			}
		}
		
		public int PatternToFrameRate(int pattern)
		{
			// Maps 1 to 15, 2 to 30 and 3 to 60 frames per second. Any other value, which only a
			// direct call can pass, falls back to 30.
			return (pattern == 1) ? 15 : ((pattern == 2) ? 30 : ((pattern != 3) ? 30 : 60));
		}
		
		public int GetFrameRate()
		{
			return this.PatternToFrameRate(this.FrameRatePattern);
		}
		
		private int NormalizeFrameRatePattern(int rate)
		{
			return Mathf.Max(1, Mathf.Min(rate, 3));
		}
	}
}
