/*
 * Keeps the player's currency items as one persisted list and folds newly obtained amounts into
 * it. Each save method loads the whole list with SelectAll, adds each incoming count to the entry
 * with the same id or appends a new entry, then writes the whole list back once with Save.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using UniRx;

namespace Selririx.Moefan.Data.Dao
{
	
	public class OwnedCurrencyItemDao : DaoListBase<OwnedCurrencyItem>
	{
		public OwnedCurrencyItemDao() : base("OwnedCurrencyItem.dat"){}
		
		/// <summary>
		/// Only results whose status is Receive and whose present is a currency item are applied;
		/// the others are skipped, but the list is still saved.
		/// </summary>
		public void SavebyUserPresentReceiveResult(List<UserPresentReceiveResult.Result> results)
		{
			var ownedCurrencyItems = SelectAll();
			foreach (var result in results)
			{
				if (result.GetStatus() == UserPresentReceiveResult.Result.Status.Receive
				 && result.userPresent.GetItemKind() == Item.Kind.CurrencyItem)
				{
					// The match is by id only, and the found entry is updated in place inside the
					// loaded list. For example, an owned count of 5 plus presents of 3 and 2 for
					// that id gives 10.
					var ownedCurrencyItem = ownedCurrencyItems.Find(l => l.id == result.userPresent.itemId);

					if (ownedCurrencyItem != null)
					{
						ownedCurrencyItem.itemCount += result.userPresent.itemCount;
					}
					else
					{
						ownedCurrencyItem = new OwnedCurrencyItem();
						ownedCurrencyItem.id = result.userPresent.itemId;
						ownedCurrencyItem.itemCount = result.userPresent.itemCount;
						ownedCurrencyItem.name = result.userPresent.name;
						// A present carries no description, so a new entry starts with an empty
						// one.
						ownedCurrencyItem.description = string.Empty;
						ownedCurrencyItems.Add(ownedCurrencyItem);
					}
				}
			}

			Save(ownedCurrencyItems);
		}
		
		/// <summary>
		/// Wraps the single item in a list so that it goes through the same merge path.
		/// </summary>
		public void SaveByGotCurrencyItem(GotCurrencyItem gotCurrencyItem)
		{
			var gotCurrencyItems = new List<GotCurrencyItem>();
			gotCurrencyItems.Add(gotCurrencyItem);

			SaveByGotCurrencyItems(gotCurrencyItems);
		}

		public void SaveByGotCurrencyItems(List<GotCurrencyItem> gotCurrencyItems)
		{
			var ownedCurrencyItems = SelectAll();
			foreach (var gotCurrencyItem in gotCurrencyItems)
			{
				var ownedCurrencyItem = ownedCurrencyItems.Find(l => l.id == gotCurrencyItem.id);

				if (ownedCurrencyItem != null)
				{
					ownedCurrencyItem.itemCount += gotCurrencyItem.itemCount;
				}
				else
				{
					ownedCurrencyItem = new OwnedCurrencyItem();
					ownedCurrencyItem.id = gotCurrencyItem.id;
					ownedCurrencyItem.itemCount = gotCurrencyItem.itemCount;
					ownedCurrencyItem.name = gotCurrencyItem.name;
					ownedCurrencyItem.description = gotCurrencyItem.description;
					ownedCurrencyItems.Add(ownedCurrencyItem);
				}
			}

			Save(ownedCurrencyItems);
		}
	}
}
