/*
 * Marker attribute with no data, placed on the Layered components' layerName fields.
 */
using UnityEngine;

namespace Selririx.Moefan.Utils
{
	internal class SortingLayerAttribute : PropertyAttribute
	{
		public SortingLayerAttribute()
		{
		}
	}
}
