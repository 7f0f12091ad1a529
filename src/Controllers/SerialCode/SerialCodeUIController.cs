/*
 * Builds the serial-code entry screen and sends the codes the player types. Initialize creates a
 * PresentReceiveService, adds an invitation-code cell when configuration.serialCodeInputActive is
 * set, and registers an Android back-key action that loads the Home scene.
 * RenderSerialCodeCampaigns adds one cell per campaign. Each cell's OnSubmit sends either a
 * serial-code registration carrying that campaign's id or an invitation registration. Both send
 * paths reject empty input with a dialog; on success they call ReserveUpdate on the present
 * service, clear the cell and show a success dialog, and on known error codes they show a matching
 * dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.SerialCode
{
    /// <summary>
    /// シリアルコード入力のシーンを動作させるコントローラ
    /// </summary>
    public class SerialCodeUIController : SelririxMonoBehaviour
    {
        // prefab
        public GameObject cellPrefab;
        /// <summary>
        /// Parent object that every created cell is appended under, in creation order.
        /// </summary>
        public GameObject container;

        /// <summary>
        /// Built in Initialize and used inside the success callbacks, so Initialize must run before
        /// any cell can be submitted.
        /// </summary>
        private PresentReceiveService presentReceiveService;

        /// <summary>
        /// シリアルコード入力画面を初期化する
        /// </summary>
        /// <param name="configuration"></param>
        public void Initialize(Configuration configuration)
        {
            // Each call builds a fresh service graph from newly constructed DAO and service
            // instances.
            presentReceiveService = new PresentReceiveService(
                new UserPresentDao(),
                new UserMonsterDao(),
                new AlbumMonsterDao(),
                new UserFoodDao(),
                new CurrencyItemService(new OwnedCurrencyItemDao(), new SellCurrencyItemIdDao()),
                new MissionReadService(new UserMissionConfigService(new UserMissionConfigDao()), new MissionService(new MissionSetLoopDao())));
            
            // 招待コード入力の生成
            if (configuration.serialCodeInputActive)
            {
                // Created during Initialize, so this cell precedes any campaign cells appended by
                // a later RenderSerialCodeCampaigns call.
                CreateInviteFriendCell();
            }

            // 画面戻る(Android)
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() =>
            {
                // The back key always returns to the Home scene, whatever state the input cells
                // are in.
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
            });
        }

        #region Render
        /// <summary>
        /// シリアルコードキャンペーンのセルを表示する
        /// </summary>
        public void RenderSerialCodeCampaigns(List<SerialCodeCampaign> campaigns)
        {
            // Adds one cell per campaign in list order; an empty list adds nothing.
            foreach (var campaign in campaigns)
            {
                CreateSerialCodeCampaignCell(campaign);
            }
        }


        /// <summary>
        /// シリアルコードキャンペーンの入力欄を生成する
        /// </summary>
        private void CreateSerialCodeCampaignCell(SerialCodeCampaign campaign)
        {
            // The prefab is instantiated without a parent and only then attached to the container.
            var cell = CreateCellInstance();
            container.AppendChild(cell, false);
            var controller = cell.GetComponent<SerialCodeCellController>();
            // Campaign cells receive a title and close time, while the invitation cell receives
            // only a fixed label.
            controller.Initialize(campaign.title, campaign.CloseTime);

            // The delegate captures this campaign, so each cell submits its own campaign id no
            // matter how many cells exist.
            controller.OnSubmit = delegate(SerialCodeCellController cellController)
            {
                // 送信
                SendSerialCodeRegister(cellController, campaign.id);
            };
        }

        /// <summary>
        /// 友達招待の入力欄を生成する
        /// </summary>
        private void CreateInviteFriendCell()
        {
            var cell = CreateCellInstance();
            container.AppendChild(cell, false);
            var controller = cell.GetComponent<SerialCodeCellController>();
            controller.Initialize("友達招待");

            controller.OnSubmit = delegate(SerialCodeCellController cellController)
            {
                // 送信
                SendInvitationRegister(cellController);
            };
        }

        #endregion

        #region AsyncAction

        /// <summary>
        /// シリアルコード登録のリクエストを送ります
        /// </summary>
        private void SendSerialCodeRegister(SerialCodeCellController controller, long campaignId)
        {
            // Both send methods read the cell's text at submit time rather than when the cell was
            // created.
            var serialCode = controller.InputText;
            // Only null or zero-length input is rejected here; whitespace-only text is still sent
            // to the server.
            if (serialCode == null || serialCode == string.Empty)
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "シリアルコードを入力してください", null);
                return;
            }

            var request = new SerialCodeRegisterApiRequest(campaignId, serialCode);
            // The first lambda handles a successful response and the second handles an error
            // response.
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<SerialCodeRegisterResult>>(res =>
            {
                ApiDataSimple<SerialCodeRegisterResult> data = res.GetApiResponse().Data;

                var userPresent = data.entry.userPresent;

                // プレゼントの更新を実行する
                presentReceiveService.ReserveUpdate();

                // The input is cleared only on success, so after an error the typed code stays in
                // the field for correction.
                controller.ResetInputText();
                GlobalMenuManager.Instance.OpenDialogPopupWindow("成功", string.Format("報酬をGETしました。\nプレゼントBOXを確認してください。"), null);
            }, res =>
            {
                var error = res.GetApiResponse().Error;

                // Each known error code maps to its own message defined on the request class,
                // shown in a confirmation dialog.
                if (error == SerialCodeRegisterApiRequest.ErrorCodeInvalidCode)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", SerialCodeRegisterApiRequest.ErrorWordInvalidCode, null);
                    return false;
                }
                else if (error == SerialCodeRegisterApiRequest.ErrorCodeRegistered)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", SerialCodeRegisterApiRequest.ErrorWordRegistered, null);
                    return false;
                }
                else if (error == SerialCodeRegisterApiRequest.ErrorCodeConsumed)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", SerialCodeRegisterApiRequest.ErrorWordConsumed, null);
                    return false;
                }

                // Any error code not matched above returns true instead of showing a dialog here.
                return true;
            });

            // Send is called only after the handler is attached, so both callbacks are in place
            // before the request leaves.
            request.Send();
        }


        /// <summary>
        /// 招待シリアルコードを送信する
        /// </summary>
        private void SendInvitationRegister(SerialCodeCellController controller)
        {
            // Same empty-input rule as the serial-code path; the invitation request takes no
            // campaign id.
            var serialCode = controller.InputText;
            if (serialCode == null || serialCode == string.Empty)
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "シリアルコードを入力してください", null);
                return;
            }

            var request = new InvitationRegisterApiRequest(serialCode);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<InvitationRegisterResult>>(res =>
            {
                ApiDataSimple<InvitationRegisterResult> data = res.GetApiResponse().Data;

                var userPresent = data.entry.userPresent;

                // プレゼントの更新を実行する
                presentReceiveService.ReserveUpdate();

                controller.ResetInputText();
                GlobalMenuManager.Instance.OpenDialogPopupWindow("成功", string.Format("報酬をGETしました。\nプレゼントBOXを確認してください。"), null);
            }, res =>
            {
                var error = res.GetApiResponse().Error;

                // Only two invitation error codes get their own dialog; every other code falls
                // through to return true.
                if (error == InvitationRegisterApiRequest.ErrorCodeInvalidAliasId)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", InvitationRegisterApiRequest.ErrorWordInvalidAliasId, null);
                    return false;
                }
                else if (error == InvitationRegisterApiRequest.ErrorCodeRegistered)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", InvitationRegisterApiRequest.ErrorWordRegistered, null);
                    return false;
                }

                return true;
            });

            request.Send();

        }


        #endregion


        #region Core Methods

        /// <summary>
        /// Instantiates a fresh copy of cellPrefab with no parent; callers attach it to container
        /// themselves.
        /// </summary>
        private GameObject CreateCellInstance()
        {
            return GameObject.Instantiate(cellPrefab);
        }

        #endregion

    }
}
