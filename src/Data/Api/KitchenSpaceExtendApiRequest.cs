/*
 * POSTs a request to release more kitchen space and decodes the MessagePack reply as one
 * CookingSpaceExtendResult. It sends the stone amount, the user's stone count and maxSpaceNumber
 * as form parameters, and leaves all checking of them to the server.
 */
namespace Selririx.Moefan.Data.Api
{
	using System.Collections.Generic;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils.Extensions;
	using Selririx.Moefan.Data;

	public class KitchenSpaceExtendApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<Selririx.Moefan.Models.Entities.CookingSpaceExtendResult>>, ApiDataSimple<Selririx.Moefan.Models.Entities.CookingSpaceExtendResult>>
	{
		public KitchenSpaceExtendApiRequest(long stone, long userStone, int maxSpaceNumber)
		{
			this.uri = GlobalSetting.Api.HostWithPath("users/@me/kitchens/release");
			this.method = ApiRequestHttpMethod.Post;

			// All three values are sent exactly as the caller passes them, with no arithmetic or
			// range check on the client.
			this.parameters.Add("stone", "{0}".Formats(stone));
			this.parameters.Add("userStone", "{0}".Formats(userStone));
			this.parameters.Add("maxSpaceNumber", "{0}".Formats(maxSpaceNumber));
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
