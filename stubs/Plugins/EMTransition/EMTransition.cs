// Stand-in for the EMTransition screen-transition component (global namespace): not the asset; Play() runs the transition at once (nothing is drawn) and raises onTransitionComplete on the next frame; flip and FlipAnimationCurve keep the direction.
using UnityEngine;
using UnityEngine.Events;

public class EMTransition : MonoBehaviour
{
	public bool flip;
	bool curveFlipped;
	public UnityEvent onTransitionComplete = new UnityEvent();

	public void Play() => Engine.Post(() => {
		if (this != null) {
			onTransitionComplete.Invoke();
		}
	});

	public void FlipAnimationCurve() => curveFlipped = !curveFlipped;
}
