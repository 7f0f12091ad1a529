using UnityEngine;

namespace Selririx.Moefan.Utils.Extensions
{
    public static class TransformExtensions
    {
        // Puts child under self; worldPositionStays as in Transform.SetParent.
        public static Transform AppendChild(this Transform self, Transform child, bool worldPositionStays = true)
        {
            child.SetParent(self, worldPositionStays);
            return child;
        }

        // A new empty GameObject placed under self with a reset local transform.
        public static GameObject CreateChild(this Transform self)
        {
            var child = new GameObject();
            child.transform.SetParent(self, false);
            return child;
        }
    }
}
