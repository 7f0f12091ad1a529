/*
 * Applies one sorting layer and order to this particle system's renderer and to the renderer of
 * every particle system beneath it, once at start, including in edit mode.
 */
using UnityEngine;

namespace Selririx.Moefan.Utils
{
	//! Particle in Canvas usage
	[RequireComponent(typeof(ParticleSystem))]
	[ExecuteInEditMode]
	public class LayeredParticle : Selririx.Framework.SelririxMonoBehaviour {

		[SortingLayer, SerializeField]
		public string layerName;

		[SerializeField]
		public int sortingOrder = 1; // over resultTrim panel etc

		void Awake() {
		}

		// Use this for initialization
		void Start()
		{
			GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = layerName;
			GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;


			// The array includes this object's own system, so its renderer is set twice.
			ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
			foreach(var ps in pss) {
				ps.GetComponent<Renderer>().sortingLayerName = layerName;
				ps.GetComponent<Renderer>().sortingOrder = sortingOrder;
			}
		}
	}

}
