/*
 * Sets up the friend screen when it starts. It builds the friend DAOs and FriendService, hands
 * them to the UI controller, marks every panel for drawing and opens the starting tab. The order
 * in Start matters: InitializeTab reads the userFriendDao created by InitializeComponent, and the
 * panels ignore Render until they have been given their dependencies.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Controllers.Friend {
    public class FriendStageController : SelririxMonoBehaviour {
        public FriendUIController friendUIController;

        UserFriendDao userFriendDao;
        FriendService friendService;

        FriendUIController.Tab tab;

        void Start () {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout(GlobalMenuManager.Layout.Friend);
            InitializeComponent ();
            InitializeTab();
            InitializeMarkDraw();
            RenderUI ();
        }

        void RenderUI () {
            // On this screen the back key returns to the Home scene.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction (
                () => {
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.Home);
                });
            friendUIController.ChangeTab (tab);
        }

        void InitializeTab () {
            var numberOfFriend = userFriendDao.SelectAll ().Count;
            // A player with no friends yet starts on the add-friend tab; one or more friends opens
            // the friend list instead.
            if (numberOfFriend == 0) {
                tab = FriendUIController.Tab.FriendAdd;
            } else {
                tab = FriendUIController.Tab.FriendList;
            }
        }
        
        void InitializeMarkDraw(){
            friendUIController.MarkDraw();
        }

        void InitializeComponent () {
            var userRecommendFriendDao = new UserRecommendFriendDao ();
            var userFriendSentPetitionDao = new UserFriendSentPetitionDao ();
            var userFriendReceivedPetitionDao = new UserFriendReceivedPetitionDao ();
            var missionReadService = new MissionReadService (new UserMissionConfigService (new UserMissionConfigDao ()), new MissionService (new MissionSetLoopDao ()));
            userFriendDao = new UserFriendDao ();
            // The same DAO instances go into the service and to every panel, so all of them work
            // on shared objects.
            friendService = new FriendService (userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, missionReadService);
            friendUIController.InitializeComponent (userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService);
        }
    }
}
