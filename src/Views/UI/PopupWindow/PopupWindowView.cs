/*
 * Drives a reusable modal popup with a title, built content and button slots that map to actions.
 * Awake fills every button slot with a default Cancel action that dismisses the window, and
 * creates the buttons when none are assigned. Initialize sets the title and attaches the content,
 * and AddAction then overwrites the slots in order. Show adds swipe locks and can fade the window
 * in, a button press plays a sound chosen by the action type and runs the action, and Dismiss
 * removes the locks and destroys the window, so each Show needs a matching Dismiss.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Swipe;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow
{
    public class PopupWindowView : SelririxMonoBehaviour
    {
        public Text headerTitle;

        public GameObject content;

        public List<Image> bodyButtons;

        public HorizontalLayoutGroup buttonHorizontalLayout;

        public GameObject descriptionTextPrefab;

        public BasicTweenPlayer basicTweenPlayer;

        public BasicTweenPlayer windowTweenPlayer;

        public int buttonHorizontalLayoutSpacing = 70;

        PopupWindowStyle style;

        List<PopupWindowAction> actions;

        GameObject contentChild;

        /// <summary>
        /// Holds the index of the next slot AddAction will fill, counting up from 0.
        /// </summary>
        int actionIndex;

        private void Awake()
        {
            InitializeActions();
        }

        private void Start()
        {
        }

        public void Initialize(string title, string description, PopupWindowStyle style)
        {
            // The description overload builds its content from descriptionTextPrefab, with
            // centered text that turns red only in the Alert style.
            Initialize(title, style, delegate(PopupWindowView popupWindowView)
                {
                    GameObject gameObject = Instantiate(descriptionTextPrefab);
                    Text component = gameObject.GetComponent<Text>();
                    component.text = description;
                    if (style == PopupWindowStyle.Alert)
                        component.color = Color.red;
                    component.alignment = TextAnchor.MiddleCenter;
                    return gameObject;
                }
            );
        }

        public void Initialize(string title, Func<PopupWindowView, GameObject> contentBuilder)
        {
            // Callers that supply their own content builder always get the Custom style.
            Initialize(title, PopupWindowStyle.Custom, contentBuilder);
        }

        private void Initialize(string title, PopupWindowStyle style, Func<PopupWindowView, GameObject> contentBuilder)
        {
            // Line breaks are removed from the header, so "Error\nOccurred" is shown as
            // "ErrorOccurred".
            headerTitle.text = title.Replace("\n", string.Empty);
            this.style = style;
            // The builder gets this view, and whatever it returns is placed under content with
            // worldPositionStays false so it keeps its local layout. This object is also passed to
            // each action's OnPush.
            contentChild = contentBuilder(this);
            contentChild.gameObject.transform.SetParent(content.transform, false);
        }

        private void InitializeActions()
        {
            actions = new List<PopupWindowAction>();
            // Buttons assigned in the inspector are used as they are, and an empty list is
            // replaced by buttons from PopupWindowButtons.Create.
            if (bodyButtons.Count == 0) bodyButtons = PopupWindowButtons.Create(this);
            for (int i = 0; i < bodyButtons.Count; i++)
            {
                // Each slot starts as a Cancel action that dismisses the window, so a button with
                // no added action still closes the popup.
                actions.Add(new PopupWindowAction(PopupWindowActionType.Cancel, delegate(PopupWindowView popupWindowView, GameObject contentChild)
                {
                    popupWindowView.Dismiss();
                })
                );
            }
        }

        public void Show(bool animated = true)
        {
            Swiper.AddRock();
            VerticalSwiper.AddLock();
            gameObject.SetActive(true);
            // When animated is false, the window just becomes active with no fade.
            if (animated)
            {
                basicTweenPlayer.Play("FadeIn");
                windowTweenPlayer.Play("FadeIn");
            }
        }

        public void AddAction(PopupWindowAction action)
        {
            // Each call fills the next slot, so the number of calls must stay within
            // bodyButtons.Count.
            actions[actionIndex] = action;
            bodyButtons[actionIndex].enabled = true;
            // The button object is named after the action type, for example "OKButton".
            bodyButtons[actionIndex].gameObject.name = action.Type + "Button";
            bodyButtons[actionIndex].sprite = BattleResourceManager.Instance.LoadPopupWindowActionButton(action.Type);
            // The first action sets the spacing to 0 and later ones set it to
            // buttonHorizontalLayoutSpacing. With the default, one action gives 0 and two actions
            // give 70.
            buttonHorizontalLayout.spacing = ((actionIndex != 0) ? buttonHorizontalLayoutSpacing : 0);
            actionIndex++;
        }

        public void OnPushButton1()
        {
            // Only slots 0 and 1 are wired to push handlers.
            OnPushButton(0);
        }

        public void OnPushButton2()
        {
            OnPushButton(1);
        }

        private void OnPushButton(int actionIdx)
        {
            if (actions[actionIdx] != null)
            {
                PopupWindowActionType type = actions[actionIdx].Type;
                // The sound effect depends on the action type. Positive, summon, enhancement,
                // evolution and negative types each have a sound, and any other type plays
                // nothing.
                switch(type)
                {
                    case PopupWindowActionType.OK:
                    case PopupWindowActionType.Yes:
                    case PopupWindowActionType.AppStore:
                    case PopupWindowActionType.OfficialSite:
                        AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                        break;
                   case PopupWindowActionType.PremiumSummon:
                        AudioManager.PlayForSE(SEKey.GachaPremiumStart);
                        break;
                   case PopupWindowActionType.Summon:
                        AudioManager.PlayForSE(SEKey.GachaNormalStart);
                        break;
                   case PopupWindowActionType.Enhancement:
                        AudioManager.PlayForSE(SEKey.EnhancementStart);
                        break;
                   case PopupWindowActionType.Evolution:
                        AudioManager.PlayForSE(SEKey.EvolveStart);
                        break;
                   case PopupWindowActionType.Cancel:
                   case PopupWindowActionType.No:
                        AudioManager.PlayForSE(SEKey.CommonNegativeTap);
                        break;
                default:
                        break;
                }
                // The sound plays before OnPush because the action may call Dismiss, which
                // destroys this window.
                actions[actionIdx].OnPush(this, contentChild);
            }
        }
        public void Dismiss()
        {
            // This undoes the two locks added in Show, using the Swiper method names as they
            // stand.
            Swiper.RemoveRock();
            VerticalSwiper.RemoveLock();
            Destroy(gameObject);
        }
    }
}
