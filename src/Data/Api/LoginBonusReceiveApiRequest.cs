/*
 * Claims the login bonus with an authenticated POST that sends no parameters. It calls the
 * v2.1.0-prefixed path and decodes the MessagePack reply into one LoginBonusReceiveResult.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;
	using Utils.Extensions;

	public class LoginBonusReceiveApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<LoginBonusReceiveResult>>, ApiDataSimple<LoginBonusReceiveResult>>
	{
		public LoginBonusReceiveApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("v2.1.0/users/@me/login_bonuses/receive");
			this.method = ApiRequestHttpMethod.Post;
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
