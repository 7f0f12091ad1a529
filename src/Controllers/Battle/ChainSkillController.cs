/*
 * Shows the running chain skill's count, remaining-time gauge and remaining value. It does this by
 * looking up the first ChargeSkillTimeLimit action in MonsterActionManager and showing the label
 * only while one exists. It also tracks the highest chain seen. That maximum is seeded from a
 * battle session and raised by each Show. Initialize must supply the manager before any update or
 * getter runs.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Managers.Battle;
    using Selririx.Moefan.Models.Battle;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class ChainSkillController : SelririxMonoBehaviour
    {
        public GameObject labelObject;
        public Text chainValueText;
        public Slider restTimeGauge;
        public Text restValueText;
        private MonsterActionManager monsterActionManager;
        private int maxChain;
        private int currentChain;
        private BattleSpeedDao battleSpeedDao;

        /// <summary>
        /// Both getters refresh from the action manager first, so the values reflect the current
        /// action rather than the last Show.
        /// </summary>
        public int GetCurrentChain()
        {
            this.UpdateChainCount();
            return this.currentChain;
        }

        public int GetMaxChain()
        {
            this.UpdateChainCount();
            return this.maxChain;
        }

        public void Hide()
        {
            this.currentChain = 0;
            // Resets the text to 1 while hiding, so the next display starts from that value until
            // Show writes the real chain.
            this.chainValueText.text = StringExtensions.Formats("{0}", new object[] { 1 });
            this.labelObject.SetActive(false);
        }

        public void Initialize(MonsterActionManager monsterActionManager)
        {
            this.monsterActionManager = monsterActionManager;
            this.battleSpeedDao = new BattleSpeedDao();
        }

        public void ApplyBattleSession(BattleSession battleSession)
        {
            // Restores the maximum from the session log. Later chains only raise it, through
            // UpdateMaxChain.
            this.maxChain = battleSession.battleStateLog.maxSkillChained;
        }

        private void Start()
        {
            this.Hide();
        }

        private void UpdateMaxChain(int chain)
        {
            this.maxChain = Math.Max(this.maxChain, chain);
        }

        public void UpdateChainCount()
        {
            // Picks the first matching action. If there is none, Hide sets currentChain to 0 but
            // leaves maxChain as it is.
            var action = this.monsterActionManager.FindByActionObjectType(ActionObjectType.ChargeSkillTimeLimit).FirstOption<ActionObject>();
            if (action.IsDefined())
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        public void Show()
        {
            var action = this.monsterActionManager.FindByActionObjectType(ActionObjectType.ChargeSkillTimeLimit).FirstOption<ActionObject>();
            if (action.IsDefined())
            {
                this.labelObject.SetActive(true);
                // The action is assumed to be a ChainSkill; any other type would give null here.
                var skill = action.Get() as ChainSkill;
                this.chainValueText.text = StringExtensions.Formats("{0}", new object[] { skill.GetChain() });
                this.restTimeGauge.minValue = 0f;
                this.restTimeGauge.maxValue = 1f;
                // The gauge shows the elapsed share. For example, a rest rate of 0.25 gives 0.75.
                this.restTimeGauge.value = this.restTimeGauge.maxValue - skill.GetRestTimeRate();
                float maxSpeed = skill.CurrentMaxSpeed();
                // The remaining part of the current maximum, rounded. For example, a max of 200 at
                // a rest rate of 0.25 gives 200 - 50 = 150.
                float restValue = Mathf.Round(maxSpeed - (maxSpeed * skill.GetRestTimeRate()));
                this.restValueText.text = StringExtensions.Formats("{0}", new object[] { restValue });
                this.currentChain = skill.GetChain();
                this.UpdateMaxChain(skill.GetChain());
            }
        }
    }
}
