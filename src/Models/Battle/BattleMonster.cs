/*
 * Models a monster in battle: it tracks its life points and its skill lists and builds
 * BattleMonsterAction objects for plain attacks, skill attacks, reflected damage and poison ticks.
 * Each action gets a callback (OnAttackAfter or OnSkillAfter) that runs once the action has
 * resolved. That callback returns follow-up actions from add-ability statuses, poison and chain
 * counting. Subscribers are told about actions, life changes, death, progress and penalty through
 * private delegates, and all but the target selector start as no-op lambdas so they can be invoked
 * without null checks. Target choice for plain and reflected attacks is left entirely to whoever
 * subscribes to onTargetSelect.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Models.Battle {
/// <summary>
/// Subclasses decide which side the monster is on through IsPlayer and IsEnemy. GetActionObjectType
/// and the chain logic in OnSkillAfter depend on that answer.
/// </summary>
public abstract class BattleMonster : BattleObject, ActionObject
{
    public WrappedUserMonster Param { get; private set; }

    public List<BattleSkill> Skills { get; private set; }

    public List<BattleSkill> AdditionalSkills { get; private set; }

    /// <summary>
    /// Builds a new list on every read, with the main skills first and then the additional ones, so
    /// adding to or removing from the result never changes Skills or AdditionalSkills.
    /// </summary>
    public List<BattleSkill> AllSkills
    {
        get
        {
            List<BattleSkill> battleSkills = new List<BattleSkill>();
            battleSkills.AddRange( Skills );
            battleSkills.AddRange( AdditionalSkills );

            return battleSkills;
        }
    }

    public long CurrentLifePoint { get; protected set; }

    /// <summary>
    /// Starts as a no-op delegate, and the class cannot remove it, so the handler can be called
    /// directly when life points change.
    /// </summary>
    private Action<long> changeLifePointHandler = _ => { };

    public long MaxLifePoint
    {
        get { return Param.LifePoint; }
    }

    private Action<BattleMonsterAction> actionBeforeHandler = _ => { };
    private Action<ActionObject>        diedHandler         = _ => { };

    private Action<ActionProgressObject, float> progressHandler = (a, b) => { };

    private Action<Boolean> penaltyChangedHandler = _ => { };

    /// <summary>
    /// Has no default, unlike the other handlers, so Attack and ReflectDamageAttack check it for
    /// null and leave the target unset when nobody subscribes. With several subscribers, only the
    /// last one's return value is used.
    /// </summary>
    private Func<BattleMonster, BattleMonster> targetSelectHandler;

    /// <summary>
    /// Converts each owned skill into a BattleSkill, and every extra skill attached to an owned
    /// skill into an entry of AdditionalSkills that shares its parent's slot index and level.
    /// </summary>
    public BattleMonster( WrappedUserMonster param )
    {
        Param  = param;
        Skills = new List<BattleSkill>();
        AdditionalSkills = new List<BattleSkill>();

        Param.Skills.ZipWithIndex()
             .ForEach( zipedskill =>
             {
                 var s = zipedskill.Item1;
                 // Slot indexes are 1-based, so the first skill in Param.Skills gets slot 1.
                 var index = zipedskill.Item2 + 1;
                 var b = new BattleSkill( this, s, index );
                 Skills.Add( b );
                 s.additionalSkills.ForEach(
                     _additionalSkill =>
                     {
                         var userSkill = UserSkill.CreateBySkill( _additionalSkill, index, s.level );
                         AdditionalSkills.Add( new BattleSkill( this, userSkill, index ) );
                     } );
             } );

        // Battle starts at full life, because MaxLifePoint also reads Param.LifePoint.
        CurrentLifePoint = Param.LifePoint;
    }

    /// <summary>
    /// Swaps a main skill with an additional one. Every main entry whose Skill.id matches before is
    /// replaced by after. The additional list is then rebuilt with before in front and every entry
    /// with after's id removed. For example, Skills [A,B] and AdditionalSkills [X,Y] with before=B
    /// and after=X become [A,X] and [B,Y]. Both lists are replaced by new instances, so a caller
    /// holding the old list objects will not see the change.
    /// </summary>
    public void ReplaceSkill( BattleSkill before, BattleSkill after )
    {
        var newSkillList = new List<BattleSkill>();
        Skills.ForEach( l =>
        {
            if ( l.Skill.id == before.Skill.id)
            {
                newSkillList.Add( after );
            }
            else
            {
                newSkillList.Add( l );
            }
        } );
        Skills = newSkillList;

        var newAdditionalList = new List<BattleSkill>();
        newAdditionalList.Add( before );
        AdditionalSkills.ForEach(l =>
        {
            if ( l.Skill.id != after.Skill.id)
            {
                newAdditionalList.Add( l );
            }
        } );
        AdditionalSkills = newAdditionalList;
    }

    public virtual string GetName()
    {
        return Param.Monster.name;
    }

    public event Action<long> onChangeLifePointListener
    {
        add { changeLifePointHandler += value; }
        remove { changeLifePointHandler -= value; }
    }

    public event Action<BattleMonsterAction> onActionBeforeListener
    {
        add { actionBeforeHandler += value; }
        remove { actionBeforeHandler -= value; }
    }

    private event Action<ActionObject> onDiedListener
    {
        add { diedHandler += value; }
        remove { diedHandler -= value; }
    }

    public event Action<ActionProgressObject, float> onProgressListener
    {
        add { progressHandler += value; }
        remove { progressHandler -= value; }
    }

    public event Action<Boolean> onPenaltyChangedListener
    {
        add { penaltyChangedHandler += value; }
        remove { penaltyChangedHandler -= value; }
    }

    public event Func<BattleMonster, BattleMonster> onTargetSelect
    {
        add { targetSelectHandler += value; }
        remove { targetSelectHandler -= value; }
    }

    public long Id()
    {
        return Param.UserMonster.id;
    }

    /// <summary>
    /// Truncates the base speed to Int32 and passes it through the speed correction that
    /// ApplyExtraStatus returns, so current statuses change how fast the monster acts.
    /// </summary>
    public virtual float GetSpeed()
    {
        var optionalCorrection = ApplyExtraStatus();

        return optionalCorrection.speed.convert( (Int32) Param.Speed );
    }

    /// <summary>
    /// A dead monster returns an empty action, meaning one with no client, instead of attacking.
    /// </summary>
    public virtual BattleMonsterAction Action()
    {
        if ( !IsAlive() )
        {
            return BattleMonsterAction.Create();
        }

        return Attack();
    }

    public ActionObjectType GetActionObjectType()
    {
        if (IsPlayer())
        {
            return ActionObjectType.Player;
        }

        return ActionObjectType.Enemy;
    }

    public virtual Boolean IsQuick()
    {
        return false;
    }

    public virtual ActionPriority GetActionPriority()
    {
        return ActionPriority.Normal;
    }

    public override Boolean IsAlive()
    {
        return CurrentLifePoint > 0;
    }

    /// <summary>
    /// Builds a new snapshot on each call. LifePoint is the current value while MaxLifePoint is the
    /// base value, and defense comes from the monster definition itself.
    /// </summary>
    public override BattleMonsterParameter GetParameter()
    {
        var parameter = new BattleMonsterParameter();

        parameter.ActiveSpeed  = Param.Speed;
        parameter.AttackPoint  = Param.AttackPower;
        parameter.DefensePoint = Param.Monster.defensePower;
        parameter.CurePower    = Param.CurePower;
        parameter.LifePoint    = CurrentLifePoint;
        parameter.MaxLifePoint = Param.LifePoint;
        parameter.Element      = Param.Element;

        return parameter;
    }

    /// <summary>
    /// Only builds and announces the action; it does not execute it. A null defaultTarget or chain
    /// leaves that option unset on the action.
    /// </summary>
    public BattleMonsterAction SkillAttack( BattleSkill skill,
                                            BattleObject defaultTarget = null,
                                            ChainSkill chain = null ,
                                            Boolean isAdditional = false)
    {
        // Returning an empty action lets callers test NonEmpty instead of checking for null, and
        // the before-action handler is not notified for it.
        if ( !CanSkillAttack( skill ) )
        {
            return BattleMonsterAction.Create();
        }

        var monsterAction = BattleMonsterAction.Create();

        monsterAction.Init( this, defaultTarget );
        monsterAction.SetBattleSkill( skill );
        monsterAction.SetChainSkill( chain );
        monsterAction.AddOnActionAfter( OnSkillAfter );
        monsterAction.SetAdditional(isAdditional);

        actionBeforeHandler( monsterAction );

        return monsterAction;
    }

    /// <summary>
    /// Deals the given damage as fixed damage, skipping validation, and is marked as additional.
    /// Because it resolves through OnAttackAfter, a reflected hit also advances recasts, runs
    /// AttackEnded and ActionEnded abilities, queues poison ticks and progresses extra statuses,
    /// just like a plain attack.
    /// </summary>
    public BattleMonsterAction ReflectDamageAttack( Int64 damage )
    {
        var monsterAction = BattleMonsterAction.Create();

        BattleObject target = null;
        if ( targetSelectHandler != null )
        {
            target = targetSelectHandler( this );
        }

        monsterAction.Init( this, target );
        monsterAction.AddOnActionAfter( OnAttackAfter );
        monsterAction.SetThroughValidate( true );
        monsterAction.SetFixedDamage( damage );
        monsterAction.SetAdditional( true );

        actionBeforeHandler( monsterAction );

        return monsterAction;
    }

    /// <summary>
    /// The target comes only from the onTargetSelect subscriber. If there is none, the action
    /// carries no target.
    /// </summary>
    public BattleMonsterAction Attack()
    {
        var monsterAction = BattleMonsterAction.Create();

        BattleObject target = null;
        if ( targetSelectHandler != null )
        {
            target = targetSelectHandler( this );
        }

        monsterAction.Init( this, target );
        monsterAction.AddOnActionAfter( OnAttackAfter );

        actionBeforeHandler( monsterAction );

        return monsterAction;
    }

    public void AddOnDiedListener( Action<ActionObject> diedListener )
    {
        diedHandler += diedListener;
    }

    /// <summary>
    /// Runs after a plain attack (or reflected damage) has resolved and collects the follow-up
    /// actions. AttackEnded abilities and skill recast progress happen only when the result is not
    /// empty. ActionEnded abilities and poison ticks are queued every time.
    /// </summary>
    protected virtual List<BattleMonsterAction> OnAttackAfter( ActionResult actionResult )
    {
        var result = new List<BattleMonsterAction>();

        if ( !actionResult.IsEmpty() )
        {
            // Produces one list of hit targets per action detail. Only the first target of the
            // first detail is passed on as the AttackEnded target, and that value stays None when
            // there are no details or the first detail hit nothing.
            var battleObjects = actionResult.ActionDetails
                                            .Map( l => l.AttackResult.DamageDetails.Map( ll => ll.Target ) );

            var first = battleObjects.FirstOption();

            Option<BattleObject> fff = new None<BattleObject>();

            if (first.IsDefined())
            {
                fff = first.Get()
                           .FirstOption();
            }


            result.AddRange(GetBattleMonsterActionByAddAbility(SkillWorkCondition.ConditionType.AttackEnded, fff, new None<Int64>()));

            // Only main skills advance their recast here; entries in AdditionalSkills do not.
            Skills.ForEach( s => s.ProgressRecast() );
        }

        result.AddRange(GetBattleMonsterActionByAddAbility(SkillWorkCondition.ConditionType.ActionEnded));


        // Queues one tick per poison status.
        GetPoisonStatus().ForEach(l =>
        {
            result.Add( GetPoisonAction( l ) );
        });


        // Runs last, so the ability checks and poison ticks above still see the statuses as they
        // were before this progress step.
        ProgressExtraStatus();

        return result;
    }

    /// <summary>
    /// Builds a one-off level-1 skill whose single parameter does fixed poison damage to the
    /// monster itself, with power and defense-through taken from the status.
    /// </summary>
    protected BattleMonsterAction GetPoisonAction( ExistentExtraStatus l)
    {
        var main = new SkillParameter ();
        var skill = new Skill {
            skillParameter1 = main
        };

        main.power = l.AbilityParameter.Power;
        main.actionCount = 1;
        main.effectPattern = "None";
        main.target = SkillParameter.Target.Self.ToString ();
        main.ability = SkillParameter.Ability.FixedAttackByPoison.ToString ();
        main.isDefenseThrough = l.AbilityParameter.IsDefenseThrough;

        var level = new SkillLevel ();
        level.level = 1;

        skill.levels = new List<SkillLevel> { level };

        var userSkill = new UserSkill (skill, 1, false, 1);

        var action = BattleMonsterAction.Create();
        action.Init( this, null );
        action.SetBattleSkill( new BattleSkill( this, userSkill ) );
        // Resolves through OnSkillAfter rather than OnAttackAfter, so a poison tick never queues
        // another tick and never progresses extra statuses again.
        action.AddOnActionAfter( OnSkillAfter );
        action.SetAdditional( true );
        action.SetThroughValidate( true );

        return action;
    }

    /// <summary>
    /// Runs after a skill action has resolved. It queues OtherKilled abilities if the skill killed
    /// something, updates the player team's chain for additional skills, and always queues
    /// SkillUsed abilities for this skill id.
    /// </summary>
    protected virtual List<BattleMonsterAction> OnSkillAfter( ActionResult actionResult )
    {
        var result = new List<BattleMonsterAction>();

        // Exists stops at the first detail that killed a target, so OtherKilled abilities are
        // queued at most once per action even when several targets die.
        actionResult.ActionDetails.Exists( l =>
        {
            if ( l.HasDamage() )
            {
                if ( l.AttackResult.DamageDetails.Exists( ll => !ll.Target.IsAlive() ) )
                {
                    result.AddRange( GetBattleMonsterActionByAddAbility(SkillWorkCondition.ConditionType.OtherKilled, new None<BattleObject>(), new Some<Int64>(actionResult.Skill.id)) );
                    return true;
                }
            }

            return false;
        } );

        // Chain counting applies only to additional actions of a monster on a PlayerMonsterTeam.
        if ( actionResult.IsAdditional )
        {
            if ( GetTeam().IsDefined() && GetTeam().Get() is PlayerMonsterTeam )
            {
                if ( actionResult.Skill.HasAbilityAttack() )
                {
                    // An additional attack counts toward the chain only when none of its damage
                    // landed on a player monster or the player team.
                    var _num_ = actionResult.ActionDetails.Exists( l =>
                        l.AttackResult.DamageDetails.Exists( ll =>
                            ll.Target is PlayerBattleMonster || ll.Target is PlayerMonsterTeam ) );
                    if ( !_num_ )
                    {
                        AddChainCount();
                    }
                }
                else if ( actionResult.Skill.HasAbilityHeal() )
                {
                    // An additional heal counts toward the chain only when at least one of its
                    // recover targets is a player monster.
                    var _num_ = actionResult.ActionDetails.Exists( l =>
                        l.RecoverResult.Targets.Exists( ll => ll is PlayerBattleMonster ) );
                    if ( _num_ )
                    {
                        AddChainCount();
                    }
                }
            }
        }

        result.AddRange(GetBattleMonsterActionByAddAbility(SkillWorkCondition.ConditionType.SkillUsed, new None<BattleObject>(), new Some<Int64>(actionResult.Skill.id)));

        return result;
    }

    /// <summary>
    /// Callers reach this only after confirming the team is a PlayerMonsterTeam. The count rises
    /// only while a chain is already running, so this never starts a chain.
    /// </summary>
    private void AddChainCount()
    {
        var team = GetTeam().Get() as PlayerMonsterTeam;
        var chain = team.GetChainSkill();
        if ( chain.IsChainStarted() )
        {
            chain.AddChain();
        }
    }

    /// <summary>
    /// Clamps the new value to the range from 0 to MaxLifePoint. For example, 120 plus -200 gives
    /// -80, which clamps to 0, and 300 plus 1000 with a maximum of 500 gives 500. The change
    /// handler fires on every call, even when the value stays the same.
    /// </summary>
    public void AddLifePoint( Int64 lifePoint )
    {
        CurrentLifePoint = (Int64) Mathf.Max( CurrentLifePoint + lifePoint, 0 );
        CurrentLifePoint = (Int64) Mathf.Min( CurrentLifePoint, MaxLifePoint );

        changeLifePointHandler( CurrentLifePoint );

        // The died handler fires on every call that leaves life at 0, so it fires again if a
        // monster that is already dead takes more damage.
        if ( CurrentLifePoint == 0 )
        {
            diedHandler( this );
        }
    }

    /// <summary>
    /// Unlike AddLifePoint, no clamping happens here, so the caller must pass a value between 0 and
    /// MaxLifePoint.
    /// </summary>
    public void SetLifePoint( Int64 lifePoint )
    {
        CurrentLifePoint = lifePoint;

        changeLifePointHandler( CurrentLifePoint );

        if ( CurrentLifePoint == 0 )
        {
            diedHandler( this );
        }
    }

    public override void ReceiveDamage( BattleObject attacker, Int32 damage )
    {
        AddLifePoint( -1 * damage );
    }

    /// <summary>
    /// When UseSkillValidate is false, only being alive matters and the skill's own CanUse check is
    /// skipped.
    /// </summary>
    public Boolean CanSkillAttack( BattleSkill skill )
    {
        if ( !UseSkillValidate() )
        {
            return IsAlive();
        }

        return IsAlive() && skill.CanUse();
    }

    public virtual Boolean UseSkillValidate()
    {
        return true;
    }

    protected virtual List<BattleMonsterAction> GetBattleMonsterActionByAddAbility(
        SkillWorkCondition.ConditionType conditionType)
    {
        return GetBattleMonsterActionByAddAbility(conditionType, new None<BattleObject>(), new None<Int64>());
    }

    /// <summary>
    /// Turns every add-ability status whose condition matches into a skill action with isAdditional
    /// set. The optional target and skill id feed the status's CanWork check and the action's
    /// target.
    /// </summary>
    protected virtual List<BattleMonsterAction> GetBattleMonsterActionByAddAbility(
        SkillWorkCondition.ConditionType conditionType, Option<BattleObject> target, Option<Int64> skillId )
    {
        var result = new List<BattleMonsterAction>();

        var list = GetAddAbilityStatus();

        list.ForEach( l =>
        {
            var status = l.ExtraStatus as AddAbilityStatus;
            if ( status.CanWork( GetTeam(), this, conditionType, skillId ) )
            {
                var additionalSkill = status.GetAdditionalSkill();
                if ( additionalSkill != null )
                {
                    // Only player-team skills join the team chain: attacks that do not target the
                    // user and heals that do not target others.
                    ChainSkill chainSkill = null;
                    if ( GetTeam().IsDefined() )
                    {
                        if ( GetTeam().Get() is PlayerMonsterTeam )
                        {
                            var parentTeam = GetTeam().Get() as PlayerMonsterTeam;
                            if ( additionalSkill.Skill.HasAbilityAttack() && !additionalSkill.Skill.HasSelfTargetAttack() )
                            {
                                chainSkill = parentTeam.GetChainSkill();
                            }
                            else if ( additionalSkill.Skill.HasAbilityHeal() && !additionalSkill.Skill.HasOtherTargetHeal() )
                            {
                                chainSkill = parentTeam.GetChainSkill();
                            }
                        }
                    }

                    // The trigger's target is used only when the extra skill needs one; otherwise
                    // the action is built without a target.
                    BattleObject tempTarget = null;
                    if ( target.IsDefined() && additionalSkill.Skill.NeedTarget() )
                    {
                        tempTarget = target.Get();
                    }

                    var monsterAction = this.SkillAttack( additionalSkill, tempTarget, chainSkill, true );
                    // Every condition except AttackEnded produces actions that skip validation.
                    if(conditionType != SkillWorkCondition.ConditionType.AttackEnded)
                    {
                        monsterAction.SetThroughValidate( true );
                    }

                    // The parent skill's executed count is reset only when an action was actually
                    // built. An empty action is still added to the result below.
                    if ( monsterAction.NonEmpty() )
                    {
                        status.GetParentSkill().ResetExecutedCount();
                    }

                    result.Add( monsterAction );
                }
            }
        } );

        return result;
    }

    public virtual void OnRestart( ActionProgressObject obj )
    {
    }

    /// <summary>
    /// Forwards progress to subscribers. The handler starts as a no-op, so the null check passes
    /// unless the handler is set to null.
    /// </summary>
    public virtual void OnProgress( ActionProgressObject obj, float progressRate )
    {
        if ( progressHandler != null )
        {
            progressHandler( obj, progressRate );
        }
    }

    public void OnPenaltyChanged( Boolean penalized )
    {
        penaltyChangedHandler( penalized );
    }

    public abstract Boolean IsPlayer();

    public abstract Boolean IsEnemy();
}
}
