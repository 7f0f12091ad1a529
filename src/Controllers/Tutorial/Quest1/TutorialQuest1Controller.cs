/*
 * Guides the first quest tutorial on the quest top screen and then starts that quest directly on
 * the server. A UniRx chain plays a talk and polls each frame until the tutorial area button
 * exists. It then restricts taps to that button, and next to the quest button, whose own click is
 * suppressed; closing that overlay calls GoToBattle instead. GoToBattle picks the team and asks
 * the server to start a quest transaction. On success it stores the transaction, refreshes the
 * user, saves the team for that area and quest level, and ends the tutorial with status Battle2,
 * going to the GameStart scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Quest;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using UniLinq;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils;
using UniRx;


namespace Selririx.Moefan.Controllers.Tutorial.Quest1
{
    public class TutorialQuest1Controller : TutorialSimpleController
    {
        /// <summary>
        /// Set by StartTutorial and read by every later step, so StartTutorial must run first.
        /// </summary>
        private QuestTopController questTopController;

        public void StartTutorial(QuestTopController questTopController)
        {
            this.questTopController = questTopController;
            this.questTopController.SetDisplayNaviko(false);

            Observable.FromCoroutine(() => StartTalk("Quest1/tutorial_quest1_01"))
                .SelectMany(WaitUntilTutorialQuest1AreaButtonAvailable)
                .SelectMany(
                        StartLimitedTapLazily(
                            () => this.questTopController.GetTutorialQuest1AreaButton().gameObject,
                            () => this.questTopController.GetTutorialQuest1AreaButton())
                  )
                .SelectMany(
                        StartLimitedTapLazily(
                            () => this.questTopController.GetTutorialQuest1QuestButton().gameObject,
                            () => this.questTopController.GetTutorialQuest1QuestButton(),
                            c =>
                            {
                                c.ShowArrowPosition = ArrowPosition.Bottom;
                                // The quest button's own click is not invoked; the close handler
                                // runs GoToBattle in its place.
                                c.CanInvokeOriginalButtonClick = false;
                                c.onClose += () =>
                                {
                                    this.GoToBattle();
                                };
                            }
                       )
                   )
                .Subscribe()
                .AddTo(this);
        }

        /// <summary>
        /// Polls the area button option once per frame so the following tap step never looks up a
        /// missing button; this coroutine never finishes if the option stays empty.
        /// </summary>
        IEnumerator WaitUntilTutorialQuest1AreaButtonAvailable()
        {
            while (!this.questTopController.GetTutorialQuest1AreaButtonOption().IsDefined())
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private void GoToBattle()
        {
            PlayedQuestDao playedQuestDao = new PlayedQuestDao();
            User user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;

            UserMonsterDao userMonsterDao = new UserMonsterDao();
            var monsterIds = new List<long>();
            userMonsterDao.Load().Each(
                    userMonsters =>
                    {
                        // Keeps the first two Normal-category user monsters in load order and maps
                        // them to their ids; with fewer matches the list is shorter, and if this
                        // lambda never runs the list stays empty.
                        monsterIds = userMonsters
                             .Filter(userMonster => userMonster.monster.GetCategory() == Monster.Category.Normal)
                             .Take(2)
                             .ToList()
                             .Map(monster => monster.id.Wrap());
                    }
                  );
            // Area and quest are read from the cell controllers on the two tutorial buttons, so
            // both buttons must still exist when the overlay closes.
            Area area = this.questTopController.GetTutorialQuest1AreaButton().gameObject.GetComponent<Selririx.Moefan.Controllers.Quest.AreaCellController>().area;
            Selririx.Moefan.Models.Entities.Quest quest = this.questTopController.GetTutorialQuest1QuestButton().gameObject.GetComponent<QuestCellController>().quest;

            // Sends the quest's point cost, the wallet total and the chosen ids; both optional ids
            // are None.
            QuestTransactionStartApiRequest request = new QuestTransactionStartApiRequest(
                    quest.id,
                    quest.questPoint,
                    user.wallet.GetTotal(),
                    monsterIds,
                    new None<long>(),
                    new None<long>()
                    );

            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(
                    delegate (ApiRequest<ApiDataSimple<QuestTransaction>> success)
                    {
                        playedQuestDao.Add(area.id, quest.id);

                        QuestTransactionDao questTransactionDao = new QuestTransactionDao();
                        // Any stored transaction is deleted before the new one is saved, so this
                        // DAO keeps at most one; the same transaction is also put in memory
                        // storage under the QuestTransaction key.
                        questTransactionDao.Delete();
                        QuestTransaction transaction = success.GetApiResponse().Data.entry;
                        questTransactionDao.Save(transaction);
                        ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<QuestTransaction>(MemoryStorageManager.StorageKey.QuestTransaction, transaction);

                        Debug.Log("!!!!Transaction Start!!!!::::: "+transaction.id);

                        // The user returned inside the transaction replaces the current user data.
                        ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(transaction.user);

                        // Save the selected monsters for the next quest
                        TeamOrgnaizationDao teamOrganizationDao = new TeamOrgnaizationDao();
                        var details = new List<TeamOrganizationDetail>();
                        
                        // Priority follows list order: with ids [11, 42], id 11 gets priority 0
                        // and id 42 gets priority 1.
                        for (int i = 0; i < monsterIds.Count; i++)
                        {
                            TeamOrganizationDetail detail = new TeamOrganizationDetail();
                            detail.userMonsterId = monsterIds[i];
                            detail.priority = i;

                           details.Add(detail);
                        }
                        
                        // The team is keyed by area id and quest level, not by quest id.
                        teamOrganizationDao.Save(area.id, quest.level, details);


                        // Runs last, after all the saves above.
                        GoEnd(User.TutorialStatus.Battle2, SceneNames.GameStart);
                    }
            );
            request.Send();
        }
    }
}
