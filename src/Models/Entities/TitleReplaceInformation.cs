/*
 * Exposes open and close time strings as DateTime, converted by the base class on each read, and
 * tests a moment against them.
 */
using System;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Models.Entities
{
    public class TitleReplaceInformation : BaseEntity
    {
        public string openTime;
        public string closeTime;

        public DateTime OpenTime { get { return Parse(openTime); } }
        public DateTime CloseTime { get { return Parse(closeTime); } }

        public bool IsInOpenRange(DateTime now)
        {
            // Half-open range: true at exactly OpenTime, false at exactly CloseTime.
            return OpenTime <= now && now < CloseTime;
        }
    }
}
