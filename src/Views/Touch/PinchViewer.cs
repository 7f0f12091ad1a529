/*
 * Lets the player drag a target with one finger and pinch-zoom it with two, within bounds that
 * grow with its scale. Initialize records the screen size and resets the target to minimum scale
 * and its stored local position. OnGUI then runs Drag and PinchInOut while initialized, and
 * OnDestroy restores the same start state. Both gestures share the touch-start positions and
 * canDrag. A pinch clears canDrag, so a later one-finger move starts a fresh drag instead of
 * jumping. All movement goes through the clamping in MoveTo.
 */
using UnityEngine;
namespace Selririx.Moefan.Views.Touch
{
	using Touch = UnityEngine.Touch;
	/// <summary>
	/// リザルト画像ピンチアウト機能
	/// </summary>
	public class PinchViewer : Selririx.Framework.SelririxMonoBehaviour
	{
		public Camera camera;
		public GameObject target;
		public bool autoStart;
		public float moveToLimitScale = 1;// =1以下だと動かないけど、=1以上だと動かせちゃう
		public float moveToLimitScaleUP = 1;// =1以下だと動かないけど、=1以上だと動かせちゃう
		public float moveToLimitScaleDOWN = 1;// =1以下だと動かないけど、=1以上だと動かせちゃう
		public float maxScaleX = 2;
		public float maxScaleY = 2;
		public float speedScale = 1;
		public float minScaleX = 1;
		public float minScaleY = 1;
		
		float initPositionX;
		float initPositionY;
		
		float screenHeight;
		float screenWidth;
		Vector3 initPosition;
		/// <summary>
		/// Finger distance at the last pinch step; -1 until a pinch begins, which blocks scaling.
		/// </summary>
		float prevLength = -1;
		Vector3 touchStartWorldPosition;
		Vector3 touchStartTargetWorldPosition;
		Vector3 touchStartTargetLocalScale;
		bool canDrag = false;
		bool initialized = false;
		
		void Start()
		{
			if (autoStart) Initialize();
		}
		
		void OnDestroy()
		{
			Finalize();
		}
		
		void OnGUI()
		{
			if (initialized) 
			{
				Drag();
				PinchInOut();
			}
		}
		
		public void Initialize()
		{
			if (initialized) return;
			
			screenHeight = Screen.height;
			screenWidth = Screen.width;
			// Without a target nothing is set and OnGUI stays idle, so Initialize can be called
			// again once a target is assigned.
			if (target != null)
			{
				InitializeScale();
				InitializePosition();
				initialized = true;
			}
		}
		
		public void Finalize()
		{
			if (initialized)
			{
				InitializeScale();
				InitializePosition();
				initialized = false;
			}
		}
		
		void InitializeScale()
		{
			target.transform.localScale = new Vector3(minScaleX, minScaleY, 1);
		}
		
		void InitializePosition()
		{
			target.transform.localPosition = new Vector3(initPositionX, initPositionY, target.transform.localPosition.z);
			// World position of the start pose; MoveTo bounds and pinch offsets are measured from
			// it.
			initPosition = target.transform.position;
		}
		
		Camera GetCamera()
		{
			// Falls back to the object tagged MenuCamera, then to Camera.main, and stores the
			// result for later calls.
			if (camera == null) 
			{
				var obj = GameObject.FindGameObjectWithTag("MenuCamera");
				if (obj == null) 
				{
					camera = Camera.main;
				} 
				else 
				{
					camera = obj.GetComponent<Camera>();
				}
			}
			return camera;
		}
		
		void Drag()
		{
			// Only a single touch drags; two fingers are left to PinchInOut.
			if (Input.touchCount != 1) return;
			Touch touch = Input.GetTouch (0);
			
			if (touch.phase == TouchPhase.Began)
			{
				touchStartWorldPosition = GetCamera().ScreenToWorldPoint(touch.position);
				touchStartTargetWorldPosition = target.transform.position;
				canDrag = true;
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				if (canDrag)
				{
					Vector3 currentWorldPosition = GetCamera().ScreenToWorldPoint(touch.position);
					// Finger travel in world units since the drag began, added to the target's
					// start position.
					Vector3 tmpPos = currentWorldPosition - touchStartWorldPosition;
					
					MoveTo(touchStartTargetWorldPosition + tmpPos);
				}
				else
				{
					touchStartWorldPosition = GetCamera().ScreenToWorldPoint(touch.position);
					touchStartTargetWorldPosition = target.transform.position;
					canDrag = true;
				}
			}
		}
		
		
		void MoveTo(Vector2 direction)
		{
			if (target == null) return;
			
			float h = screenWidth / 2;
			float v = screenHeight / 2;
			
			// At scale 1, diffW and diffH are 0, so min equals max and the target is pinned; at
			// scale 2 on a 1080-wide screen diffW is 540 pixels. moveToLimitScaleUP scales the
			// lower y bound and moveToLimitScaleDOWN the upper one.
			float diffW = h * (target.transform.localScale.x - 1f) * moveToLimitScale;
			float diffH = v * (target.transform.localScale.y - 1f) * moveToLimitScale;
			
			var min = (Vector2)(GetCamera().ScreenToWorldPoint(new Vector2(h - diffW, v - diffH * moveToLimitScaleUP)) + initPosition);
			var max = (Vector2)(GetCamera().ScreenToWorldPoint(new Vector2(h + diffW, v + diffH * moveToLimitScaleDOWN)) + initPosition);
			
			direction.x = Mathf.Clamp(direction.x, min.x, max.x);
			direction.y = Mathf.Clamp(direction.y, min.y, max.y);
			
			var pos = new Vector3(direction.x, direction.y, initPosition.z);
			target.transform.position = pos;
		}
		
		
		void PinchInOut()
		{
			if (Input.touchCount < 2) return;
			Touch touch1 = Input.GetTouch (0);
			Touch touch2 = Input.GetTouch (1);
			
			//最初にタッチされたとき
			if (touch2.phase == TouchPhase.Began)
			{
				canDrag = false;
				//前回の2点間の距離を保存しておく
				prevLength = Vector2.Distance(touch1.position, touch2.position);
				touchStartTargetWorldPosition = target.transform.position;
				touchStartTargetLocalScale = target.transform.localScale;
			}
			else if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved) 
			{
				// Each step scales by the change since the previous moved step, and prevLength is
				// updated after each step.
				float currentLength = Vector2.Distance(touch1.position, touch2.position);
				
				if  (prevLength > 0) 
				{
					//現在の2点間の距離から、移動量に応じた拡大率を計算
					float diff = currentLength - prevLength;
					// Example: fingers spreading 108 pixels on a 1080-wide screen with speedScale
					// 1 add 0.1 to both axes, then each axis is clamped to its min and max.
					float magnification = diff / screenWidth * speedScale;
					
					Vector3 scale = target.transform.localScale;
					
					float scale_x = Mathf.Max(Mathf.Min(scale.x + magnification, maxScaleX), minScaleX);
					float scale_y = Mathf.Max(Mathf.Min(scale.y + magnification, maxScaleY), minScaleY);
					
					Vector3 resultScale = new Vector3(scale_x, scale_y, scale.z);
					
					//拡大縮小実行
					target.transform.localScale = resultScale;
					
					// Rescales the offset from initPosition by how much the scale above minimum
					// changed since the pinch began; min 1, start 1.5 and now 2 give factor 2.
					// Returning to minimum brings the target back to initPosition, and a pinch
					// begun at minimum leaves the position alone.
					float startScale = touchStartTargetLocalScale.x - minScaleX;
					float endScale = target.transform.localScale.x - minScaleX;
					if (startScale > 0) 
					{
						float magnification2 = endScale / startScale;
						
						Vector3 targetLocal = touchStartTargetWorldPosition - initPosition;
						Vector2 magnificationFixedPosition = new Vector2(targetLocal.x * magnification2 + initPosition.x, targetLocal.y * magnification2 + initPosition.y);
						MoveTo(magnificationFixedPosition);
					} 

				}
				
				//今回の処理のために現在値の保存
				prevLength = currentLength;
			}
		}
	}
}
