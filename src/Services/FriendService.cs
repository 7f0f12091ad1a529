/*
 * Keeps local stores of four friend-related lists in step with the server: recommended users,
 * received petitions, sent petitions and friends. Each Update method fetches one whole list, saves
 * it into its DAO and records the time through MarkUpdate, and IsUpdated reads that time back so a
 * caller can skip a refetch within the same clock hour. The action methods (send, cancel, approve,
 * refuse, remove) each send one request and then patch the affected DAOs locally instead of
 * refetching. Approve and remove also reserve a mission update. All results arrive asynchronously
 * through the callbacks passed in.
 */
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Services
{
	/// <summary>
	/// FriendService.
	/// </summary>
	public class FriendService
	{
		/// <summary>
		/// FriendDataListKind.
		/// </summary>
		public enum FriendDataListKind
		{
			/// <summary>推薦フレンド.</summary>
			RecommendFriend,
			/// <summary>受信フレンド申請.</summary>
			RecievedPetition,
			/// <summary>送信フレンド申請.</summary>
			SentPetition,
			/// <summary>フレンド.</summary>
			Friend
		}

		/// <summary>
		/// UserRecommendFriendDao.
		/// </summary>
		private UserRecommendFriendDao userRecommendFriendDao;
		/// <summary>
		/// UserFriendReceivedPetitionDao.
		/// </summary>
		private UserFriendReceivedPetitionDao userFriendReceivedPetitionDao;
		/// <summary>
		/// UserFriendSentPetitionDao.
		/// </summary>
		private UserFriendSentPetitionDao userFriendSentPetitionDao;
		/// <summary>
		/// UserFriendDao.
		/// </summary>
		private UserFriendDao userFriendDao;
		/// <summary>
		/// MissionReadService.
		/// </summary>
		private MissionReadService missionReadService;

		/// <summary>
		/// Initializes a new instance of the <see cref="FriendService"/> class.
		/// </summary>
		/// <param name="userFriendDao">UserFriendDao.</param>
		/// <param name="userRecommendFriendDao">UserRecommendFriendDao.</param>
		/// <param name="userFriendSentPetitionDao">UserFriendSentPetitionDao.</param>
		/// <param name="userFriendReceivedPetitionDao">UserFriendReceivedPetitionDao.</param>
		/// <param name="missionReadService">MissionReadService.</param>
		public FriendService(UserFriendDao userFriendDao,
			UserRecommendFriendDao userRecommendFriendDao,
			UserFriendSentPetitionDao userFriendSentPetitionDao,
			UserFriendReceivedPetitionDao userFriendReceivedPetitionDao,
			MissionReadService missionReadService)
		{
			// Stores the injected DAOs and mission service without null checks, so a missing one
			// fails only later, inside a response callback.
			this.userFriendDao = userFriendDao;
			this.userRecommendFriendDao = userRecommendFriendDao;
			this.userFriendSentPetitionDao = userFriendSentPetitionDao;
			this.userFriendReceivedPetitionDao = userFriendReceivedPetitionDao;
			this.missionReadService = missionReadService;
		}

		/// <summary>
		/// 推薦フレンド情報更新.
		/// </summary>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		/// <param name="needIndicator">インジケータ要否.</param>
		public void UpdateRecommendFriend(Action onSuccess, Action onFailure = null, bool needIndicator = true)
		{
			// needIndicator is read again in the last handler callback, so the indicator is hidden
			// only when this call showed it.
			if (needIndicator)
			{
				GlobalMenuManager.Instance.ShowLoadIndicator();
			};
			UserRecommendFriendListApiRequest request = new UserRecommendFriendListApiRequest();
			// The success lambda saves the received entries, stamps the recommend-list time, then
			// calls onSuccess. onSuccess is called without a null check, unlike onFailure.
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<SimpleUser>>((res) => {
				ApiDataList<SimpleUser> data = res.GetApiResponse().Data;
				this.userRecommendFriendDao.Save(data.entry);
				this.MarkUpdate(FriendDataListKind.RecommendFriend);
				onSuccess();
				return;
			}, (res) => {
				// onFailure is optional. This failure lambda does not hide the indicator itself;
				// hiding is left to the last callback, unlike the other three Update methods.
				if (onFailure != null)
				{
					onFailure();
				}
				return true;
			}, null, ()=>{
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				return;
			});
			request.Send();
		}

		/// <summary>
		/// 受信フレンド申請情報更新.
		/// </summary>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		/// <param name="needIndicator">インジケータ要否.</param>
		public void UpdateRecievedPetition(Action onSuccess, Action onFailure = null, bool needIndicator = true)
		{
			if (needIndicator)
			{
				GlobalMenuManager.Instance.ShowLoadIndicator();
			};
			UserFriendReceivedPetitionListApiRequest request = new UserFriendReceivedPetitionListApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFriendReceivedPetition>>((res) => {
				// Delegates to the public overload below, so a response obtained elsewhere is
				// stored and stamped the same way.
				UpdateRecievedPetition(res.GetApiResponse());
				onSuccess();
				return;
			}, (res) => {
				// Hides the indicator before onFailure runs, so a failure callback that opens its
				// own UI does not sit under the loading indicator.
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				if (onFailure != null)
				{
					onFailure();
				}
				return true;
			}, null, ()=>{
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				return;
			});
			request.Send();
		}

		/// <summary>
		/// Updates the recieved petition.
		/// </summary>
		/// <param name="response">Response.</param>
		public void UpdateRecievedPetition(ApiResponse<ApiDataList<UserFriendReceivedPetition>> response)
		{
			// Saves the entries and stamps the received-petition time, with no indicator or
			// callbacks. response.Data must be non-null.
			ApiDataList<UserFriendReceivedPetition> data = response.Data;
			this.userFriendReceivedPetitionDao.Save(data.entry);
			this.MarkUpdate(FriendDataListKind.RecievedPetition);
		}

		/// <summary>
		/// 送信フレンド申請情報更新.
		/// </summary>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		/// <param name="needIndicator">インジケータ要否.</param>
		public void UpdateSentPetition(Action onSuccess, Action onFailure = null, bool needIndicator = true)
		{
			if (needIndicator)
			{
				GlobalMenuManager.Instance.ShowLoadIndicator();
			};
			// Same flow as the received-petition update, but writes to the sent-petition DAO and
			// stamps SentPetition.
			UserFriendSentPetitionListApiRequest request = new UserFriendSentPetitionListApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFriendSentPetition>>((res) => {
				ApiDataList<UserFriendSentPetition> data = res.GetApiResponse().Data;
				this.userFriendSentPetitionDao.Save(data.entry);
				this.MarkUpdate(FriendDataListKind.SentPetition);
				onSuccess();
				return;
			}, (res) => {
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				if (onFailure != null)
				{
					onFailure();
				}
				return true;
			}, null, ()=>{
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				return;
			});
			request.Send();
		}

		/// <summary>
		/// フレンドリスト情報更新.
		/// </summary>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		/// <param name="needIndicator">インジケータ要否.</param>
		public void UpdateFriend(Action onSuccess, Action onFailure = null, bool needIndicator = true)
		{
			if (needIndicator)
			{
				GlobalMenuManager.Instance.ShowLoadIndicator();
			};
			// Same flow again for the friend list, stamping Friend on success.
			UserFriendListApiRequest request = new UserFriendListApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserFriend>>((res) => {
				ApiDataList<UserFriend> data = res.GetApiResponse().Data;
				this.userFriendDao.Save(data.entry);
				this.MarkUpdate(FriendDataListKind.Friend);
				onSuccess();
				return;
			}, (res) => {
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				if (onFailure != null)
				{
					onFailure();
				}
				return true;
			}, null, ()=>{
				if (needIndicator)
				{
					GlobalMenuManager.Instance.HideLoadIndicator();
				}
				return;
			});
			request.Send();
		} 


		/// <summary>
		/// Sends the petition.
		/// </summary>
		/// <param name="targetUserId">Target user identifier.</param>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		public void SendPetition(long targetUserId, Action<UserFriendSentPetition> onSuccess, Func<string, bool> onFailure)
		{
			// Uses the loading-indicator handler, so there is no needIndicator switch here. None
			// of the action methods call MarkUpdate, so they leave the times read by IsUpdated
			// unchanged.
			UserFriendPetitionSendApiRequest request = new UserFriendPetitionSendApiRequest(targetUserId);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendSentPetition>>((res) => {
				ApiDataSimple<UserFriendSentPetition> data = res.GetApiResponse().Data;
				UserFriendSentPetition petition = data.entry;
				// Adds the new petition to the sent list and removes its target from the
				// recommendations, so the same user is not suggested again.
				this.userFriendSentPetitionDao.Add(petition);
				this.userRecommendFriendDao.DeleteByUserId(petition.user.id);
				onSuccess(petition);
				return;
			}, (res) => {
				// The server's error string goes to onFailure, and its boolean result becomes the
				// failure handler's return value.
				string error = res.GetApiResponse().Error;
				return onFailure(error);
			});
			request.Send();
		}

		/// <summary>
		/// Cancel the specified petition.
		/// </summary>
		/// <param name="petition">Petition.</param>
		/// <param name="onSuccess">On success.</param>
		public void Cancel(UserFriendSentPetition petition, Action<UserFriendSentPetition> onSuccess)
		{
			// The cancel request is keyed by the target user's id, not the petition id; the local
			// delete on success uses the petition id returned by the server.
			UserFriendPetitionCancelApiRequest request = new UserFriendPetitionCancelApiRequest(petition.user.id);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendSentPetition>>((res) => {
				ApiDataSimple<UserFriendSentPetition> data = res.GetApiResponse().Data;
				UserFriendSentPetition cancelledPetition = data.entry;
				this.userFriendSentPetitionDao.DeleteById(cancelledPetition.id);
				onSuccess(cancelledPetition);
				return;
			}, (res) => {
				string error = res.GetApiResponse().Error;
				// A not-found error means the petition no longer exists on the server. The local
				// copy is deleted by the caller's petition id, onSuccess gets the original
				// petition, and false is returned. Any other error returns true and calls no
				// callback, since Cancel takes no failure callback.
				if (error == UserFriendPetitionCancelApiRequest.ErrorCodePetitionNotFound)
				{
					this.userFriendSentPetitionDao.DeleteById(petition.id);
					onSuccess(petition);
					return false;
				} 
				else
				{
					return true;
				}
			});
			request.Send();
		}

		/// <summary>
		/// Sends the applove.
		/// </summary>
		/// <param name="petition">Petition.</param>
		/// <param name="onSuccess">On success.</param>
		/// <param name="onFailure">On failure.</param>
		public void SendApplove(UserFriendReceivedPetition petition, Action<UserFriend> onSuccess, Func<string, bool> onFailure)
		{
			UserFriendPetitionApploveApiRequest request = new UserFriendPetitionApploveApiRequest(petition.user.id);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendPetitionApploveResult>>((res) => {
				ApiDataSimple<UserFriendPetitionApploveResult> data = res.GetApiResponse().Data;
				UserFriendPetitionApploveResult approveResult = data.entry;
				// The mission update is reserved before the local lists change. Removing a friend
				// does the same.
				this.missionReadService.ReserveUpdate();
				// Moves the user from received petitions to friends: deletes the petition by the
				// approved id the server returned, then adds the returned friend.
				this.userFriendReceivedPetitionDao.DeleteById(approveResult.approvedPetition.id);
				this.userFriendDao.Add(approveResult.friend);
				onSuccess(approveResult.friend);
				return;
			}, (res) => {
				string error = res.GetApiResponse().Error;
				// On not-found the stale local petition is dropped, but unlike Cancel and
				// SendRefuse, onFailure still runs with the error rather than onSuccess.
				if (error == UserFriendPetitionApploveApiRequest.ErrorCodePetitionNotFound)
				{
					this.userFriendReceivedPetitionDao.DeleteById(petition.id);
				}
				return onFailure(error);
			});
			request.Send();
		}

		/// <summary>
		/// Sends the refuse.
		/// </summary>
		/// <param name="petition">Petition.</param>
		/// <param name="onSuccess">On success.</param>
		public void SendRefuse(UserFriendReceivedPetition petition, Action<UserFriendReceivedPetition> onSuccess)
		{
			UserFriendPetitionRefuseApiRequest request = new UserFriendPetitionRefuseApiRequest(petition.user.id);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendReceivedPetition>>((res) => {
				ApiDataSimple<UserFriendReceivedPetition> data = res.GetApiResponse().Data;
				UserFriendReceivedPetition refusedPetition = data.entry;
				this.userFriendReceivedPetitionDao.DeleteById(refusedPetition.id);
				onSuccess(refusedPetition);
				return;
			}, (res) => {
				string error = res.GetApiResponse().Error;
				// Same not-found handling as Cancel: the local petition is deleted, onSuccess runs
				// with the caller's petition, and false is returned.
				if (error == UserFriendPetitionRefuseApiRequest.ErrorCodePetitionNotFound)
				{
					this.userFriendReceivedPetitionDao.DeleteById(petition.id);
					onSuccess(petition);
					return false;
				} 
				else
				{
					return true;
				}
			});
			request.Send();
		}

		/// <summary>
		/// Sends the refuses.
		/// </summary>
		/// <param name="petitions">Petitions.</param>
		/// <param name="onSuccess">On success.</param>
		public void SendRefuses(List<UserFriendReceivedPetition> petitions, Action<UserFriendPetitionRefuseResult> onSuccess)
		{
			// Sends one batch request; each petition's user id is passed through Wrap before being
			// sent.
			UserFriendPetitionRefusesApiRequest request = new UserFriendPetitionRefusesApiRequest(petitions.Map(p => p.user.id.Wrap()));
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendPetitionRefuseResult>>((res) => {
				ApiDataSimple<UserFriendPetitionRefuseResult> data = res.GetApiResponse().Data;
				UserFriendPetitionRefuseResult refuseResult = data.entry;
				List<UserFriendPetitionRefuseDetail> resultDetails = refuseResult.resultDetails;
				// Every result detail leads to a local delete when a match exists. A succeeded
				// detail deletes by the petition id the server returned. A failed detail looks up
				// the caller's petition whose user id equals targetUserId and deletes that
				// instead. For example, with petitions from users 5 and 9 and a failed detail for
				// 9, the petition from user 9 is found in the list and deleted; a target with no
				// match changes nothing.
				foreach (UserFriendPetitionRefuseDetail resultDetail in resultDetails)
				{
					if (resultDetail.isSucceeded)
					{
						this.userFriendReceivedPetitionDao.DeleteById(resultDetail.userFriendPetition.id);
					} 
					else
					{
						petitions.FindOption(petition => petition.user.id == resultDetail.targetUserId).ForEach(petition => {
							this.userFriendReceivedPetitionDao.DeleteById(petition.id);
						});
					}
				}
				// onSuccess receives the whole result, including failed details, so the caller can
				// report them.
				onSuccess(refuseResult);
				return;
			}, (res) => {
				// A request-level failure leaves the DAO untouched and calls no callback.
				return true;
			});
			request.Send();
		}

		/// <summary>
		/// Sends the remove.
		/// </summary>
		/// <param name="friend">Friend.</param>
		/// <param name="onSuccess">On success.</param>
		public void SendRemove(UserFriend friend, Action<UserFriend> onSuccess)
		{
			UserFriendRemoveApiRequest request = new UserFriendRemoveApiRequest(friend.user.id);
			request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriend>>((res) => {
				ApiDataSimple<UserFriend> data = res.GetApiResponse().Data;
				UserFriend removedFriend = data.entry;
				// Removing a friend changes friend-dependent state, so the mission update is
				// reserved as in SendApplove.
				this.missionReadService.ReserveUpdate();
				this.userFriendDao.DeleteById(removedFriend.id);
				onSuccess(removedFriend);
				return;
			}, (res) => {
				string error = res.GetApiResponse().Error;
				// Not-found is handled like Cancel: the local friend is deleted by the caller's
				// friend id, onSuccess gets the original friend, and false is returned.
				if (error == UserFriendRemoveApiRequest.ErrorCodeFriendNotFound)
				{
					this.userFriendDao.DeleteById(friend.id);
					onSuccess(friend);
					return false;
				} 
				else
				{
					return true;
				}
			});
			request.Send();
		}

		/// <summary>
		/// 更新日時の記録.
		/// </summary>
		/// <param name="kind">FriendDataListKind.</param>
		private void MarkUpdate(FriendDataListKind kind)
		{
			// Each kind maps to its own storage key and stores DateTime.Now in local time. A value
			// outside the four enum members throws.
			switch (kind)
			{
				case FriendDataListKind.RecommendFriend:
					ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.UpdateRecommendFriend, DateTime.Now);
					break;
				case FriendDataListKind.RecievedPetition:
					ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.UpdateRecievedPetition, DateTime.Now);
					break;
				case FriendDataListKind.SentPetition:
					ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.UpdateSentPetition, DateTime.Now);
					break;
				case FriendDataListKind.Friend:
					ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.UpdateFriend, DateTime.Now);
					break;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// 同時間帯に更新済みかどうか.
		/// </summary>
		/// <returns><c>true</c>, if updated was ised, <c>false</c> otherwise.</returns>
		/// <param name="kind">FriendDataListKind.</param>
		public bool IsUpdated(FriendDataListKind kind)
		{
			// Starts as None so that a kind with nothing stored yields false; each case overwrites
			// it with whatever was loaded.
			Option<DateTime> lastUpdateDate = new None<DateTime>();
			switch (kind)
			{
				case FriendDataListKind.RecommendFriend:
					lastUpdateDate = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.UpdateRecommendFriend);
					break;
				case FriendDataListKind.RecievedPetition:
					lastUpdateDate = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.UpdateRecievedPetition);
					break;
				case FriendDataListKind.SentPetition:
					lastUpdateDate = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.UpdateSentPetition);
					break;
				case FriendDataListKind.Friend:
					lastUpdateDate = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(MemoryStorageManager.StorageKey.UpdateFriend);
					break;
				default:
					throw new InvalidOperationException();
			}
			if (lastUpdateDate.IsDefined())
			{
				DateTime time = lastUpdateDate.Get();
				DateTime now = DateTime.Now;
				// Compares the calendar date and clock hour, not elapsed time. A stamp at 10:01
				// checked at 10:58 gives true, while a stamp at 10:59 checked at 11:00 gives false
				// even though only a minute has passed.
				if (time.Date == now.Date && time.Hour == now.Hour)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			// No stored time means the list was never fetched, so it counts as not updated.
			return false;
		}
	}
}
