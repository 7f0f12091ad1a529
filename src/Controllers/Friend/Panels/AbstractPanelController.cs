/*
 * Base class for the friend screen's panels. InitializeComponent stores the shared DAOs and
 * FriendService and sets componentInitialized; until then Render does nothing, and afterwards it
 * defers to ProcessRender. MarkDraw and Draw share a flag in MemoryStorageManager under each
 * subclass's key. MarkDraw saves the flag, and Draw scrolls to the top and picks ProcessDraw when
 * a value is found or ProcessNoDraw when none is.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    public abstract class AbstractPanelController : SelririxMonoBehaviour {
        public ScrollRect scrollRect;

        protected bool componentInitialized;

        protected UserFriendDao userFriendDao;
        protected UserRecommendFriendDao userRecommendFriendDao;
        protected UserFriendSentPetitionDao userFriendSentPetitionDao;
        protected UserFriendReceivedPetitionDao userFriendReceivedPetitionDao;
        protected FriendService friendService;

        protected abstract void ProcessRender ();

        protected abstract void ProcessDraw();
        protected abstract void ProcessNoDraw();

        protected abstract string GetMarkKey();

        public void InitializeComponent (UserFriendDao userFriendDao, UserRecommendFriendDao userRecommendFriendDao, UserFriendSentPetitionDao userFriendSentPetitionDao, UserFriendReceivedPetitionDao userFriendReceivedPetitionDao, FriendService friendService) {
            this.userFriendDao = userFriendDao;
            this.userRecommendFriendDao = userRecommendFriendDao;
            this.userFriendSentPetitionDao = userFriendSentPetitionDao;
            this.userFriendReceivedPetitionDao = userFriendReceivedPetitionDao;
            this.friendService = friendService;
            componentInitialized = true;
        }

        public void Render () {
            // Guards against ChangeTab reaching a panel before
            // FriendUIController.InitializeComponent has run.
            if (!componentInitialized) {
                return;
            }

            ProcessRender ();
        }

        public void Draw(){
            // A normalized vertical position of 1 is the top of the ScrollRect's content.
            scrollRect.verticalNormalizedPosition = 1;

            var isDrawn = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<bool>(GetMarkKey());

            // Only whether a value exists is checked, not whether it is true.
            if(isDrawn.IsDefined()){
                ProcessDraw();
            }else{
                ProcessNoDraw();
            }
        }

        public void MarkDraw(){
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(GetMarkKey(), true);
        }
    }
}
