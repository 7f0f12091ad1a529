/*
 * Application-wide singleton component for App Store payment handling; its Awake is empty and it
 * defines no other members.
 */
namespace Selririx.Moefan.Managers
{
    using UnityEngine;
    using Selririx.Framework;
    using Selririx.Moefan.Models;

    /// <summary>
    /// Apple(AppStore)決済処理コードです.
    /// </summary>
    public class ApplePaymentManager : ApplicationSelririxMonoBehaviour<ApplePaymentManager>
    {
        private void Awake()
        {
        }
    }
}
