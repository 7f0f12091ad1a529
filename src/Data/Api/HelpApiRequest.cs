/*
 * Fetches help entries with a GET whose JSON reply is a list of Help. Unlike most requests here,
 * it derives from ApiRequestBase rather than ApiRequestBaseWithAuthentication.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using System.Collections.Generic;

	public class HelpApiRequest : ApiRequestBase<JsonParser<ApiDataList<Selririx.Moefan.Models.Entities.Help>>, ApiDataList<Selririx.Moefan.Models.Entities.Help>>
	{
		public HelpApiRequest()
			: base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("help/");
			this.method = ApiRequestHttpMethod.Get;
		}

		/// <summary>
		/// Returns a new list holding just 200, the status this GET accepts.
		/// </summary>
		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}
}
