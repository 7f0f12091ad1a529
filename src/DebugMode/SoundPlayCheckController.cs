/*
 * Debug screen for auditioning downloaded audio: the num field picks a category (0 BGM, 1 SE, 2
 * ME), and Start fills the combo box with that category's file names. Play turns the selected
 * caption back into a clip through the matching AudioResourceManager read method and hands it to
 * AudioManager. Stop halts the music source.
 */
namespace Selririx.Moefan.DebugMode
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Talmevia.uGUI;
    using Selririx.Framework;
    using Selririx.Moefan.Managers;
    using UnityEngine;

    public class SoundPlayCheckController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Category selector set in the inspector; a value other than 0, 1 or 2 loads no files in
        /// Initialize and matches no case in Play.
        /// </summary>
        public int num;
        public ComboBox comboBox;
        /// <summary>
        /// Full paths are used only to build the captions; Play works from the caption text, not
        /// from these paths.
        /// </summary>
        private List<string> filePathList = new List<string>();

        // Start is called just before any of the
        // Update methods is called the first time.
        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        private void Initialize()
        {
            switch (this.num)
            {
                case 0:
                    this.filePathList.AddRange(AudioResourceManager.Instance.GetBGMFileFullPathMultiple());
                    break;
                case 1:
                    this.filePathList.AddRange(AudioResourceManager.Instance.GetSEFileFullPathMultiple());
                    break;
                case 2:
                    this.filePathList.AddRange(AudioResourceManager.Instance.GetMEFileFullPathMultiple());
                    break;
            }

            List<string> list = new List<string>();
            foreach (string file in this.filePathList)
            {
                // Reduces a full path to a bare name, e.g. ".../bgm01_cmp.unity3d" becomes
                // "bgm01"; that stripped name is what Play later passes to the read method as the
                // resource name.
                list.Add(Path.GetFileName(file).Replace("_cmp.unity3d", string.Empty));
            }
            this.comboBox.AddItems(list.ToArray());
        }

        /// <summary>
        /// Play this instance.
        /// </summary>
        public void Play()
        {
            // SelectedIndex indexes Items directly, so the selection must point at an added item
            // before Play is called.
            var selectItem = comboBox.Items[comboBox.SelectedIndex];
            switch (this.num)
            {
                case 0:
                    AudioManager.PlayForBGM(AudioResourceManager.Instance.ReadBGM(selectItem.Caption));
                    break;
                case 1:
                    AudioManager.PlayForSE(AudioResourceManager.Instance.ReadSE(selectItem.Caption));
                    break;
                case 2:
                    // ME clips go through PlayForJingle, which plays once instead of looping like
                    // BGM.
                    AudioManager.PlayForJingle(AudioResourceManager.Instance.ReadME(selectItem.Caption));
                    break;
            }
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public void Stop()
        {
            // Stops only the BGM/jingle sources without a fade; one-shot SEs already playing keep
            // sounding.
            AudioManager.Stop();
        }
    }
}
