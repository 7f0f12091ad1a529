using UnityEngine;

using Selririx.Framework;

namespace Selririx.Moefan.Views.Effect
{
	/// <summary>
	/// Rotates each child about this object's z axis by a random whole number of degrees, from 1 to
	/// 359.
	/// </summary>
	public class HaloContainerController : SelririxMonoBehaviour
	{
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake ()
		{ 
			
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start ()
		{
			Vector3 axis = new Vector3(0,0,1);
			
			for(int i = 0 ; i < gameObject.transform.childCount; i++){

				Transform child = gameObject.transform.GetChild(i);
				
				// this line rotate around this point. :
				child.transform.RotateAround(gameObject.transform.position, axis, UnityEngine.Random.Range(1,360));
			}
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update ()
		{

		}
	}
}
