/*
 * Loads one date replay album entry for a monster and a scenario level. The MessagePack reply is
 * decoded into a DateReplayAlbumResult.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Api
{
	public class DateReplayAlbumApiRequest : ApiRequestBaseWithAuthentication<MessagePackParser<ApiDataSimple<DateReplayAlbumResult>>, ApiDataSimple<DateReplayAlbumResult>>
    {
        public DateReplayAlbumApiRequest(long monsterId, long scenarioLevel)
        {
			// Monster id comes first in the path, then level, so ids 12 and 3 give
			// ".../album/12/3". Unlike most paths here, this one starts with a slash.
			uri = GlobalSetting.Api.HostWithPath("/users/@me/date/album/{0}/{1}".Formats(monsterId, scenarioLevel));
			method = ApiRequestHttpMethod.Get;
        }

        protected override List<int> GetApiSuccessStatusCodes()
        {
            var array = new List<int>();
            array.Add(200);
            return array;
        }
	}
}
