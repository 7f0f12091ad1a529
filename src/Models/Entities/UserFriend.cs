/*
 * A formed friendship: id, the other user, and formation time converted on read.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class UserFriend : BaseEntity {
        public long id;
        public string formedTime;
        public DateTime FormedTime { get { return Parse(formedTime); } }
        public SimpleUser user;
    }
}
