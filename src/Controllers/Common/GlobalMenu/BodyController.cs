using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Views.Swipe;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using System;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class BodyController :
#if SELRIRIX_DEBUG_DEFINE_SYMBOLS
        SelririxMonoBehaviour
#else
        MonoBehaviour
#endif
    {
        public GameObject BadgeObject;

        public Text presentCountText;
        public GameObject bannersPrefab;
        public GameObject bannerPrefab;
        public Canvas parentCanvas;

        BasicTweenPlayer[] players;
        GameObject right;
        GameObject bannersGameObject;
        Vector3 hidePositionRight;
        Vector3 hidePositionLeft;
        bool display = true;
        Vector3 showPosition = Vector3.zero;

        System.Action onTapBanner;

        bool bannerInitialize;

        ConfigurationDao configurationDao;

        void Awake()
        {
            right = this.gameObject.transform.FindChild("Right").gameObject;
            right.SetActive(false);
            hidePositionRight = GetHidePosition(right);
            configurationDao = new ConfigurationDao();
        }

        public void InitializeBanner(List<Banner> banners)
        {
            if (!bannerInitialize && configurationDao.LoadOrException().released)
            {
                bannersGameObject = Instantiate(bannersPrefab);
                right.AppendChild(bannersGameObject);
                var swiper = bannersGameObject.GetComponent<Swiper>();
                swiper.canvas = parentCanvas;
                var bannerSelectController = bannersGameObject.GetComponent<BannerSelectController>();
                bannerSelectController.onSelect.AddListener(OnTapBanner);

                foreach (var banner in banners)
                {
                    var bannerGameObject = Instantiate(bannerPrefab);
                    var bannerController = bannerGameObject.GetComponent<BannerController>();
                    var swiperCell = bannerGameObject.GetComponent<SwiperCell>();
                    swiper.gameObject.transform.AppendChild(bannerGameObject.transform);
                    swiper.AddChild(swiperCell);
                    bannerController.SetBanner(banner);
                }
                swiper.OnChange = (before, after) =>
                {
                    var bannerController = after.GetComponent<BannerController>();
                    onTapBanner = bannerController.OnTap;
                };
                swiper.Initialize();
                bannerInitialize = true;
            }
        }

        public void DestroyBanner()
        {
            if (bannerInitialize)
            {
                if (bannersGameObject != null)
                {
                    Destroy(bannersGameObject);
                }
                bannersGameObject = null;
                bannerInitialize = false;
            }
        }

        public void SetPresentCount(long count)
        {
            if (count > 0)
            {
                BadgeObject.SetActive(true);
                presentCountText.text = string.Format("{0}", GlobalSetting.DisplayablePresentCount(count));
            }
            else
            {
                presentCountText.text = string.Empty;
                BadgeObject.SetActive(false);
            }
        }

        public void Toggle()
        {
            var toggle = true;

            if (bannerInitialize)
            {
                var swiper = bannersGameObject.GetComponent<Swiper>();
                swiper.ControlEnabled = false;
            }

            if (display)
            {
                foreach (var player in players)
                {
                    player.Play("Out", null);
                }
            }
            else
            {
                foreach (var player in players)
                {
                    player.Play("In", () =>
                    {
                        if (bannerInitialize)
                        {
                            var swiper = bannersGameObject.GetComponent<Swiper>();
                            swiper.ControlEnabled = true;
                        }
                    });
                }
            }
            display ^= toggle;
        }

        public void SetDisplay(bool display)
        {
            this.display = display;
            if (display)
            {
                if (bannerInitialize)
                {
                    var swiper = bannersGameObject.GetComponent<Swiper>();
                    swiper.ControlEnabled = true;
                }
                right.transform.localPosition = showPosition;
                if (!right.activeSelf)
                {
                    right.SetActive(true);
                    players = GetComponentsInChildren<BasicTweenPlayer>();
                }
            }
            else
            {
                if (bannerInitialize)
                {
                    var swiper = bannersGameObject.GetComponent<Swiper>();
                    swiper.ControlEnabled = false;
                }
                right.transform.localPosition = hidePositionRight;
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

        public void OnTapOption()
        {

        }

        public void OnTapBanner()
        {
            if (onTapBanner != null)
            {
                onTapBanner();
            }
        }

    }
}
