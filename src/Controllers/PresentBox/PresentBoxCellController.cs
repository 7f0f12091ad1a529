/*
 * Fills one present-box row with its icon, name, count, description and a remaining-time label,
 * and wires the receive button to an action supplied by the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.PresentBox
{
    public class PresentBoxCellController : SelririxMonoBehaviour
    {
        public ItemIconController itemIconController;

        public Text itemName;
        public Text itemCount;
        public Text itemDescription;
        public Text itemExpiry;

        public Button receiveButton;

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
            // A count of 1 or less shows nothing, so single items carry no count label; 5 shows "x
            // 5".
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

        public void SetExpiry(string expiry)
        {
            // A null expiry means the item has no deadline.
            if (expiry == null)
            {
                itemExpiry.text = "無期限";
                return;
            }

            var expireDate = DateTime.Parse(expiry);
            var remainDate = expireDate - DateTime.Now;
            // Shows only the largest non-zero unit of the time left, truncated: 2 days 5 hours
            // shows 2 days, and 3 hours 40 minutes shows 3 hours.
            if(remainDate.Days != 0)
            {
                itemExpiry.text = string.Format("あと{0}日", remainDate.Days);
                return;
            }
            if (remainDate.Hours != 0)
            {
                itemExpiry.text = string.Format("あと{0}時間", remainDate.Hours);
                return;
            }
            if (remainDate.Minutes != 0)
            {
                itemExpiry.text = string.Format("あと{0}分", remainDate.Minutes);
                return;
            }
            // Time left under one minute but with seconds remaining is shown as one minute;
            // exactly zero leaves the label empty.
            if (remainDate.Seconds != 0)
            {
                itemExpiry.text = string.Format("あと1分");
                return;
            }
            itemExpiry.text = string.Empty;
        }

        public void SetOnReceiveClick(Action action)
        {
            // AddListener appends, so calling this twice on one cell runs both actions on each
            // tap.
            receiveButton.onClick.AddListener(() =>
            {
                action();
            });
        }
    }
}
