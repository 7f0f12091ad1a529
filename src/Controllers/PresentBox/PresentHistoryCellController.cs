/*
 * Fills one received-history row from values that the present box passes in: the icon, name,
 * count, description and received time.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.PresentBox
{
    public class PresentHistoryCellController : SelririxMonoBehaviour
    {
        public ItemIconController itemIconController;
        public Text itemName;
        public Text itemCount;
        public Text itemDescription;
        public Text itemReceived;

        public void SetIcon(Item.Kind itemKind, long value)
        {
            itemIconController.InitializeIcon(itemKind, value);
        }

        public void SetName(string name)
        {
            itemName.text = name;
        }

        public void SetCount(long count)
        {
            // Counts of 1 or less leave the label blank. A count of 3 shows "x 3".
            if (count > 1)
            {
                itemCount.text = string.Format("x {0}", count);
            }
            else
            {
                itemCount.text = string.Empty;
            }
        }

        public void SetDescription(string description)
        {
            itemDescription.text = description;
        }

        public void SetReceived(string received)
        {
            itemReceived.text = received;
        }
    }
}
