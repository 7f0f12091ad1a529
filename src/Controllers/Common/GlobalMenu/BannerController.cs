using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Services;
using System;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class BannerController :
#if SELRIRIX_DEBUG_DEFINE_SYMBOLS
        SelririxMonoBehaviour
#else
        MonoBehaviour
#endif
    {

        public Image image;

        ConfigurationDao configurationDao;

        private BannerDownloadService bannerDownloadService;
        private QuestDao questDao;
        private AreaDao areaDao;

        private Banner banner;
        private System.Action onTap;

        public System.Action OnTap
        {
            get
            {
                return onTap;
            }
        }

        void Awake()
        {
            var bannerDao = new BannerDao();
            bannerDownloadService = new BannerDownloadService(bannerDao);
            questDao = new QuestDao();
            areaDao = new AreaDao();
            configurationDao = new ConfigurationDao();
        }

        public void SetBanner(Banner banner)
        {
            this.banner = banner;
            image.sprite = bannerDownloadService.LoadSprite(banner.id, banner.GetCategory(), banner.hash).GetOrException();
            SetOnTapExecute();
        }

        void SetOnTapExecute()
        {
            Banner.ActionValue actionValue = null;
            switch (banner.GetAction())
            {
                case Banner.Action.Scene: //シーン遷移
                    actionValue = banner.GetActionValue();
                    this.SetOnTapToScene(actionValue);
                    break;
                case Banner.Action.WebView: //WebView
                    actionValue = banner.GetActionValue();
                    this.SetOnTapToWebView(actionValue);
                    break;
                case Banner.Action.OfferWall: //OfferWall(Tapjoy)
                    this.onTap = () =>
                    {
                        var configuration = configurationDao.LoadOrException();
                        if (configuration.tapjoyOfferWallActive)
                        {
                            var manager = TapjoyPlacementManager.Instance;
                            manager.ShowPlacement(TapjoyPlacementManager.PlacementNames.OfferWallInHome, () =>
                            {
                                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "情報の取得に失敗しました。");
                            });
                        }
                    };
                    break;
                default:
                    throw new InvalidOperationException();
            }

        }

        void SetOnTapToScene(Banner.ActionValue actionValue)
        {
            switch (actionValue.GetName())
            {
                case Banner.ActionValue.Name.MainArea:
                    onTap = () =>
                    {
                        MemoryStorageManager.Instance.Delete(MemoryStorageManager.StorageKey.SpecialQuestTransition);
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    };
                    break;

                case Banner.ActionValue.Name.SpecialArea:
                    onTap = () =>
                    {
                        MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SpecialQuestTransition, true);
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    };
                    break;

                case Banner.ActionValue.Name.Quest: //指定したエリアへの遷移
                    onTap = () =>
                    {
                        var area = areaDao.FindById(actionValue.id);
                        if (area.IsDefined())
                        {
                            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, area.Get());
                        }
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    };
                    break;

                case Banner.ActionValue.Name.Date: //デートトップへの遷移
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.DateTop);
                    };
                    break;

                case Banner.ActionValue.Name.Gacha: //ガチャトップへの遷移
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.Gacha);
                    };
                    break;

                case Banner.ActionValue.Name.EnhancementMonster: //シーン遷移(モンスター強化)
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.EnhancementMonster);
                    };
                    break;

                case Banner.ActionValue.Name.EvolutionMonster: //シーン遷移(モンスター進化)
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.EvolutionMonster);
                    };
                    break;

                case Banner.ActionValue.Name.MonsterList: //シーン遷移(モンスター一覧)
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.MonsterList);
                    };
                    break;

                case Banner.ActionValue.Name.Friend: //フレンドトップへの遷移
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.Friend);
                    };
                    break;

                case Banner.ActionValue.Name.SerialCode: //シリアルコード入力画面への遷移
                    onTap = () =>
                    {
                        SceneManager.Instance.Load(SceneNames.SerialCode);
                    };
                    break;

                case Banner.ActionValue.Name.CastleQuestTop: //姫チャレンジのトップページへの遷移
                    onTap = () => SceneManager.Instance.Load(SceneNames.CastleQuestTop);
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        void SetOnTapToWebView(Banner.ActionValue actionValue)
        {
            switch (actionValue.GetName())
            {
                case Banner.ActionValue.Name.Notice:
                    onTap = () =>
                    {
                        var url = GlobalSetting.Api.HostWithPath(actionValue.url);
                        GlobalMenuManager.Instance.OpenNotice(url.AbsoluteUri);
                    };
                    break;

                case Banner.ActionValue.Name.Browser:
                    onTap = () => { Application.OpenURL(actionValue.url); };
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

    }

}
