/*
 * Each server call for tutorial, friend, present, inventory and user-setting endpoints is built as
 * its own small request class. Each constructor fills three inherited fields: uri from
 * GlobalSetting.Api.HostWithPath, method from ApiRequestHttpMethod, and any form parameters. Each
 * class also overrides GetApiSuccessStatusCodes to return the statuses it accepts. The generic
 * arguments pair a parser, JsonParser or MessagePackParser, with the payload type it yields:
 * ApiDataSimple for one entry or ApiDataList for many. Some classes expose error-code string
 * constants, and a few pair them with Japanese display messages.
 */
namespace Selririx.Moefan.Data.Api
{
	using System.Collections.Generic;
	using BestHTTP;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	using JsonFx.Json;

    /// <summary>
    /// Marks the tutorial finished with a bodyless Put to the current user's resource, and reads
    /// the updated User back from JSON.
    /// </summary>
    public class TutorialFinishApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>> {
		public TutorialFinishApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/finish_tutorial");
			this.method = ApiRequestHttpMethod.Put;
		}

		/// <summary>
		/// Only 201 is listed, so a 200 reply is not among this request's accepted statuses. Every
		/// Put request in this file lists only 201 in the same way.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}

    /// <summary>
    /// Commits a tutorial gacha result, sending the chosen monster ids and the token, and decodes a
    /// GachaDrawResult from MessagePack.
    /// </summary>
    public class TutorialGachaCommitApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<GachaDrawResult>>, ApiDataSimple<GachaDrawResult>> {
        public TutorialGachaCommitApiRequest (long gachaId, List<long> monsterIds, string token) {
            this.uri = GlobalSetting.Api.HostWithPath("gachas/tutorial/{0}/commit".Formats(gachaId));
            this.method = ApiRequestHttpMethod.Post;
            // Lists go out as indexed form fields, one per element in list order: ids [7, 9]
            // become monsterIds[0]=7 and monsterIds[1]=9. An empty list adds no monsterIds field
            // at all, so only the token is sent.
            for (int idx = 0 ; idx < monsterIds.Count ; ++idx) {
                long monsterId = monsterIds[idx];
                this.parameters.Add("monsterIds[{0}]".Formats(idx), "{0}".Formats(monsterId));
            }
            // The token is added as given, without the Formats step used for the numeric ids.
            this.parameters.Add("token", token);
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Draws from a tutorial gacha by posting the trade method, owned amount, cost and token as
    /// form fields; the reply shares its GachaDrawResult type with the commit request.
    /// </summary>
    public class TutorialGachaDrawApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<GachaDrawResult>>, ApiDataSimple<GachaDrawResult>> {
        public TutorialGachaDrawApiRequest (long gachaId, GachaTradePatternType.Method tradePatternTypeMethod, long ownedAmount, long cost, string token) {
            this.uri = GlobalSetting.Api.HostWithPath("gachas/tutorial/{0}/draw".Formats(gachaId));
            this.method = ApiRequestHttpMethod.Post;
            // The enum value is sent by its member name via ToString, so renaming a
            // GachaTradePatternType.Method member changes the text the server receives.
            this.parameters.Add("method", "{0}".Formats(tradePatternTypeMethod.ToString()));
            this.parameters.Add("ownedAmount", "{0}".Formats(ownedAmount));
            this.parameters.Add("cost", "{0}".Formats(cost));
            this.parameters.Add("token", "{0}".Formats(token));
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Commits the single monster picked in the tutorial selection. Unlike
    /// TutorialGachaCommitApiRequest, the path carries no gacha id and only one monsterId field is
    /// sent.
    /// </summary>
    public class TutorialMonsterSelect1CommitApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<TutorialMonsterSelect1CommitResult>>, ApiDataSimple<TutorialMonsterSelect1CommitResult>> {
		public TutorialMonsterSelect1CommitApiRequest (long monsterId) {
			this.uri = GlobalSetting.Api.HostWithPath("gachas/tutorial/commit");
			this.method = ApiRequestHttpMethod.Post;
            this.parameters.Add("monsterId", "{0}".Formats(monsterId));
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}

    /// <summary>
    /// Lists the candidate monsters for the tutorial selection. Like every fixed-Get request in
    /// this file, it accepts only 200.
    /// </summary>
    public class TutorialMonsterSelect1ListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<Monster>>, ApiDataList<Monster>> {
		public TutorialMonsterSelect1ListApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("gachas/tutorial/list");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var result = new List<int>();
			result.Add(200);
			return result;
		}
	}

    /// <summary>
    /// Skips the tutorial with a Put. Unlike finishing, the JSON reply is a TutorialSkipResult, so
    /// the user and their monsters arrive in one response.
    /// </summary>
    public class TutorialSkipApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<TutorialSkipResult>>, ApiDataSimple<TutorialSkipResult>> {
        public TutorialSkipApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("users/@me/skip_tutorial");
            this.method = ApiRequestHttpMethod.Put;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// This is the payload of the skip reply. Its public fields are filled by name from the JSON,
    /// so renaming one changes which key it reads.
    /// </summary>
    public class TutorialSkipResult
    {
        public User user;
        public List<UserMonster> userMonsters;
    }

    /// <summary>
    /// Both ids go into the path: user 5 and castle 3 give /users/5/castle_quests/3/members/. The
    /// members come back as a MessagePack list of UserMonster.
    /// </summary>
    public class UserCastleCompletedMemberListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserMonster>>, ApiDataList<UserMonster>> {
        public UserCastleCompletedMemberListApiRequest (long userId, long castleId) {
            this.uri = GlobalSetting.Api.HostWithPath("/users/{0}/castle_quests/{1}/members/".Formats(userId, castleId));
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Creates an account from a nickname and reads an Account from JSON. It is the only class here
    /// that derives from ApiRequestBase rather than ApiRequestBaseWithAuthentication.
    /// </summary>
    public class UserCreateApiRequest : ApiRequestBase<JsonParser<ApiDataSimple<Account>>, ApiDataSimple<Account>> {
        /// <summary>
        /// This is the error code for a rejected nickname; UserNicknameChangeApiRequest declares
        /// the same string.
        /// </summary>
        public static readonly string ErrorCodeNgWord = "ng_word";

        public UserCreateApiRequest (string nickname) {
            this.uri = GlobalSetting.Api.HostWithPath("users/");
            this.method = ApiRequestHttpMethod.Post;
            // The nickname is added exactly as passed, with no formatting step.
            this.parameters.Add("nickname", nickname);
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Fetches the current user's food list as MessagePack.
    /// </summary>
    public class UserFoodApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserFood>>, ApiDataList<UserFood>> {
        public UserFoodApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("users/@me/foods/");
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Fetches the current user's friends. Unlike the petition lists, the reply is JSON rather than
    /// MessagePack.
    /// </summary>
    public class UserFriendListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<UserFriend>>, ApiDataList<UserFriend>> {
        public UserFriendListApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("users/@me/friends/");
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Approves a friend petition received from userId. The reply is JSON decoded into
    /// UserFriendPetitionApploveResult.
    /// </summary>
    public class UserFriendPetitionApploveApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendPetitionApploveResult>>, ApiDataSimple<UserFriendPetitionApploveResult>> {
        /// <summary>
        /// Where this class and UserFriendPetitionSendApiRequest both declare a code, they use the
        /// same string. Each ErrorCode here has a matching ErrorWord message below.
        /// </summary>
        public static readonly string ErrorCodeExceedLimitForOwn = "exceed_limit_for_own";
        public static readonly string ErrorCodeExceedLimitForOther = "exceed_limit_for_other";
        public static readonly string ErrorCodeAlreadyFriend = "already_friend";
        public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

        public static readonly string ErrorWordExceedLimitForOwn = "フレンド枠が限界です。";
        public static readonly string ErrorWordExceedLimitForOther = "相手のフレンド枠が限界です。";
        public static readonly string ErrorWordAlreadyFriend = "既にフレンドになっています。";
        public static readonly string ErrorWordPetitionNotFound = "申請情報が見つかりませんでした。";

        public UserFriendPetitionApploveApiRequest (long userId) {
            this.uri = GlobalSetting.Api.HostWithPath(string.Format("users/@me/petitions/{0}/approve", userId));
            this.method = ApiRequestHttpMethod.Post;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Cancels a petition the current user sent to userId. The path differs from approve and refuse
    /// only in its last segment, and the reply is the cancelled UserFriendSentPetition.
    /// </summary>
    public class UserFriendPetitionCancelApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendSentPetition>>, ApiDataSimple<UserFriendSentPetition>> {
        public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

        public UserFriendPetitionCancelApiRequest (long userId) {
            this.uri = GlobalSetting.Api.HostWithPath(string.Format("users/@me/petitions/{0}/cancel", userId));
            this.method = ApiRequestHttpMethod.Post;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Refuses one received petition from userId and returns the refused UserFriendReceivedPetition
    /// as JSON.
    /// </summary>
    public class UserFriendPetitionRefuseApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendReceivedPetition>>, ApiDataSimple<UserFriendReceivedPetition>> {
        public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

        public UserFriendPetitionRefuseApiRequest (long userId) {
            this.uri = GlobalSetting.Api.HostWithPath(string.Format("users/@me/petitions/{0}/refuse", userId));
            this.method = ApiRequestHttpMethod.Post;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Refuses several received petitions in one call. The ids go in the body rather than the path,
    /// unlike the single-refuse request.
    /// </summary>
    public class UserFriendPetitionRefusesApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendPetitionRefuseResult>>, ApiDataSimple<UserFriendPetitionRefuseResult>> {
        public static readonly string ErrorCodePetitionNotFound = "petition_not_found";

        public UserFriendPetitionRefusesApiRequest (List<long> userIds) {
            this.uri = GlobalSetting.Api.HostWithPath("users/@me/petitions/refuses");
            this.method = ApiRequestHttpMethod.Post;
            // The field name is users, not userIds: ids [4, 8] become users[0]=4 and users[1]=8.
            // An empty list posts no fields.
            for (int i = 0; i < userIds.Count; ++i) {
                long userId = userIds[i];
                this.parameters.Add("users[{0}]".Formats(i), "{0}".Formats(userId));
            }
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }


    /// <summary>
    /// Sends a friend petition to userId. Its error set adds petition-count limits and an
    /// already-petitioned case to the friend-slot codes it shares with approve.
    /// </summary>
    public class UserFriendPetitionSendApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriendSentPetition>>, ApiDataSimple<UserFriendSentPetition>> {
        public static readonly string ErrorCodeExceedLimitForOwn = "exceed_limit_for_own";
        public static readonly string ErrorCodeExceedLimitForOther = "exceed_limit_for_other";
        public static readonly string ErrorCodeExceedPetitionLimitForOwn = "exceed_petition_limit_for_own";
        public static readonly string ErrorCodeExceedPetitionLimitForOther = "exceed_petition_limit_for_other";
        public static readonly string ErrorCodeAlreadyPetitioned = "already_petitioned";
        public static readonly string ErrorCodeAlreadyFriend = "already_friend";

        public static readonly string ErrorWordExceedLimitForOwn = "フレンド枠が限界です。";
        public static readonly string ErrorWordExceedLimitForOther = "相手のフレンド枠が限界です。";
        public static readonly string ErrorWordExceedPetitionLimitForOwn = "フレンド申請数が限界です。";
        public static readonly string ErrorWordExceedPetitionLimitForOther = "相手のフレンド申請数が限界です。";
        public static readonly string ErrorWordAlreadyPetitioned = "既にフレンド申請済みです。";
        public static readonly string ErrorWordAlreadyFriend = "既にフレンドになっています。";

        public UserFriendPetitionSendApiRequest (long userId) {
            // The id is joined to the path by string concatenation, so userId 42 gives
            // users/@me/petitions/42.
            this.uri = GlobalSetting.Api.HostWithPath("users/@me/petitions/" + userId);
            this.method = ApiRequestHttpMethod.Post;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

	/// <summary>
	/// The path carries the v1.3.0 prefix, and the type=Received filter sits in the query string
	/// inside uri rather than in parameters. The sent-petition list differs only in type=Sent.
	/// </summary>
	public class UserFriendReceivedPetitionListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserFriendReceivedPetition>>, ApiDataList<UserFriendReceivedPetition>> {
        public UserFriendReceivedPetitionListApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("v1.3.0/users/@me/petitions/?type=Received");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}

	/// <summary>
	/// Removes the friend userId. friend_not_found is the only error code this class names.
	/// </summary>
	public class UserFriendRemoveApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<UserFriend>>, ApiDataSimple<UserFriend>> {
        public static readonly string ErrorCodeFriendNotFound = "friend_not_found";

        public UserFriendRemoveApiRequest (long userId) {
			this.uri = GlobalSetting.Api.HostWithPath(string.Format("users/@me/friends/{0}/remove", userId));
			this.method = ApiRequestHttpMethod.Post;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}

	/// <summary>
	/// Lists petitions the current user sent. It uses the same v1.3.0 path as the received list,
	/// filtered by type=Sent.
	/// </summary>
	public class UserFriendSentPetitionListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserFriendSentPetition>>, ApiDataList<UserFriendSentPetition>> {
        public UserFriendSentPetitionListApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("v1.3.0/users/@me/petitions/?type=Sent");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}

	/// <summary>
	/// Reads the current user's record as JSON.
	/// </summary>
	public class UserInfoApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>> {
		public UserInfoApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("users/@me");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}

	/// <summary>
	/// Reads the user's kitchen as a single MessagePack entry, not a list.
	/// </summary>
	public class UserKitchenApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<UserKitchen>>, ApiDataSimple<UserKitchen>> {
		public UserKitchenApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/kitchens/");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}

	/// <summary>
	/// Lists the user's monsters from the v1.3.0 path, decoded as MessagePack.
	/// </summary>
	public class UserMonsterListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserMonster>>, ApiDataList<UserMonster>> {
        public UserMonsterListApiRequest () {
			this.uri = GlobalSetting.Api.HostWithPath("v1.3.0/users/@me/monsters/");
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}

	/// <summary>
	/// Changes the nickname with a Put. Like account creation, it can fail with the ng_word code.
	/// </summary>
	public class UserNicknameChangeApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>> {
        public static readonly string ErrorCodeNgWord = "ng_word";

        public UserNicknameChangeApiRequest (string nickname) {
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/change_nickname");
			this.method = ApiRequestHttpMethod.Put;
			this.parameters.Add("nickname", nickname);
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}

    /// <summary>
    /// Lists pending presents from the v1.4.0 path; the receive call below uses v3.0.0.
    /// </summary>
    public class UserPresentListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserPresent>>, ApiDataList<UserPresent>> {
        public UserPresentListApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("v1.4.0/users/@me/presents/");
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Claims presents. The client's current gold, free stone and gacha point are posted along with
    /// the chosen present ids.
    /// </summary>
    public class UserPresentReceiveApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<UserPresentReceiveResult>>, ApiDataSimple<UserPresentReceiveResult>> {
        public static readonly string ErrorCodePresentNotFound = "present_not_found";

        public UserPresentReceiveApiRequest (long userGold, long userFreeStone, long userGachaPoint, List<long> userPresentIds) {
            this.uri = GlobalSetting.Api.HostWithPath("v3.0.0/users/@me/presents/receive");
            this.method = ApiRequestHttpMethod.Post;
            this.parameters.Add("userGold", "{0}".Formats(userGold));
            this.parameters.Add("userFreeStone", "{0}".Formats(userFreeStone));
            this.parameters.Add("userGachaPoint", "{0}".Formats(userGachaPoint));
            // The ids follow the three balance fields as indexed entries: ids [11, 12] give
            // userPresentIds[0]=11 and userPresentIds[1]=12. An empty list sends only the
            // balances.
            for (int idx = 0 ; idx < userPresentIds.Count ; ++idx) {
                long userPresentId = userPresentIds[idx];
                this.parameters.Add("userPresentIds[{0}]".Formats(idx), "{0}".Formats(userPresentId));
            }
		}

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(201);
            return results;
        }
    }

    /// <summary>
    /// Lists already-received presents from the v1.4.0 history path.
    /// </summary>
    public class UserPresentReceivedHistoryApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserPresentReceivedHistory>>, ApiDataList<UserPresentReceivedHistory>> {
        public UserPresentReceivedHistoryApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("v1.4.0/users/@me/presents/history");
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Saves which rarities are protected, with one boolean per rarity 4, 5 and 6, through a Put to
    /// configurations/protect.
    /// </summary>
    public class UserProtectSettingApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<UserProtectSettingInfo>>, ApiDataSimple<UserProtectSettingInfo>> {
        public UserProtectSettingApiRequest (bool rarity4, bool rarity5, bool rarity6) {
			this.uri = GlobalSetting.Api.HostWithPath("configurations/protect");
			this.method = ApiRequestHttpMethod.Put;
            // A .NET bool formats as True or False, and ToLower turns that into true or false
            // before it is sent.
            this.parameters.Add("rarity4", "{0}".Formats(rarity4).ToLower());
            this.parameters.Add("rarity5", "{0}".Formats(rarity5).ToLower());
            this.parameters.Add("rarity6", "{0}".Formats(rarity6).ToLower());
		}

		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}

    /// <summary>
    /// Lists quest helper candidates from the v1.4.0 path.
    /// </summary>
    public class UserQuestHelperListApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataList<UserQuestHelper>>, ApiDataList<UserQuestHelper>> {
        public UserQuestHelperListApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("v1.4.0/users/@me/quests/helpers/");
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Fetches recommended users as a JSON list of SimpleUser.
    /// </summary>
    public class UserRecommendFriendListApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataList<SimpleUser>>, ApiDataList<SimpleUser>> {
        public UserRecommendFriendListApiRequest () {
            this.uri = GlobalSetting.Api.HostWithPath("users/@me/friends/recommend/");
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Looks up one user by alias id, with user_not_found and its message for a missing alias.
    /// </summary>
    public class UserSearchApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<SimpleUser>>, ApiDataSimple<SimpleUser>> {
        public static readonly string ErrorCodeUserNotFound = "user_not_found";

        public static readonly string ErrorWordUserNotFound = "ユーザーが見つかりませんでした。";

        public UserSearchApiRequest (string aliasId) {
            // The alias is appended to the path as given: "abc" gives users/alias/abc.
            this.uri = GlobalSetting.Api.HostWithPath("users/alias/" + aliasId);
            this.method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes () {
            var results = new List<int>();
            results.Add(200);
            return results;
        }
    }

    /// <summary>
    /// Sends a request to a caller-supplied absolute Uri rather than a HostWithPath route, and
    /// returns the body as a plain string through StringParser.
    /// </summary>
    public class WebViewApiRequest : ApiRequestBaseWithAuthentication<StringParser, string> {
        public WebViewApiRequest (System.Uri uri, string method, Dictionary<string, string> parameters) {
            this.uri = uri;
            // The method text is parsed into ApiRequestHttpMethod, and Get is used whenever
            // ParseOption yields no value.
            this.method = Enum<ApiRequestHttpMethod>.ParseOption(method, true).GetOrElse(ApiRequestHttpMethod.Get);
            // For Get the dictionary is never read, so a Get must already carry its query inside
            // uri. Every other method copies each pair into the form parameters.
            if (this.method != ApiRequestHttpMethod.Get) {
                parameters.ForEach(pair => {
                    this.parameters.Add(pair.Key, pair.Value);
                });
            }
        }

		/// <summary>
		/// Besides 200 and 201, it accepts 301, 302 and 303, the same three statuses
		/// ApiResponse.IsRedirect tests. GetLocation can then turn the Location of such a reply
		/// into a Uri.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes () {
			var results = new List<int>();
			results.Add(200);
            results.Add(201);
            results.Add(301);
            results.Add(302);
            results.Add(303);
			return results;
		}
    }
}
