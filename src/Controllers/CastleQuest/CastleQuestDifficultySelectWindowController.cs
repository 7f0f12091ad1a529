/*
 * Overlay for choosing difficulty, where level 1 is normal and level 2 is hard. Initialize starts
 * with the current level selected and pulses that level's background. Every way out goes through
 * OnClose, which passes the selected level to the caller's callback before closing, so dismissing
 * without a choice returns the current level.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    //====================================================================
    // カステルクエスト 結果確認選択難易度画面 難易度選択オーバーレイ
    //====================================================================
    public class CastleQuestDifficultySelectWindowController: OverlayWindowContentController
    {
        public Image normalLevelBackgroundImage;
        public Image hardLevelBackgroundImage;

        public GameObject preperationGameObject;
        
        private int currentLevel;

        private int maxLevel;

        private Action<int> onCliseListener;
        private int selectedLevel;

        public void Initialize(int currentLevel, int maxLevel, Action<int> onClose)
        {
            this.currentLevel = currentLevel;
            this.maxLevel = maxLevel;

            this.selectedLevel = currentLevel;
            this.onCliseListener = onClose;

            InitializeButton();
        }

        private void InitializeButton()
        {
            if (this.selectedLevel == 1)
            {
                StartCoroutine(SelectedAnimation(normalLevelBackgroundImage));
            }
            else
            {
                StartCoroutine(SelectedAnimation(hardLevelBackgroundImage));
            }

            // With more than one level available, the preparation object is hidden so the hard
            // option can be used. With maxLevel 1 it stays visible and OnTapHard refuses the
            // selection.
            if (this.maxLevel > 1)
            {
                preperationGameObject.SetActive(false);
            }
        }

        private IEnumerator SelectedAnimation(Image image)
        {
            // Loops for as long as the coroutine runs: it fades the image to green over one
            // second, waits, then fades back to white, so one full pulse takes two seconds.
            while (true)
            {
                image.CrossFadeColor(Color.green, 1f, false, true);
                yield return new WaitForSeconds(1.0f);
                image.CrossFadeColor(Color.white, 1f, false, true);
                yield return new WaitForSeconds(1.0f);
            }
        }

        public void OnTapNormal()
        {
            selectedLevel = 1;
            OnClose();
        }

        public void OnTapHard()
        {
            // With only normal open, a dialog is shown and the overlay stays open with the
            // selection unchanged.
            if (maxLevel == 1)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "この難易度は準備中です。", null);
            }
            else
            {
                selectedLevel = 2;
                OnClose();
            }
            
        }

        public void OnClose()
        {
            this.onCliseListener.Invoke(selectedLevel);
            this.Close();
        }
    }
}
