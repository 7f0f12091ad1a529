/*
 * Binds a single InquiredNewerNotice record to the InquiredNewerNotice.dat store, adding no
 * queries.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;


namespace Selririx.Moefan.Data.Dao
{
	public class InquiredNewerNoticeDao : DaoBase<InquiredNewerNotice>
	{
		public InquiredNewerNoticeDao() : base("InquiredNewerNotice.dat") {}
	}

}
