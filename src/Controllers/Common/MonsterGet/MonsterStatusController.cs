/*
 * Fills a monster detail panel from one WrappedUserMonster: name, icon cell, level, affection
 * level and gauge, the four stats with their bonuses, and the skill and leader-skill cells.
 * Initialize does all the filling in one pass and must run before ClearSkillIconSelected, which
 * uses the icon list Initialize builds. FadeIn plays the "In" tween on the BasicTweenPlayer that
 * Awake fetches from the same GameObject.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Option = Selririx.Moefan.Utils.Option<Selririx.Moefan.Models.Entities.MonsterLoveLevel>;

namespace Selririx.Moefan.Controllers.Common.MonsterGet
{
  public class MonsterStatusController : SelririxMonoBehaviour
  {

    public UserMonsterCellController userMonsterCellController;
    public Text monsterNameValue;

    public Slider levelExpSlider;
    public Text levelValue;

    public Text loveLevelValue;
    public Text loveExpValue;
    public GameObject loveObject;
    public Slider loveExpSlider;


    public Text lifePointValue;
    public Text attackPowerValue;
    public Text curePowerValue;
    public Text speedValue;

    public Text lifePointPlusValue;
    public Text attackPowerPlusValue;
    public Text curePowerPlusValue;
    public Text speedPlusValue;


    public List<SkillIconCellController> skillIconControllers;
    public SkillIconCellController leaderSkillIconController;

    public List<UserMonsterSkillDetailController> skillDetailControllers;
    public UserMonsterSkillDetailController leaderSkillDetailController;

    private BasicTweenPlayer tweenPlayer;
    private List<SkillIconCellController> allSkillIconControllers;

    void Awake()
    {
      // FadeIn depends on this cached component, so the GameObject needs a BasicTweenPlayer.
      tweenPlayer = GetComponent<BasicTweenPlayer>();
    }

    public void Initialize(WrappedUserMonster userMonster)
    {
      //スキルを全てまとめる
      allSkillIconControllers = new List<SkillIconCellController>();
      // The list is rebuilt on every Initialize call: regular skill cells first, then the leader
      // cell last.
      allSkillIconControllers.AddRange(skillIconControllers);
      allSkillIconControllers.Add(leaderSkillIconController);

      monsterNameValue.text = "{0}".Formats(userMonster.UserMonster.monster.name);
      // These cell settings have to be in place before UpdateMark and UpdateInfo run below,
      // because those calls render with them.
      userMonsterCellController.AutoImageLoad = true;
      userMonsterCellController.SetMonster(userMonster);
      userMonsterCellController.MarkableProtect = false;
      userMonsterCellController.MarkableFavorite = false;
      userMonsterCellController.InfoType = UserMonsterCellController.Info.Rarity;

      userMonsterCellController.UpdateMark();
      userMonsterCellController.UpdateInfo();

      var level = userMonster.UserMonster.level.ToString();
      // Without a next level, the text shows MAX and the slider is filled. Otherwise
      // levelExpSlider is not touched here.
      if (!userMonster.GetNextLevel().IsDefined())
      {
        level = "MAX";
        levelExpSlider.value = 1;
      }
      levelValue.text = level;

      // Only Normal-category monsters show affection. Every other category hides the whole
      // affection area.
      if (userMonster.UserMonster.monster.GetCategory() == Monster.Category.Normal)
      {
        loveLevelValue.text = GetLoveLevelText(userMonster.UserMonster.currentLoveLevel.level);
        var loveExp = userMonster.GetCurrentRemainExpToNextLoveLevel();
        loveExpValue.text = loveExp.ToString();

        var currentLoveLevel = userMonster.UserMonster.currentLoveLevel;
        var nextLoveLevel = userMonster.UserMonster.NextLoveLevel;

        // The slider range runs from the current level's exp threshold to the next one. For
        // example, thresholds 100 and 300 with loveExp 150 put the handle a quarter of the way
        // along. At max affection a 0..1 range set to 1 shows a full bar.
        if (nextLoveLevel.IsDefined())
        {
          var monsterLoveLevel = nextLoveLevel.GetOrException();
          loveExpSlider.minValue = currentLoveLevel.exp;
          loveExpSlider.maxValue = monsterLoveLevel.exp;
          loveExpSlider.value = userMonster.UserMonster.loveExp;
        } else
        {
          loveExpSlider.minValue = 0;
          loveExpSlider.maxValue = 1;
          loveExpSlider.value = 1;
        }
      } else
      {
        loveObject.SetActive(false);
      }

      lifePointValue.text = userMonster.LifePoint.ToString();
      attackPowerValue.text = userMonster.AttackPower.ToString();
      curePowerValue.text = userMonster.CurePower.ToString();
      speedValue.text = userMonster.Speed.ToString();

      lifePointPlusValue.text = userMonster.UserMonster.lifePointPlus.ToString();
      attackPowerPlusValue.text = userMonster.UserMonster.attackPowerPlus.ToString();
      curePowerPlusValue.text = userMonster.UserMonster.curePowerPlus.ToString();
      speedPlusValue.text = userMonster.UserMonster.speedPlus.ToString();

      // スキル
      var skills = userMonster.Skills;
      // Expects skillIconControllers and skillDetailControllers to hold at least skills.Count
      // entries. Cells past that count are left unchanged.
      for (var i = 0; i < skills.Count; i++)
      {
        var skill = skills[i];
        var cell = skillIconControllers[i];
        cell.SetSkill(skill);

        var skillDetailController = skillDetailControllers[i];
        skillDetailController.Initialize(skill, false);
      }



      // Each runs the lambda for the leader skill only if one is present. Without one, the leader
      // icon and detail keep their earlier state.
      userMonster.LeaderSkill.Each(s => {
        leaderSkillIconController.SetSkill(s);
        leaderSkillDetailController.Initialize(s, true);
      });
    }

    private string GetLoveLevelText(int level)
    {
      // Level 5 and above shows a fixed text label instead of the number.
      if (level >= 5)
      {
        return "俺の嫁";
      } else
      {
        return level.ToString();
      }
    }

    public void FadeIn(Action callback)
    {
      tweenPlayer.Play("In", callback);
    }

    private void ClearSkillIconSelected()
    {
      // Deselects every skill icon, leader included. The list comes from Initialize, so this must
      // run after it.
      allSkillIconControllers.ForEach(c => c.SetSelected(false));
    }
  }
}
