/*
 * Stores AlbumInfo through DaoBase under the file name AlbumInfoDao.dat and adds no behaviour of
 * its own.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Data.Dao
{
	public class AlbumInfoDao : DaoBase<AlbumInfo>
	{
		public AlbumInfoDao() : base("AlbumInfoDao.dat")
		{
		}

	}
}
