/*
 * Holds a castle's open and close times as text, reparsed on each read; IsOpened is true from
 * OpenTime up to, but not including, CloseTime.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class Castle : BaseEntity
    {
        public long id;
        public string openTime;
        public string closeTime;
        public DateTime OpenTime
        {
            get
            {
                return Parse(openTime);
            }
        }
        public DateTime CloseTime
        {
            get
            {
                return Parse(closeTime);
            }
        }
        public bool IsOpened(DateTime time)
        {
            if (OpenTime <= time && time < CloseTime)
            {
                return true;
            }
            return false;
        }



    }
}
