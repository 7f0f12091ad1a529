/*
 * Holds the id of a quest continue transaction.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class QuestContinueTransaction
	{
		public long transactionId;
	}
}
