/*
 * Puts this renderer and every child renderer on one sorting layer and order at start; Set can be
 * called again after changing the fields to reapply them.
 */
using UnityEngine;

namespace Selririx.Moefan.Utils
{
	[RequireComponent(typeof(Renderer))]
	[ExecuteInEditMode]
	public class LayeredRenderer : Selririx.Framework.SelririxMonoBehaviour
	{
		[SortingLayer, SerializeField]
		public string layerName;

		[SerializeField]
		public int sortingOrder;

		void Awake()
		{
		}

		// Use this for initialization
		void Start () {
			Set();
		}

		// Update is called once per frame
		void Update () {
		}	

		public void Set()
		{
			renderer.sortingLayerName = layerName;
			renderer.sortingOrder = sortingOrder;

			// The result includes this object's own renderer as well as its descendants'.
			var renderers = GetComponentsInChildren<Renderer>();
			foreach(var r in renderers) {
				r.GetComponent<Renderer>().sortingLayerName = layerName;
				r.GetComponent<Renderer>().sortingOrder = sortingOrder;
			}
		}
	}
}
