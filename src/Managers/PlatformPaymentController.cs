/*
 * Base class for store-specific payment back ends. Each method is an empty virtual, so unless a
 * subclass overrides one, the call does nothing and its onSuccess and onFailure callbacks are
 * never invoked.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Payment;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Managers
{
    public class PlatformPaymentController
    {
        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnApplicationQuit()
        {
        }

        public virtual void ShowPaymentList(Action<List<PaymentItemViewInfo>> onSuccess, Action onFailure)
        {
        }

        public virtual void Purchase(string productId, double price, Action onSuccess, Action onFailure)
        {
        }

        public virtual void Restore(PaymentTransaction paymentTransaction, Action onSuccess, Action onFailure)
        {
        }
    }
}
