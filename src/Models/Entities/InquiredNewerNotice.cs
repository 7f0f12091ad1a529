/*
 * Gives typed views over the stored strings. Status converts through Utils.Enum and ToString, and
 * LastInquiredTime converts through the Parse overloads in both directions.
 */
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    partial class InquiredNewerNotice
    {
        public InquiredStatus Status
        {
            get { return Utils.Enum<InquiredStatus>.Parse(status, true); }
            set { status = value.ToString(); }
        }

        public DateTime LastInquiredTime
        {
            get { return Parse(lastInquiredTime); }
            set { lastInquiredTime = Parse(value); }
        }
    }
}
