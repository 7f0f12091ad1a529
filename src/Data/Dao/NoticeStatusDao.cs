/*
 * Loads the NoticeStatus record, or returns a new unsaved one when none is stored.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data.Dao
{
	public class NoticeStatusDao : DaoBase<NoticeStatus>
	{
		public NoticeStatusDao() : base("NoticeStatus.dat") {}

		public NoticeStatus LoadOrNew()
		{
			return Load().GetOrElse(new NoticeStatus());
		}
	}
}
