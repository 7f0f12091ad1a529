/*
 * Asks the server, with authentication, about notices newer than a given time, and parses the JSON
 * reply into one InquiredNewerNotice. The time string is normalised before it is placed in the
 * query string.
 */
namespace Selririx.Moefan.Data.Api
{
	using System;
	using System.Collections.Generic;
	using Selririx.Moefan.Data;
	using Selririx.Moefan.Managers;
	using Selririx.Moefan.Models.Entities;
	using Selririx.Moefan.Utils.Extensions;
	public class InquireNewerNoticesApiRequest : ApiRequestBaseWithAuthentication<JsonParser<ApiDataSimple<InquiredNewerNotice>>, ApiDataSimple<InquiredNewerNotice>>
	{
		public InquireNewerNoticesApiRequest(string lastInquiredTime)
		{
			// A null time becomes empty, so the query is sent with an empty lastInquiredTime
			// instead of Replace throwing on null.
			if (lastInquiredTime == null) lastInquiredTime = string.Empty;
			else
			{
				// Colons, hyphens and spaces are all stripped, so a value such as 12-34 56:78
				// becomes 12345678 before it is put into the URL.
				lastInquiredTime = lastInquiredTime.Replace(":", string.Empty);
				lastInquiredTime = lastInquiredTime.Replace("-", string.Empty);
				lastInquiredTime = lastInquiredTime.Replace(" ", string.Empty);
			}

			this.uri = GlobalSetting.Api.HostWithPath("/notices/inquire_newer?lastInquiredTime={0}".Formats(lastInquiredTime));
			this.method = ApiRequestHttpMethod.Get;
		}

		protected override List<int> GetApiSuccessStatusCodes()
		{
			var results = new List<int>();
			results.Add(200);
			return results;
		}
	}
}
