/*
 * Runs account tasks against the server: nickname checks, account creation, nickname change, plain
 * login and taking over an account by id and password. Each network method builds an API request,
 * attaches a loading-indicator handler with a success delegate and a failure delegate, and sends
 * it. Results reach callers only through the onSuccess and onFailure callbacks. ValidateNickname
 * runs first, so invalid names never reach the server. GetErrorString turns any AccountError into
 * display text.
 */
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;

namespace Selririx.Moefan.Services
{
	public class AccountService
	{
		/// <summary>
		/// None means success; the other values pick failure messages in GetErrorString.
		/// </summary>
		public enum AccountError
		{
			EmptyNickname,
			LengthShortage,
			LengthOver,
			NGWord,
			InvalidGrant,
			NoAgreement,
			Error,
			None
		}
		
		private AccountDao accountDao;
		
		private TutorialReportStatusDao tutorialReportStatusDao;
		
		private BackupAccountDao backupAccountDao;
		
		private UserMissionConfigDao userMissionConfigDao;
		
		public AccountService(AccountDao accountDao, TutorialReportStatusDao tutorialReportStatusDao, BackupAccountDao backupAccountDao, UserMissionConfigDao userMissionConfigDao)
		{
			this.accountDao = accountDao;
			this.tutorialReportStatusDao = tutorialReportStatusDao;
			this.backupAccountDao = backupAccountDao;
			this.userMissionConfigDao = userMissionConfigDao;
		}
		
		public bool ExistDownloadResource()
		{
			// True only when an account is stored and its resourceVersion is above zero. A stored
			// account at version 0 counts as not downloaded.
			Option<Account> option = this.accountDao.Load();
			return option.IsDefined() && option.Get().resourceVersion > 0L;
		}
		
		public bool Exists()
		{
			return this.accountDao.Load().IsDefined();
		}
		
		public bool ExistsBackup()
		{
			return this.backupAccountDao.Load().IsDefined();
		}
		
		public void TakeOver(string id, string password, Action onSuccess, Action<AccountService.AccountError> onFailure)
		{
			LoginApi loginApi = new LoginApi(id, password);
			loginApi.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<Auth>(delegate(ApiRequest<Auth> r)
			{
				// Runs after login succeeds. The current stored account is copied to the backup
				// store and mission settings are cleared, and only then is onSuccess invoked.
				Account entryOrException = this.accountDao.LoadOrException(null);
				this.backupAccountDao.Backup(entryOrException);
				this.userMissionConfigDao.Delete();
				onSuccess();
				// Runs after onSuccess returns, so code inside onSuccess still sees the earlier
				// tutorial report status.
				this.tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.End);
			}, delegate(ApiRequest<Auth> l)
			{
				// Returns false for an invalid_grant error and true for any other; the failure
				// callback fires in both cases.
				bool result;
				if (l.GetApiResponse().Error == "invalid_grant")
				{
					onFailure(AccountService.AccountError.InvalidGrant);
					result = false;
				}
				else
				{
					onFailure(AccountService.AccountError.Error);
					result = true;
				}
				return result;
			}, null);
			loginApi.Send();
		}
		
		public AccountService.AccountError ValidateNickname(string nickname)
		{
			// Checks run in order, so an empty string reports EmptyNickname rather than
			// LengthShortage.
			AccountService.AccountError result;
			// nickname must not be null, since Length is read directly. Length counts UTF-16 code
			// units, so a character outside the Basic Multilingual Plane counts as two.
			if (nickname.Length == 0)
			{
				result = AccountService.AccountError.EmptyNickname;
			}
			else if (nickname.Length < GlobalSetting.NickNameMinLength)
			{
				result = AccountService.AccountError.LengthShortage;
			}
			else if (nickname.Length > GlobalSetting.NickNameMaxLength)
			{
				result = AccountService.AccountError.LengthOver;
			}
			else
			{
				result = AccountService.AccountError.None;
			}
			return result;
		}
		
		public void Login(Action onSuccess, Action onFailure)
		{
			// Sends the login request with no credentials; any failure calls onFailure and returns
			// true.
			LoginApi loginApi = new LoginApi();
			loginApi.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<Auth>(delegate(ApiRequest<Auth> successRequet)
			{
				onSuccess();
			}, delegate(ApiRequest<Auth> failed)
			{
				onFailure();
				return true;
			}, null);
			loginApi.Send();
		}
		
		public void CreateAccount(string nickname, Action onSuccess, Action<AccountService.AccountError> onFailure)
		{
			// Invalid names fail through onFailure at once, before any request is built.
			AccountService.AccountError accountError = this.ValidateNickname(nickname);
			AccountService.AccountError accountError2 = accountError;
			if (accountError2 == AccountService.AccountError.None)
			{
				UserCreateApiRequest userCreateApiRequest = new UserCreateApiRequest(nickname);
				userCreateApiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<Account>>(delegate(ApiRequest<ApiDataSimple<Account>> r)
				{
					// The created account is saved locally and backed up, analytics get its id and
					// level 1, and onSuccess runs last.
					Account entry = r.GetApiResponse().Data.entry;
					this.accountDao.Save(entry);
					this.backupAccountDao.Backup(entry);
					ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetUserId(entry.id);
					ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetUserLevel(1);
					onSuccess();
				}, delegate(ApiRequest<ApiDataSimple<Account>> r)
				{
					bool result;
					// An NG-word rejection reports NGWord and returns false; any other error
					// reports Error and returns true.
					if (r.GetApiResponse().Error == UserCreateApiRequest.ErrorCodeNgWord)
					{
						onFailure(AccountService.AccountError.NGWord);
						result = false;
					}
					else
					{
						onFailure(AccountService.AccountError.Error);
						result = true;
					}
					return result;
				}, null);
				userCreateApiRequest.Send();
			}
			else
			{
				onFailure(accountError);
			}
		}
		
		public void ChangeNickname(string nickname, Action onSuccess, Action<AccountService.AccountError> onFailure)
		{
			AccountService.AccountError accountError = this.ValidateNickname(nickname);
			AccountService.AccountError accountError2 = accountError;
			if (accountError2 == AccountService.AccountError.None)
			{
				UserNicknameChangeApiRequest userNicknameChangeApiRequest = new UserNicknameChangeApiRequest(nickname);
				userNicknameChangeApiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(delegate(ApiRequest<ApiDataSimple<User>> r)
				{
					// The server's updated User replaces the cached user data before onSuccess
					// runs.
					ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(r.GetApiResponse().Data.entry);
					onSuccess();
				}, delegate(ApiRequest<ApiDataSimple<User>> r)
				{
					bool result;
					if (r.GetApiResponse().Error == UserNicknameChangeApiRequest.ErrorCodeNgWord)
					{
						onFailure(AccountService.AccountError.NGWord);
						result = false;
					}
					else
					{
						onFailure(AccountService.AccountError.Error);
						result = true;
					}
					return result;
				}, null);
				userNicknameChangeApiRequest.Send();
			}
			else
			{
				onFailure(accountError);
			}
		}
		
		public string GetErrorString(AccountService.AccountError error)
		{
			// Each case appends its message plus a newline; NGWord adds two lines.
			string text = string.Empty;
			AccountService.AccountError accountError = error;
			switch (accountError)
			{
			case AccountService.AccountError.EmptyNickname:
				text += StringExtensions.Formats("{0}\n", new object[]
				{
					"ニックネームが入力されていません。"
				});
				break;
			case AccountService.AccountError.LengthShortage:
				text += StringExtensions.Formats("{0}\n", new object[]
				{
					"ニックネームは2文字以上必要です。"
				});
				break;
			case AccountService.AccountError.LengthOver:
				text += StringExtensions.Formats("{0}\n", new object[]
				{
					"ニックネームは最大10文字です。"
				});
				break;
			case AccountService.AccountError.NGWord:
				text += StringExtensions.Formats("{0}\n", new object[]
				{
					"ニックネームに使用できない文字が含まれております。"
				});
				text += StringExtensions.Formats("{0}\n", new object[]
				{
					"入力された内容をご確認ください。"
				});
				break;
			// Error and NoAgreement each add one line. InvalidGrant and None add nothing, so they
			// return an empty string.
			default:
				if (accountError != AccountService.AccountError.Error)
				{
					if (accountError == AccountService.AccountError.NoAgreement)
					{
						text += StringExtensions.Formats("{0}\n", new object[]
						{
							"利用規約をご確認ください。"
						});
					}
				}
				else
				{
					text += StringExtensions.Formats("{0}\n", new object[]
					{
						"エラーが発生しました。もう一度お試しください。"
					});
				}
				break;
			}
			return text;
		}
	}
}
