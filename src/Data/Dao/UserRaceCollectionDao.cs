/*
 * Records the highest love level reached for each race. There is one entry per race, created on
 * first registration and only ever raised afterwards.
 */
namespace Selririx.Moefan.Data.Dao
{
	using System;
	using System.Collections.Generic;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;

	public class UserRaceCollectionDao : DaoListBase<UserRaceCollection>
	{
		public UserRaceCollectionDao() : base("UserRaceCollection.dat")
		{
		}

		public Option<UserRaceCollection> FindByRace (string race)
		{
			return Find(c => c.race == race);
		}

		/// <summary>
		/// Finds the first entry for the race. If the new level is higher, it updates that entry in
		/// the loaded list and saves, so a stored 3 becomes 5. A lower or equal level writes
		/// nothing. An unknown race gets a new entry through `Add`.
		/// </summary>
		public void RegisterMaxLoveLevel (String race, int maxLoveLevel)
		{
			List<UserRaceCollection> collections = SelectAll();
			
			UserRaceCollection foundCollection = null;
			for (int i = 0; i < collections.Count; i++) {
				UserRaceCollection collection = collections [i];
				if (collection.race == race) {
					foundCollection = collection;
					break;
				}
			}
			
			if (foundCollection != null) {
				if (maxLoveLevel > foundCollection.maxLoveLevel) {
					foundCollection.maxLoveLevel = maxLoveLevel;
					this.Save(collections);
				}
			} else {
				foundCollection = new UserRaceCollection();
				foundCollection.race = race;
				foundCollection.maxLoveLevel = maxLoveLevel;
				this.Add(foundCollection);
			}
		}
	}
}
