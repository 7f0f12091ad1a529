/*
 * Kitchen state with level data and cooking spaces; nextLevel is exposed as an Option, None when
 * null.
 */
using System;
using System.Collections.Generic;

using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class UserKitchen
    {
        public long id;
        public long userId;
        public int level;
        public long exp;
        public KitchenLevel currentLevel;
        public KitchenLevel nextLevel;
        public List<UserKitchenSpace> spaces;
		public bool alreadyCooked;
		public long tutorialCookingRecipeId;

        public Option<KitchenLevel> NextLevel { get { return nextLevel == null ? (Option<KitchenLevel>)new None<KitchenLevel>() : new Some<KitchenLevel>(nextLevel); } }
		
		public bool IsCookingCompletedAtLeastOne()
		{
			// True once any space holding a recipe (id above 0) is past its expiry by the local
			// clock; an empty list gives false, and a null spaces list throws.
			foreach (var space in spaces)
			{
				if (space.cookingRecipeId > 0 && DateTime.Now > space.ExpiryTime() )
				{
					return true;
				}
			}
			return false;
		}
    }
}
