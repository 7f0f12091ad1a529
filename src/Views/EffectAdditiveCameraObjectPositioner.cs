/*
 * Shifts lists of objects by the x and y of the effect cameras, so that they land in those
 * cameras' view.
 */
using UnityEngine;

using Selririx.Framework;

using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views
{
	public class EffectAdditiveCameraObjectPositioner : SelririxMonoBehaviour
	{
		public System.Collections.Generic.List<GameObject> additiveForegroundObjects;

		public System.Collections.Generic.List<GameObject> additiveBackgroundObjects;

		public void Initialize(Vector3 targetPosition){
			// Foreground objects are offset by the foreground camera and background objects by the
			// background camera.
			FixAdditiveObjectsPosition(additiveForegroundObjects, EffectAdditiveCameraManager.Instance.GetForegroundCamera().transform.position);
			FixAdditiveObjectsPosition(additiveBackgroundObjects, EffectAdditiveCameraManager.Instance.GetBackgroundCamera().transform.position);
		}

		/// <summary>
		/// Adds the camera's x and y to each object's world position and leaves z unchanged. For
		/// example, (1,2,5) with a camera at (100,0,-10) becomes (101,2,5). Every call adds the
		/// offset again. A null list is skipped.
		/// </summary>
		private void FixAdditiveObjectsPosition(System.Collections.Generic.List<GameObject> additiveObjects, Vector3 cameraPosition){
			if(additiveObjects != null){
				additiveObjects.ForEach(delegate(GameObject additiveObject) {
					var position = additiveObject.transform.position;
					position.x += cameraPosition.x;
					position.y += cameraPosition.y;

					additiveObject.transform.position = position;
				});
			}
		}
	}
}
