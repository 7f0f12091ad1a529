/*
 * A friend petition sent to another user; PetitionedTime converts the stored string on each read.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class UserFriendSentPetition : BaseEntity
    {
        public long id;
        public string petitionedTime;
        public DateTime PetitionedTime { get { return Parse(petitionedTime); } }
        public SimpleUser user;
    }
}
