/*
 * Collects the battle objects that can accept extra statuses: the player team first, then its
 * monsters, then anything added later. Initialize creates the list and must run before either Add
 * method.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Managers.Battle
{
    public class ExtraStatusManager : SelririxMonoBehaviour
    {
        private List<ExtraStatusAcceptable> extraStatusAcceptableList;

        public void Initialize(PlayerMonsterTeam playerTeam)
        {
            extraStatusAcceptableList = new List<ExtraStatusAcceptable>();
            extraStatusAcceptableList.Add(playerTeam);
            extraStatusAcceptableList.AddRange(playerTeam.GetMonsters().ToArray());
        }

        public void AddExtraStatusAcceptable(ExtraStatusAcceptable e)
        {
            extraStatusAcceptableList.Add(e);
        }

        /// <summary>
        /// Accepts a list of any concrete implementing type and appends all of its items in order.
        /// </summary>
        public void AddExtraStatusAcceptables<T>(List<T> e) where T : class, ExtraStatusAcceptable
        {
            extraStatusAcceptableList.AddRange(e.ToArray());
        }

        public void Progress()
        {
        }

    }
}
