/*
 * Holds one pending battle action: who acts, on which target, with which skill and chain, plus
 * flags for additional, fixed-damage, warning and validation-skipping behaviour. Optional parts
 * are stored as Option values that start as None and are filled by the Set methods after Init. An
 * action with no client counts as empty. Once the action resolves, OnActionAfter runs every
 * registered callback and merges the follow-up actions they return.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle {
public class BattleMonsterAction
{
    private Option<BattleMonster> client;
    private Option<BattleObject> target;
    private Option<BattleSkill> battleSkill;
    private Option<ChainSkill> chainSkill;
    private Option<BattleObject> selfTeam;
    private Option<BattleObject> otherTeam;
    private Boolean isAdditional;

    private Int64 fixedDamage;
    private Boolean isFixedDamage;

    /// <summary>
    /// Callbacks that turn a resolved result into follow-up actions. They are kept in the order
    /// they were added.
    /// </summary>
    private List<Func<ActionResult, List<BattleMonsterAction>>> onActionAfter;

    private Boolean isWarning;
    private Boolean isThroughValidate;

    /// <summary>
    /// Every Option starts as None, so a newly created action is empty until Init sets a client.
    /// </summary>
    public BattleMonsterAction()
    {
        client = new None<BattleMonster>();
        target = new None<BattleObject>();
        battleSkill = new None<BattleSkill>();
        chainSkill = new None<ChainSkill>();

        selfTeam = new None<BattleObject>();
        otherTeam = new None<BattleObject>();

        onActionAfter = new List<Func<ActionResult, List<BattleMonsterAction>>>();
    }

    /// <summary>
    /// Reads the options directly. IsUseSkill, UseChainSkill and NonEmpty tell whether the matching
    /// value was ever set.
    /// </summary>
    public BattleMonster Client
    {
        get { return client.Get(); }
    }

    public BattleObject Target
    {
        get { return target.Get(); }
    }

    public BattleSkill BattleSkill
    {
        get { return battleSkill.Get(); }
    }

    public ChainSkill ChainSkill
    {
        get { return chainSkill.Get(); }
    }

    public BattleObject SelfTeam
    {
        get { return selfTeam.Get(); }
    }

    public BattleObject OtherTeam
    {
        get { return otherTeam.Get(); }
    }

    public Boolean IsAdditional
    {
        get { return isAdditional; }
    }

    public Boolean IsFixedDamage
    {
        get { return isFixedDamage; }
    }

    public Boolean IsWarning
    {
        get { return isWarning; }
    }

    public Boolean IsThroughValidate
    {
        get { return isThroughValidate; }
    }

    public Boolean IsEmpty()
    {
        return !NonEmpty();
    }

    /// <summary>
    /// Only the client decides whether an action is empty. A skill or target alone does not make it
    /// non-empty.
    /// </summary>
    public Boolean NonEmpty()
    {
        return client.IsDefined();
    }

    /// <summary>
    /// A null target leaves the current target unchanged, so calling Init again with null keeps an
    /// earlier target.
    /// </summary>
    public void Init( BattleMonster executor, BattleObject target = null )
    {
        client = new Some<BattleMonster>( executor );
        if ( target != null )
        {
            this.target = new Some<BattleObject>( target );
        }
    }

    /// <summary>
    /// A null skill is ignored, which keeps IsUseSkill false.
    /// </summary>
    public void SetBattleSkill( BattleSkill battleSkill )
    {
        if ( battleSkill != null )
        {
            this.battleSkill = new Some<BattleSkill>( battleSkill );
        }
    }

    public void SetChainSkill( ChainSkill chainSkill )
    {
        if ( chainSkill != null )
        {
            this.chainSkill = new Some<ChainSkill>( chainSkill );
        }
    }

    public Boolean IsUseSkill()
    {
        return battleSkill.IsDefined();
    }

    public Boolean UseChainSkill()
    {
        return chainSkill.IsDefined();
    }

    /// <summary>
    /// Returns false when there is no client, as well as when the client is dead.
    /// </summary>
    public Boolean IsClientAlive()
    {
        Option<Boolean> option = client.Map( l => StructUtil.Wrap( l.IsAlive() ) );
        return option.GetOrElse( false );
    }

    /// <summary>
    /// Returns false when there is no target or when the target is dead.
    /// </summary>
    public Boolean ExistsTarget()
    {
        return target.Map( l => StructUtil.Wrap( l.IsAlive() ) )
                     .GetOrElse( false );
    }

    /// <summary>
    /// Wraps a callback that produces no follow-ups so it fits the list, by returning an empty list
    /// after running it.
    /// </summary>
    public void AddOnActionAfterForAction( Action<ActionResult> onActionAfter )
    {
        AddOnActionAfter( r =>
        {
            onActionAfter( r );
            return new List<BattleMonsterAction>();
        } );
    }

    public void AddOnActionAfter( Func<ActionResult, List<BattleMonsterAction>> onActionAfter )
    {
        this.onActionAfter.Add( onActionAfter );
    }

    public void SetSelfTeam( BattleObject selfTeam )
    {
        this.selfTeam = new Some<BattleObject>( selfTeam );
    }

    public void SetOtherTeam( BattleObject otherTeam )
    {
        this.otherTeam = new Some<BattleObject>( otherTeam );
    }

    public static BattleMonsterAction Create()
    {
        return new BattleMonsterAction();
    }

    /// <summary>
    /// Calls every registered callback with the same result and joins their returned lists into a
    /// single list of follow-up actions.
    /// </summary>
    public List<BattleMonsterAction> OnActionAfter( ActionResult result )
    {
        var multi = onActionAfter
            .Map( f => f( result ) )
            .Flatten();

        return multi;
    }

    public void SetAdditional( Boolean additional )
    {
        isAdditional = additional;
    }

    public void SetWarning( Boolean isWarning )
    {
        this.isWarning = isWarning;
    }

    public void SetThroughValidate( Boolean isThroughValidate )
    {
        this.isThroughValidate = isThroughValidate;
    }

    /// <summary>
    /// Also sets the flag, because the amount alone cannot show whether fixed damage was requested.
    /// </summary>
    public void SetFixedDamage( Int64 damage )
    {
        fixedDamage = damage;
        isFixedDamage = true;
    }

    /// <summary>
    /// Returns 0 when SetFixedDamage was never called, so check IsFixedDamage first.
    /// </summary>
    public Int64 GetFixedDamage()
    {
        return fixedDamage;
    }
}
}
