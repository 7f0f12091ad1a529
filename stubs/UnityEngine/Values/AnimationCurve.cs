// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: not Unity; keys with tangents, evaluated by cubic Hermite interpolation.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] keyList;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys {
			get { return (Keyframe[])keyList.Clone(); }
			set { keyList = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
		}

		public int length => keyList.Length;

		/// <summary>
		/// Times outside the keys always give the first or last key's value here, because Unity's
		/// preWrapMode and postWrapMode, which can loop or ping-pong instead, do not exist in this
		/// stub.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keyList.Length == 0) return 0;
			if (time <= keyList[0].time) return keyList[0].value;
			var last = keyList[keyList.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (keyList[i].time < time) i++;
			Keyframe a = keyList[i - 1], b = keyList[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
