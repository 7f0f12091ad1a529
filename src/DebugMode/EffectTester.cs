using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using UnityEngine;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.DebugMode
{
	/// <summary>
	/// Effect preview tool. `Start` creates a child container, and each `DisplayEffect` call
	/// replaces the container's contents with a fresh instance of `prefab`. If that instance has an
	/// `AbstractShooter`, it is started from the origin.
	/// </summary>
	public class EffectTester : SelririxMonoBehaviour
	{
		public GameObject prefab;
		
		private GameObject instanceComponent;
		
		private void Awake()
		{
		}
		
		private void Start()
		{
			instanceComponent = this.transform.CreateChild();
			instanceComponent.name = "InstanceComponent";
		}
		
		private void Update() 
		{
		}

		public void DisplayEffect()
		{
			if (instanceComponent.transform.childCount > 0) {
				// Unity defers `Destroy` to the end of the frame, so `childCount` stays the same
				// during this loop and every old child gets scheduled.
				for (int i = 0; i < instanceComponent.transform.childCount; i++) {
					Transform child = instanceComponent.transform.GetChild (i);
					Destroy (child.gameObject);
				}
			}

			// The instance is attached under the container, so the next call clears it.
			GameObject instance = Instantiate (prefab) as GameObject;
			instanceComponent.AppendChild (instance, false);

			AbstractShooter shooter = instance.GetComponent<AbstractShooter> ();
			// Prefabs without a shooter are only displayed. With one, `Initialize` runs before the
			// `Shoot` coroutine starts.
			if(shooter != null) {
				shooter.Initialize (Vector3.zero);
				StartCoroutine (shooter.Shoot ());
			}
		}
	}
}
