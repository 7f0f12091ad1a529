using System;
using System.Linq;
using UnityEngine;

namespace Selririx.Moefan.Utils.Extensions
{
    public static class GameObjectExtensions
    {
        // Puts child under self; worldPositionStays as in Transform.SetParent.
        public static GameObject AppendChild(this GameObject self, GameObject child, bool worldPositionStays = true)
        {
            child.transform.SetParent(self.transform, worldPositionStays);
            return child;
        }

        public static T GetComponentInSelfOrChildren<T>(this GameObject self) where T : Component
        {
            T component = self.GetComponent<T>();
            return component != null ? component : self.GetComponentInChildren<T>(true);
        }

        // The first component of type T on self that matches.
        public static T FindComponent<T>(this GameObject self, Func<T, bool> predicate) where T : Component
        {
            return self.GetComponents<T>().FirstOrDefault(predicate);
        }
    }
}
