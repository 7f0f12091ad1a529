/*
 * Runs the boot screen. Start sets up services and the screen resolution, waits half a second,
 * fades in from black and then starts GoToTitle. GoToTitle plays a title call voice, waits one
 * fade length, fades out to white and loads the Title scene. So fadeTime sets both fades and the
 * pause between them.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Services;
using UniRx;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.TreasureCell;

namespace Selririx.Moefan.Controllers.Boot
{
    public class BootStageController : SelririxMonoBehaviour
    {
        public Image maskImage;
        public AudioClip defaultAudioClip;

        public float fadeTime = 1f;

        private AccountService accountSerivce;
        private TitleReplaceInformationDao titleReplaceInformationDao;

        #region MonoBehaviour Lifecycle

        private void Awake()
        {
        }

        IEnumerator Start()
        {
            accountSerivce = new AccountService(new AccountDao(), new TutorialReportStatusDao(), new BackupAccountDao(), new UserMissionConfigDao());
            titleReplaceInformationDao = new TitleReplaceInformationDao();
            ApplicationSelririxMonoBehaviour<KPIManager>.Instance.Initialize();

            SceneSelririxMonoBehaviour<ApplicationConfigManager>.Instance.ApplyResolution();
            // A short pause after applying the resolution, before the mask is removed and the fade
            // starts.
            yield return new WaitForSeconds(0.5f);
           
            maskImage.enabled = false;
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(fadeTime, Color.black, () =>
            {
                StartCoroutine(GoToTitle());
            });
        }

        #endregion

        IEnumerator GoToTitle()
        {
            SetVoice();
            yield return new WaitForSeconds(fadeTime);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(fadeTime, UnityEngine.Color.white, () =>
            {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
            });
        }

        void SetVoice()
        {
            // Whether download resources exist is passed as the mode for picking a voice. The
            // tutorial status is always false here.
            var tabMode = accountSerivce.ExistDownloadResource();
            var tutorialStatus = false;
            var titleCallVoice = TitleCallVoice.GetRandomTitleCall(tabMode, tutorialStatus);
            // A default pick plays the clip assigned on this component instead of a monster voice.
            if (titleCallVoice.IsDefault())
            {
                AudioManager.PlayForVoice(defaultAudioClip);
            }
            else
            {
                var audioClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(titleCallVoice.monsterId, titleCallVoice.selririxCallVoiceId, titleCallVoice.isNPC);
                AudioManager.PlayForVoice(audioClip);
            }

            // The chosen entry is stored under TitleCallVoiceId whether or not it was the default,
            // so the voice that played here can be looked up later by that key.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.TitleCallVoiceId, titleCallVoice);
        }
    }

}
