/*
 * Loads the stored sub-tutorial status, or returns a fresh default instance when Exists reports
 * nothing stored.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{

	public class SubTutorialStatusDao : DaoBase<SubTutorialStatus>
	{
		public SubTutorialStatusDao() : base("SubTutorialStatus.dat")	{}

		
		public SubTutorialStatus LoadOrNew()
		{
			return Exists() ? LoadOrException() : new SubTutorialStatus();
		}
	}
}
