/*
 * Base for platform purchase handlers: empty virtual lifecycle hooks for subclasses to override,
 * and listener fields preset to empty delegates so they can be invoked unassigned.
 */
using System;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Payment
{
    public class PlatformPaymentController
    {
        public Action onPurchaseListLoaded = delegate { };
        public Action onPurchaseSuccessListener = delegate { };
        public Action onPurchaseFailedListener = delegate { };

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnApplicationQuit()
        {
        } 
    }
}
