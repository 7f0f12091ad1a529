/*
 * Registers an invitation by POSTing the alias id the user entered, and parses the JSON reply into
 * one InvitationRegisterResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

    public class InvitationRegisterApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<InvitationRegisterResult>>, ApiDataSimple<InvitationRegisterResult>>
	{
        /// <summary>
        /// These are the error codes the server can return, each paired below with its user-facing
        /// message. One covers an alias id that matches nobody, the other a user who is already
        /// registered.
        /// </summary>
        public static readonly string ErrorCodeInvalidAliasId = "invalid_alias_id";
		public static readonly string ErrorCodeRegistered = "registered";
        public static readonly string ErrorWordInvalidAliasId = "入力されたIDが見つかりません。";
        public static readonly string ErrorWordRegistered = "既に登録済みです。";


		public InvitationRegisterApiRequest(string aliasId)
		{
			this.uri = GlobalSetting.Api.HostWithPath("invitations/");
			this.method = ApiRequestHttpMethod.Post;

			this.parameters.Add("aliasId", "{0}".Formats(aliasId));
		}

		/// <summary>
		/// Returns a new list holding just 201, the status this POST accepts as success.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
