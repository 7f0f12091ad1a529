/*
 * Account storage bound to Account.dat through DaoBase; request code reads the access token and
 * resource version through it.
 */
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Data.Dao
{
  public class AccountDao : DaoBase<Models.Entities.Account>
  {
    public AccountDao() : base("Account.dat")
    {
    }
  }
}
