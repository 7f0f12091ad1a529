/*
 * Singleton that plays all game audio through AudioSources it adds to its own object in Awake: two
 * BGM sources used alternately, an intro source, a one-shot SE source, a looping SE source and a
 * voice source. Static methods reach them through Instance, so the component must exist before any
 * call. Starting BGM first calls Stop(true), which fades the playing track and swaps mainSource to
 * the other BGM source, letting the new track start while the old one fades. Intro tracks play
 * once on introSource while the loop is started with PlayDelayed by the intro's length. Volumes
 * come from the current game config, and SetVolume* change them on the live sources.
 */
namespace Selririx.Moefan.Managers
{
    using System.Collections;

    using UnityEngine;
    using Selririx.Framework;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using static Selririx.Moefan.Models.Entities.Configuration;
    using Selririx.Moefan.Utils.Extensions;
    using UniRx;


    /// <summary>
    /// オーディオ管理クラス
    /// </summary>
    public class AudioManager : ApplicationSelririxMonoBehaviour<AudioManager>
    {
        /// <summary>
        /// Always refers to source1 or source2; it is reassigned only in Awake and in a fading
        /// Stop.
        /// </summary>
        private AudioSource mainSource;
        private AudioSource introSource;
        private AudioSource source1;
        private AudioSource source2;
        private AudioSource seSource;
        private AudioSource voiceSource;
        /// <summary>
        /// Kept apart from seSource so a looping effect is not affected by one-shot effects on the
        /// other source.
        /// </summary>
        private AudioSource loopedSeBuffer;

        /// <summary>
        /// Set only by PlayForBGMByBGMKey; music started through PlayForBGM or an override leaves
        /// it unchanged, so IsPlaying(bgmKey) can still report the earlier key.
        /// </summary>
        private static BGMKey currentBGMKey;

        /// <summary>
        /// Only one BGM fade is tracked; starting a new fade stops the previous coroutine before
        /// replacing this handle.
        /// </summary>
        private static Coroutine beforeFadeOutcoroutine = null;

        private static Coroutine loopedSeFadeOutCoroutine = null;

        /// <summary>
        /// Multiplier on the configured BGM volume; at 1.0 the config value is used as is.
        /// </summary>
        private static readonly float BGMVolumeAdjust = 1.0f;

        private void Awake()
        {
            source1 = gameObject.AddComponent<AudioSource>();
            source1.playOnAwake = false;
            source2 = gameObject.AddComponent<AudioSource>();
            source2.playOnAwake = false;
            voiceSource = gameObject.AddComponent<AudioSource>();
            voiceSource.playOnAwake = false;
            seSource = gameObject.AddComponent<AudioSource>();
            seSource.playOnAwake = false;
            loopedSeBuffer = gameObject.AddComponent<AudioSource>();
            loopedSeBuffer.playOnAwake = false;
            introSource = gameObject.AddComponent<AudioSource>();
            introSource.playOnAwake = false;

            mainSource = source1;

            // Adds an AudioListener when the object lacks one, since Unity plays no sound without
            // one.
            var listener = GetComponent<AudioListener>();
            if (listener == null)
            {
                gameObject.AddComponent<AudioListener>();
            }
        }

        public static void PlayForBGM(AudioClip audio)
        {
            Play(audio);
        }

        public static void PlayForJingle(AudioClip audio)
        {
            Play(audio, false);
        }

        private static void Play(AudioClip audio, bool isLoop = true)
        {
            // The fade-out runs even when audio turns out to be null, so a missing clip still
            // silences the current music.
            Stop(true);
            if (audio == null)
            {
                Debug.Log("audio not found.");
                return;
            }

            AudioManager.Instance.mainSource.volume = GameConfigManager.Instance.CurrentGameConfig.VolumeBGM * BGMVolumeAdjust;
            AudioManager.Instance.mainSource.clip = audio;
            AudioManager.Instance.mainSource.loop = isLoop;
            AudioManager.Instance.mainSource.Play();
        }

        public static void PlayForBGMByBGMId(int bgmId)
        {
            // The id is cast with no range check; a key that matches no case below plays nothing
            // but is still stored as currentBGMKey.
            BGMKey key = (BGMKey)bgmId;
            PlayForBGMByBGMKey(key);
        }


        public static void PlayForBGMByBGMOverride(BGMOverride bgmOverride)
        {
            Debug.Log("bgmOverride:::::::" + bgmOverride.bgmKey + ", " + bgmOverride.fileName + ", " + bgmOverride.mode + ", " + bgmOverride.questId + ", " + bgmOverride.useIntro);

            if (bgmOverride.useIntro)
            {
                // The call with true supplies the intro clip and the call without it the loop,
                // both from the same file name.
                AudioClip intro = AudioResourceManager.Instance.ReadBGM(bgmOverride.fileName, true);
                AudioClip loop = AudioResourceManager.Instance.ReadBGM(bgmOverride.fileName);
                PlayForBGMWithIntro(intro, loop);
            }
            else
            {
                AudioClip main = AudioResourceManager.Instance.ReadBGM(bgmOverride.fileName);
                PlayForBGM(main);
            }
        }

        public static void PlayForBGMByBGMKey(BGMKey bgmKey)
        {
            switch (bgmKey)
            {
                case BGMKey.Title:
                    var titleBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Title_Intro, BGMResourceKey.Title_Loop);
                    PlayForBGMWithIntro(titleBGM.Item1, titleBGM.Item2);
                    break;
                case BGMKey.Home:
                    var homeBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Home);
                    PlayForBGM(homeBGM);
                    break;
                case BGMKey.BattleMob1:
                    var mobBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleMob1_Intro, BGMResourceKey.BattleMob1_Loop);
                    PlayForBGMWithIntro(mobBGM.Item1, mobBGM.Item2);
                    break;
                case BGMKey.BattleMob2:
                    var bossBGM1 = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleMob2_Intro, BGMResourceKey.BattleMob2_Loop);
                    PlayForBGMWithIntro(bossBGM1.Item1, bossBGM1.Item2);
                    break;
                case BGMKey.BattleBoss1:
                    var bossBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleBoss1_Intro, BGMResourceKey.BattleBoss1_Loop);
                    PlayForBGMWithIntro(bossBGM.Item1, bossBGM.Item2);
                    break;
                case BGMKey.BattleBoss2:
                    var bossBGM2 = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleBoss2_Intro, BGMResourceKey.BattleBoss2_Loop);
                    PlayForBGMWithIntro(bossBGM2.Item1, bossBGM2.Item2);
                    break;
                case BGMKey.Date:
                    var dateBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Date);
                    PlayForBGM(dateBGM);
                    break;
                case BGMKey.Osawari:
                    var osawariBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Osawari);
                    PlayForBGM(osawariBGM);
                    break;
                case BGMKey.BattleStory:
                    var battleStoryBGM = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleStory);
                    PlayForBGM(battleStoryBGM);
                    break;
            }
            // Recorded even when the read clip was null and nothing started.
            currentBGMKey = bgmKey;
        }

        public static void PlayForBGMWithIntro(AudioClip intro, AudioClip mainBGM)
        {
            // Any running intro is stopped at once (no fade), and only the main BGM track fades.
            Stop(true);
            if (intro == null || mainBGM == null)
            {
                Debug.Log("audio not found.");
                return;
            }

            float volume = GameConfigManager.Instance.CurrentGameConfig.VolumeBGM * BGMVolumeAdjust;

            AudioManager.Instance.introSource.volume = volume;
            AudioManager.Instance.introSource.clip = intro;
            AudioManager.Instance.introSource.loop = false;
            AudioManager.Instance.introSource.Play();

            AudioManager.Instance.mainSource.volume = volume;
            AudioManager.Instance.mainSource.clip = mainBGM;
            AudioManager.Instance.mainSource.loop = true;
            // Example: a 4.5 s intro starts now and the loop starts 4.5 s later on mainSource, so
            // the two play back to back.
            AudioManager.Instance.mainSource.PlayDelayed(intro.length);
        }

        /// <summary>
        /// ループSEを再生します.
        /// 既に別のファイルが再生されている場合は上書きされます.
        /// </summary>
        /// <param name="audio"></param>
        public static void PlayForLoopSE(AudioClip audio)
        {
            // Any looped SE already playing is stopped immediately, without a fade, before the new
            // one replaces it.
            StopLoopedSE();
            if (audio == null)
            {
                Debug.Log("audio not found.");
                return;
            }

            float volume = GameConfigManager.Instance.CurrentGameConfig.VolumeSE;
            AudioManager.Instance.loopedSeBuffer.volume = volume;
            AudioManager.Instance.loopedSeBuffer.clip = audio;
            AudioManager.Instance.loopedSeBuffer.loop = true;
            AudioManager.Instance.loopedSeBuffer.Play();
        }

        public static void PlayForSE(SEKey sekey)
        {
            AudioClip audio = AudioResourceManager.Instance.ReadSE(sekey);
            if (audio != null)
            {
                PlayForSE(audio);
            }
            else
            {
                Debug.Log("SE[{0}] not found.".Formats(sekey.ToString()));
            }
        }

        public static void PlayForSE(AudioClip audio)
        {
            PlayForSE(audio, GameConfigManager.Instance.CurrentGameConfig.VolumeSE);
        }

        public static void PlayForSE(AudioClip audio, float volume)
        {
            if (audio == null)
            {
                Debug.Log("audio not found.");
                return;
            }
            // PlayOneShot lets overlapping effects mix on one source, with volume applied per shot
            // instead of through a clip swap.
            AudioManager.Instance.seSource.PlayOneShot(audio, volume);
        }

        public static void PlayForVoice(AudioClip audio)
        {
            PlayForVoice(audio, GameConfigManager.Instance.CurrentGameConfig.VolumeVoice);
        }

        public static void PlayForVoice(AudioClip audio, float volume)
        {
            // Starting a voice cuts off the previous one, so only one voice line sounds at a time.
            StopVoice();
            if (audio == null)
            {
                Debug.Log("audio not found.");
                return;
            }

            AudioManager.Instance.voiceSource.volume = volume;
            AudioManager.Instance.voiceSource.clip = audio;
            AudioManager.Instance.voiceSource.loop = false;
            AudioManager.Instance.voiceSource.Play();
        }

        public static bool IsPlaying()
        {
            // True while either the intro or the main BGM source is sounding.
            if (AudioManager.Instance.introSource.isPlaying)
            {
                return true;
            }
            return AudioManager.Instance.mainSource.isPlaying;
        }

        public static bool IsPlaying(BGMKey bgmKey)
        {
            // Depends on currentBGMKey, so it is only meaningful for music started by key.
            return IsPlaying() && currentBGMKey == bgmKey;
        }

        public static bool IsVoicePlaying()
        {
            return AudioManager.Instance.voiceSource.isPlaying;
        }

        public static bool IsPlayingLoopedSE()
        {
            return AudioManager.Instance.loopedSeBuffer.isPlaying;
        }

        public static void StopLoopedSE(bool fade = false)
        {
            if (AudioManager.Instance.loopedSeBuffer.isPlaying)
            {
                // Any earlier fade is cancelled first so two coroutines never lower the same
                // source's volume at once.
                if (loopedSeFadeOutCoroutine != null)
                {
                    AudioManager.Instance.StopCoroutine(loopedSeFadeOutCoroutine);
                    loopedSeFadeOutCoroutine = null;
                }
                if (fade)
                {
                    // FadeOut stops the source and restores its starting volume when it reaches
                    // zero.
                    loopedSeFadeOutCoroutine = AudioManager.Instance.StartCoroutine(AudioManager.Instance.FadeOut(AudioManager.Instance.loopedSeBuffer));
                }
                else
                {
                    AudioManager.Instance.loopedSeBuffer.Stop();
                }
            }
        }

        public static void StopVoice()
        {
            if (AudioManager.Instance.voiceSource.isPlaying)
            {
                AudioManager.Instance.voiceSource.Stop();
            }
        }

        public static void Stop()
        {
            Stop(false);
        }

        public static void Stop(bool fade)
        {
            //二回呼ばれる対策
            if (AudioManager.Instance.introSource.isPlaying)
            {
                AudioManager.Instance.introSource.Stop();
            }
            // Trace: Stop(true) on a playing source1 switches mainSource to source2 and fades
            // source1; an immediate second Stop(true) finds source2 idle and does nothing.
            if (AudioManager.Instance.mainSource.isPlaying)
            {
                if (fade)
                {
                    if (AudioManager.Instance.mainSource == AudioManager.Instance.source1)
                    {
                        AudioManager.Instance.mainSource = AudioManager.Instance.source2;
                        if (beforeFadeOutcoroutine != null)
                        {
                            AudioManager.Instance.StopCoroutine(beforeFadeOutcoroutine);
                        }
                        beforeFadeOutcoroutine = AudioManager.Instance.StartCoroutine(AudioManager.Instance.FadeOut(AudioManager.Instance.source1));
                    }
                    else
                    {
                        AudioManager.Instance.mainSource = AudioManager.Instance.source1;
                        if (beforeFadeOutcoroutine != null)
                        {
                            AudioManager.Instance.StopCoroutine(beforeFadeOutcoroutine);
                        }
                        beforeFadeOutcoroutine = AudioManager.Instance.StartCoroutine(AudioManager.Instance.FadeOut(AudioManager.Instance.source2));
                    }
                }
                else
                {
                    // A non-fading stop halts only mainSource; a source still fading from an
                    // earlier Stop(true) keeps fading.
                    AudioManager.Instance.mainSource.Stop();
                }
            }
        }

        /// <summary>
        /// Fade out coroutine for the audio source 's'.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        IEnumerator FadeOut(AudioSource s)
        {
            // Fade length is fixed at one second regardless of the starting volume.
            float fadeOutSeconds = 1.0f;
            float originVolume = s.volume;
            float totalVolume = s.volume;
            float currentVolme = s.volume;
            while (currentVolme > 0.0f)
            {
                // Linear ramp: each frame removes startVolume × DeltaTime / 1 s, e.g. 0.8 at about
                // 30 fps drops about 0.027 per frame and reaches zero after roughly 30 frames; a
                // source already at volume 0 skips the loop and stops at once.
                float currentFadeVolume = totalVolume * (TimeManager.Instance.DeltaTime / fadeOutSeconds);
                currentVolme -= currentFadeVolume;
                s.volume = currentVolme;
                yield return new WaitForEndOfFrame();
            }
            s.Stop();
            // Restoring the volume readies the source for reuse; the play methods also set the
            // volume before each start, so a fade stopped midway does not carry its lowered level
            // into the next track.
            s.volume = originVolume;
        }

        public static void SetVolumeBGM(float volume)
        {
            SetVolume(AudioSourceType.BGM, volume);
        }

        public static void SetVolumeSE(float volume)
        {
            SetVolume(AudioSourceType.SE, volume);
        }

        public static void SetVolumeVoice(float volume)
        {
            SetVolume(AudioSourceType.Voice, volume);
        }

        /// <summary>
        /// 音量を指定した種類の音楽に設定します.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="volume"></param>
        private static void SetVolume(AudioSourceType type, float volume)
        {
            // Changes apply to the sources immediately; a fade in progress keeps writing its own
            // value and, when done, restores the volume it started with.
            switch (type)
            {
                case AudioSourceType.BGM:
                    AudioManager.Instance.introSource.volume = volume;
                    AudioManager.Instance.mainSource.volume = volume;

                    // Both alternating sources are set, not just mainSource, so whichever one
                    // becomes mainSource after the next fade swap already has the new volume.
                    AudioManager.Instance.source1.volume = volume;
                    AudioManager.Instance.source2.volume = volume;
                    break;
                case AudioSourceType.SE:
                    AudioManager.Instance.loopedSeBuffer.volume = volume;
                    AudioManager.Instance.seSource.volume = volume;
                    break;
                case AudioSourceType.Voice:
                    AudioManager.Instance.voiceSource.volume = volume;
                    break;
            }
        }
    }
}
