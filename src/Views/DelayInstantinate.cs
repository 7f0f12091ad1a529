/*
 * Instantiates a prefab as a child after a delay and overwrites its local transform.
 */
using Selririx.Framework;
using UnityEngine;
using System.Collections;

namespace Selririx.Moefan.Views
{
	public class DelayInstantinate : SelririxMonoBehaviour {
		[SerializeField] private float delaySeconds;
		
		[SerializeField] private GameObject prefabObject;
		
		[SerializeField] private Vector3 overridePosition;
		
		[SerializeField] private Vector3 overrideRotation;
		
		[SerializeField] private Vector3 overrideScale;
		
		// Use this for initialization
		void Start () {
			StartCoroutine(WaitAndInstantinate());
		}
		
		/// <summary>
		/// Creates prefabObject through InstantiateAsChild. It then sets local position, Euler
		/// rotation in degrees and scale. A scale left at its zero default gives a zero-sized
		/// instance.
		/// </summary>
		private IEnumerator WaitAndInstantinate(){
			yield return new WaitForSeconds(delaySeconds);
			var obj = InstantiateAsChild(prefabObject);
			
			obj.transform.localPosition = overridePosition;
			obj.transform.localRotation = Quaternion.Euler(overrideRotation);
			obj.transform.localScale = overrideScale;
		}
	}
}
