/*
 * Reads and refreshes cached mission set loops. Loops are loaded from the DAO. Both API calls save
 * the server's returned loops to the DAO before invoking the caller's success callback, so later
 * loads see the refreshed data.
 */
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine;

namespace Selririx.Moefan.Services
{
    public class MissionService
    {
        private MissionSetLoopDao missionSetLoopDao;
        public MissionService(MissionSetLoopDao missionSetLoopDao)
        {
            this.missionSetLoopDao = missionSetLoopDao;
        }

        public List<MissionSetLoop> LoadMissionSetLoops()
        {
            return this.missionSetLoopDao.LoadOrNew();
        }

        public List<MissionSetLoop> LoadOpenedMissionSetLoops(DateTime now)
        {
            // Keeps only the loops whose IsOpened check passes for the given time.
            return this.LoadMissionSetLoops().Filter(l => 
                l.IsOpened(now));
        }

        public void ReceiveRewards(List<long> userMissionResultIds,
            Action<List<MissionReward>> onSuccess,
            Func<string, bool> onFailure = null)
        {
            // The indicator is hidden again by the last handler argument below.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();

            var api = new MissionReceiveRewardApiRequest(userMissionResultIds);
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<MissionReceiveRewardResult>>(res =>
            {
                var entity = res.GetApiResponse().Data.entry;
                this.missionSetLoopDao.Save(entity.missionSetLoops);
                // Only the received rewards go to the caller; the updated loops are reached
                // through LoadMissionSetLoops.
                onSuccess(entity.receivedRewards);
            } , res =>{
                // The failure handler returns true when no onFailure is given; otherwise it
                // returns whatever onFailure returns for the response's error.
                return onFailure == null || onFailure(res.GetApiResponse().Error);
            }, null, () =>
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            });
            api.Send();
        }

        public void UpdateMissionData(Action<List<MissionSetLoop>> onSuccess, Action onFinish)
        {
            var api = new MissionInfoApiRequest();
            api.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<MissionListResult>>(res =>
            {
                var data = res.GetApiResponse().Data;
                var entity = data.entry;
                this.missionSetLoopDao.Save(entity.missionSetLoops);
                onSuccess(entity.missionSetLoops);
            }, null, null, onFinish);
            api.Send();
        }

        public bool IsMissionSystemAlreadyStartedVersion(long missionVersion)
        {
            // Version 0 marks a mission system that has not started, and so does any negative
            // value.
            const long InvalidMissionVersion = 0;
            return missionVersion > InvalidMissionVersion;
        }
    }
}
