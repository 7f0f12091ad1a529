/*
 * Moves a particle effect from a screen corner toward a target and triggers an impact effect when
 * it arrives. A caller first calls Initialize to fix the start and end points and then runs Shoot.
 */
using System;
using System.Collections;

using Selririx.Framework;

using Selririx.Moefan.Managers;

using UnityEngine;

namespace Selririx.Moefan.Views {

	/// <summary>
	/// Serializable settings holding a shoot object, a shoot time, a delay and a position.
	/// </summary>
	[Serializable]
	public class MultiShooterSetting{
		[SerializeField] public GameObject shoot;
		[SerializeField] public float shootTime;
		[SerializeField] public float delay;

		[SerializeField] public Vector3 shootPotition;
	}

	public abstract class AbstractShooter : SelririxMonoBehaviour{
		public abstract void Initialize(Vector3 targetPosition);
		public abstract IEnumerator Shoot();
	}

	public class EffectShooter : AbstractShooter{
		public ParticleSystem shootParticle;
		public ParticleSystem impactParticle;
		
		/// <summary>
		/// Viewport coordinates near the top right of the foreground camera. z is the distance from
		/// the camera in world units.
		/// </summary>
		public Vector3 shootViewport = new Vector3(0.90f, 0.90f, 0.4f);
		public float shootTime = 0.80f;

		protected Vector3 impactPosition;
		public float impactPositionRatio = 0.4f;

		public bool isImpactPlaying = true;

		public override void Initialize(Vector3 targetPosition){
			SetShootPosition();
			SetImpactPosition(targetPosition);
		}

		/// <summary>
		/// Offsets the target by the camera's x and y, then takes impactPositionRatio of the way
		/// from the camera toward it. For example, with the camera at (10,0,-10) and the target at
		/// (1,2,0): the offset target is (11,2,0), the difference is (1,2,10), times 0.4 it is
		/// (0.4,0.8,4), and the impact point is (10.4,0.8,-6).
		/// </summary>
		protected void SetImpactPosition(Vector3 targetPosition){
			var cameraPosition = EffectAdditive3DCameraManager.Instance.GetForegroundCamera().transform.position;

			var additiveTargetPosition = new Vector3(targetPosition.x + cameraPosition.x, targetPosition.y + cameraPosition.y, targetPosition.z);

			var distance = additiveTargetPosition - cameraPosition;
			distance *= impactPositionRatio;

			impactPosition = cameraPosition + distance;
		}

		protected void SetShootPosition(){
			transform.position = EffectAdditive3DCameraManager.Instance.GetForegroundCamera().ViewportToWorldPoint(shootViewport);
		}

		public override IEnumerator Shoot(){
			shootParticle.Play();

			// iTween calls Impact on this object by name when the linear move finishes, so
			// renaming Impact breaks the call. The coroutine returns after one frame, not at
			// arrival.
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", impactPosition,
				"time", shootTime,
				"easetype", iTween.EaseType.linear,
				"oncompletetarget", gameObject,
				"oncomplete", "Impact"));
			yield return null;
		}

		private void Impact(){
			shootParticle.Stop();

			if(isImpactPlaying){
				impactParticle.Play();
			}
		}
	}
}
