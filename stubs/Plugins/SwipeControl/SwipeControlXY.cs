// Stand-in for the SwipeControlXY swipe component (global namespace): not the asset; keeps the values and areas callers set; no touch reaches it (IsTouched is false) and smoothValue follows currentValue each frame.
using UnityEngine;

public class SwipeControlXY : MonoBehaviour
{
	public bool controlEnabled = true;
	public bool skipAutoSetup;
	public float inertia = 1f;
	public float moveCorrection = 1f;
	public float dragThreshold;
	public float boundingFriction;
	public Vector2 startValue;
	public Vector2 currentValue;
	public Vector2 maxValue;
	public Vector2 smoothValue;
	public Vector2 pxDistBetweenValues;
	public Matrix4x4 matrix = Matrix4x4.identity;
	Rect activeArea, leftEdge, rightEdge;

	void Start()
	{
		if (!skipAutoSetup) {
			Setup();
		}
	}

	public void Setup() => smoothValue = currentValue;

	public void SetActiveArea(Rect area) => activeArea = area;

	public void SetEdgeRects(Rect left, Rect right)
	{
		leftEdge = left;
		rightEdge = right;
	}

	public bool IsTouched() => false;

	void Update() => smoothValue = currentValue;
}
