/*
 * Fetches title replacement information with an authenticated GET on title_replace/, and parses
 * the JSON reply into one TitleReplaceInformation.
 */
namespace Selririx.Moefan.Data.Api
{
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils;
	using Selririx.Moefan.Utils.Extensions;
	using System.Collections.Generic;
	
	public class TitleReplaceInformationsApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<TitleReplaceInformation>>, ApiDataSimple<TitleReplaceInformation>>
	{
		public TitleReplaceInformationsApiRequest() : base()
		{
			this.uri = GlobalSetting.Api.HostWithPath("title_replace/");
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
