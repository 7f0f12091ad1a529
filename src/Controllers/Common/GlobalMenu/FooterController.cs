using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class FooterController :
#if SELRIRIX_DEBUG_DEFINE_SYMBOLS
        SelririxMonoBehaviour
#else
        MonoBehaviour
#endif
    {
        public GameObject kitchenBadgeObject;
        public GameObject friendBadgeObject;
        public Text userFriendReceivedPetitionCountText;
        public Image restaurantLockImage;

        public bool IsDisplayed
        {
            get
            {
                return display;
            }
        }

        BasicTweenPlayer player;
        bool display;
        Vector3 showPosition = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 hidePosition;
        ButtonController[] footerButtons;
        ConfigurationDao configurationDao;

        void Awake()
        {
            configurationDao = new ConfigurationDao();
            player = this.GetComponent<BasicTweenPlayer>();
            hidePosition = GetHidePosition(this.gameObject);
            footerButtons = this.gameObject.GetComponentsInChildren<ButtonController>();
        }

        public void StopToggle()
        {
            player.StopCurrent();
        }

        public void Toggle(Action callback)
        {
            if (display)
            {
                AudioManager.PlayForSE(SEKey.HomeMenuButtonDisappear);
                player.Play("Out", () =>
                {
                    callback();
                });
                display = false;
            }
            else
            {
                AudioManager.PlayForSE(SEKey.HomeMenuButtonAppear);
                player.Play("In", () =>
                {
                    callback();
                });
                display = true;
            }
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }

        public void SetDisplay(bool display)
        {
            this.display = display;
            if (display)
            {
                this.transform.localPosition = showPosition;
            }
            else
            {
                this.transform.localPosition = hidePosition;
            }
        }

        Vector3 GetHidePosition(GameObject gameObject)
        {
            var tweens = gameObject.GetComponents<Views.Tween.Animation.Impl.VectorMoveToTween>();
            foreach (var t in tweens)
            {
                if (t.group == "Out")
                {
                    return t.position;
                }
            }
            return Vector3.zero;
        }

        public void SetButtonActive(GlobalMenuManager.Layout layout)
        {
            if (layout != GlobalMenuManager.Layout.Home)
            {
                SetButtonColor(layout);
            }
        }

        Option<string> Layout2ButtonName(GlobalMenuManager.Layout layout)
        {
            switch (layout)
            {
                case GlobalMenuManager.Layout.Home:
                    return new Some<string>("HomeButton");
                case GlobalMenuManager.Layout.Quest:
                    return new Some<string>("QuestButton");
                case GlobalMenuManager.Layout.Date:
                    return new Some<string>("DateButton");
                case GlobalMenuManager.Layout.MonsterList:
                    return new Some<string>("MonsterButton");
                case GlobalMenuManager.Layout.Shop:
                    return new Some<string>("ShopButton");
                case GlobalMenuManager.Layout.Gacha:
                    return new Some<string>("GachaButton");
                case GlobalMenuManager.Layout.Friend:
                    return new Some<string>("FriendButton");
                case GlobalMenuManager.Layout.Notice:
                    return new Some<string>("NoticeButton");
                case GlobalMenuManager.Layout.SerialCode:
                    return new Some<string>("HomeButton");
                case GlobalMenuManager.Layout.Restaurant:
                    return new Some<string>("RestaurantButton");
                case GlobalMenuManager.Layout.Mission:
                    return new Some<string>("MissionButton");
                default:
                    return new None<string>();
            }
        }

        public bool IsActiveButton(GlobalMenuManager.Layout layout)
        {
            var button = Layout2ButtonName(layout);
            if (button.IsDefined())
            {
                var anchorName = button.Get();
                foreach (var footerButton in footerButtons)
                {
                    if (footerButton.name == anchorName)
                    {
                        return footerButton.IsFocused;
                    }
                }
            }
            return false;
        }

        void SetButtonColor(GlobalMenuManager.Layout layout)
        {
            var button = Layout2ButtonName(layout);
            if (button.IsDefined())
            {
                var anchorName = button.Get();
                foreach (var footerButton in footerButtons)
                {
                    if (footerButton.name == anchorName)
                    {
                        footerButton.SetFocus(true);
                    }
                    else
                    {
                        footerButton.SetFocus(false);
                    }
                }
            }
        }

        public void SetFriendReceivedPetitionCount(long count)
        {
            if (count > 0)
            {
                friendBadgeObject.SetActive(true);
                userFriendReceivedPetitionCountText.text = string.Format("{0}", GlobalSetting.DisplayableReceivePetitionCount(count));
            }
            else
            {
                userFriendReceivedPetitionCountText.text = string.Empty;
                friendBadgeObject.SetActive(false);
            }
        }
        public void SetKitchenCookingCompleted(bool completed)
        {
            kitchenBadgeObject.SetActive(completed);
        }

        public void UpdateRestaurantButton()
        {
            var configurationO = configurationDao.Load();
            if (configurationO.IsDefined())
            {
                var configuration = configurationO.Get();
                if (configuration.openedKitchen)
                {
                    restaurantLockImage.enabled = false;
                }
                else
                {
                    restaurantLockImage.enabled = true;
                }
            }
            else
            {
                restaurantLockImage.enabled = true;
            }
        }
    }
}
