/*
 * Bundles the user record with one result entry per purchased item.
 */
using Selririx.Moefan.Models.Entities;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class AuGamePurchasedResult
    {
        public User user;
        public List<AuGamePurchasedItemResult> results;
    }
}
