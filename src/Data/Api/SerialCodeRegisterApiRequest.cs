/*
 * Redeems a serial code for one campaign with an authenticated POST that sends the code as a form
 * parameter, and parses the JSON reply into one SerialCodeRegisterResult. It has two constructors
 * that build the same request, one taking the campaign id as a number and one as a string.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	using System;
	using System.Collections.Generic;
	
	public class SerialCodeRegisterApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<SerialCodeRegisterResult>>, ApiDataSimple<SerialCodeRegisterResult>>
	{
		/// <summary>
		/// These are the error codes the server can return for a redemption, each paired below with
		/// its user-facing message: an invalid code, a code already consumed, and a user already
		/// registered.
		/// </summary>
		public static readonly string ErrorCodeInvalidCode = "invalid_code";
		public static readonly string ErrorCodeConsumed = "consumed";
		public static readonly string ErrorCodeRegistered = "registered";

		public static readonly string ErrorWordInvalidCode = "シリアルコードが正しくありません。";
		public static readonly string ErrorWordConsumed = "使用済みのシリアルコードです。";
		public static readonly string ErrorWordRegistered = "既に登録済みです。";

		public SerialCodeRegisterApiRequest(long campaignId, string code) : base()
		{
			// String.Format puts the id into the path, so campaign 12 gives
			// serial_code_campaigns/12/.
			this.uri = GlobalSetting.Api.HostWithPath(String.Format("serial_code_campaigns/{0}/", campaignId));
			this.method = ApiRequestHttpMethod.Post;
			// The code is added as given, without going through Formats.
			this.parameters.Add("code", code);
		}

		/// <summary>
		/// This builds the same path and parameter as the numeric constructor, but the id text is
		/// inserted unchanged, so it need not be numeric.
		/// </summary>
		public SerialCodeRegisterApiRequest(string campaignId, string code) : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath(String.Format("serial_code_campaigns/{0}/", campaignId));
			this.method = ApiRequestHttpMethod.Post;
			this.parameters.Add("code", code);
		}
	
		/// <summary>
		/// Returns a new list holding just 201, the status this POST accepts.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(201);
			return results;
		}
	}
}
