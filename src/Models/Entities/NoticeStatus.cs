/*
 * Stores the time notices were last read, as a DateTime.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class NoticeStatus
    {
        public DateTime lastReadAt;
    }
}
