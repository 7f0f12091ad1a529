// Stand-in for iTween (global namespace): not iTween; each tween is a small component on the target that moves, scales, colours/fades (uGUI Graphics and SpriteRenderers) or shakes it over simulated time (Time.deltaTime), then calls "oncomplete" by name on the "oncompletetarget" (default: the target) as SendMessage would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each public call reads start and goal values from the target and the argument table. Launch then
/// halts any tween of the same kind on that object and adds a new iTween component holding an apply
/// delegate. Each frame, Update passes the eased progress to that delegate and then loops,
/// ping-pongs or finishes. On finishing it restores shakes, removes itself and sends the completion
/// message.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeInSine, easeInExpo, easeInOutQuad, easeOutBounce, easeOutCubic, easeOutExpo, easeOutQuart, easeOutQuint }

	public enum LoopType { none, loop, pingPong }

	string kind;
	Hashtable args;
	Action<float> apply;
	Action end;
	float time, elapsed;
	EaseType ease;
	LoopType loop;
	bool reverse, stopped;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = Get(args, "islocal") is bool b && b;
		var tr = target.transform;
		var from = local ? tr.localPosition : tr.position;
		var points = new List<Vector3> { from };
		// The path is followed in straight segments, each taking an equal share of the time,
		// unlike iTween, which moves along a smooth curve through the points. A path given as
		// Transforms is not read, so the tween moves to "position" or the x/y/z keys instead.
		if (Get(args, "path") is Vector3[] path) {
			points.AddRange(path);
		} else {
			points.Add(Point(args, "position", from));
		}
		Launch(target, args, "move", e => {
			var p = Along(points, e);
			if (local) {
				tr.localPosition = p;
			} else {
				tr.position = p;
			}
		});
	}

	public static void MoveAdd(GameObject target, Hashtable args)
	{
		var tr = target.transform;
		var from = tr.position;
		var amount = Point(args, "amount", Vector3.zero);
		Launch(target, args, "move", e => tr.position = from + amount * e);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		var tr = target.transform;
		var from = tr.localScale;
		var to = Point(args, "scale", from);
		Launch(target, args, "scale", e => tr.localScale = Vector3.LerpUnclamped(from, to, e));
	}

	public static void FadeTo(GameObject target, float alpha, float time) => FadeTo(target, Hash("alpha", alpha, "time", time));

	public static void FadeTo(GameObject target, Hashtable args) => Colour(target, args, false, true);

	public static void FadeFrom(GameObject target, float alpha, float time) => FadeFrom(target, Hash("alpha", alpha, "time", time));

	public static void FadeFrom(GameObject target, Hashtable args) => Colour(target, args, true, true);

	public static void ColorTo(GameObject target, Color color, float time) => ColorTo(target, Hash("color", color, "time", time));

	public static void ColorTo(GameObject target, Hashtable args) => Colour(target, args, false, false);

	public static void ColorFrom(GameObject target, Hashtable args) => Colour(target, args, true, false);

	public static void ShakePosition(GameObject target, Vector3 amount, float time) => ShakePosition(target, Hash("amount", amount, "time", time));

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		var tr = target.transform;
		var origin = tr.position;
		var amount = Point(args, "amount", Vector3.zero);
		Launch(target, args, "shakePosition", e => tr.position = origin + Jitter(amount, 1f - e), () => tr.position = origin);
	}

	public static void ShakeRotation(GameObject target, Hashtable args)
	{
		var tr = target.transform;
		var origin = tr.localEulerAngles;
		var amount = Point(args, "amount", Vector3.zero);
		Launch(target, args, "shakeRotation", e => tr.localEulerAngles = origin + Jitter(amount, 1f - e), () => tr.localEulerAngles = origin);
	}

	// Stops the tweens on this object where they are (not on its children).
	public static void Stop(GameObject target)
	{
		foreach (var t in target.GetComponents<iTween>()) {
			t.Halt();
		}
	}

	// Fades change only alpha; colours take "color" or single "r"/"g"/"b"/"a". "From" jumps to the given value and tweens back.
	static void Colour(GameObject target, Hashtable args, bool from, bool fadeOnly)
	{
		var include = !(Get(args, "includechildren") is bool b) || b;
		// Only uGUI Graphic and SpriteRenderer colours are tweened, unlike iTween, which tweens
		// material and light colours. A target with neither still gets a tween, which changes
		// nothing but completes and calls oncomplete.
		var graphics = include ? target.GetComponentsInChildren<Graphic>() : target.GetComponents<Graphic>();
		var sprites = include ? target.GetComponentsInChildren<SpriteRenderer>() : target.GetComponents<SpriteRenderer>();
		var setters = new List<(Func<Color> get, Action<Color> set)>();
		foreach (var g in graphics) {
			setters.Add((() => g.color, c => g.color = c));
		}
		foreach (var s in sprites) {
			setters.Add((() => s.color, c => s.color = c));
		}
		var tweens = new List<(Color start, Color goal, Action<Color> set)>();
		foreach (var (get, set) in setters) {
			var current = get();
			var given = current;
			if (fadeOnly) {
				given.a = Num(args, "alpha", Num(args, "amount", current.a));
			} else {
				if (Get(args, "color") is Color c) {
					given = c;
				}
				given = new Color(Num(args, "r", given.r), Num(args, "g", given.g), Num(args, "b", given.b), Num(args, "a", given.a));
			}
			if (from) {
				set(given);
				tweens.Add((given, current, set));
			} else {
				tweens.Add((current, given, set));
			}
		}
		Launch(target, args, "color", e => {
			foreach (var t in tweens) {
				t.set(Color.LerpUnclamped(t.start, t.goal, e));
			}
		});
	}

	static void Launch(GameObject target, Hashtable args, string kind, Action<float> apply, Action end = null)
	{
		foreach (var old in target.GetComponents<iTween>()) {
			if (old.kind == kind) {
				old.Halt();
			}
		}
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.apply = apply;
		t.end = end;
		// No "delay" key is read, so the tween starts at once, unlike iTween, which waits that
		// many seconds first.
		t.time = Num(args, "time", 1f);
		// Unnamed or misspelt keys take iTween's defaults: easeOutExpo, no loop.
		var easeValue = Get(args, "easetype");
		// Ease names that iTween knows but this enum lacks, such as "spring" or "easeOutBack",
		// also fall back to easeOutExpo, where iTween would use that curve.
		t.ease = easeValue is EaseType et ? et : Enum.TryParse(easeValue as string, true, out et) ? et : EaseType.easeOutExpo;
		var loopValue = Get(args, "looptype");
		t.loop = loopValue is LoopType lt ? lt : Enum.TryParse(loopValue as string, true, out lt) ? lt : LoopType.none;
		if (t.time <= 0f) {
			apply(1f);
		}
	}

	void Halt()
	{
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (apply == null) {
			Destroy(this);
		}
		if (stopped || apply == null) {
			return;
		}
		elapsed += Time.deltaTime;
		float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
		apply(Ease(ease, reverse ? 1f - t : t));
		if (t < 1f) {
			return;
		}
		if (loop != LoopType.none) {
			elapsed = 0f;
			reverse = loop == LoopType.pingPong && !reverse;
			return;
		}
		end?.Invoke();
		Halt();
		Complete();
	}

	// SendMessage-style: every MonoBehaviour on the target with a method of that name (none or one parameter) is called.
	void Complete()
	{
		if (!(Get(args, "oncomplete") is string method)) {
			return;
		}
		var receiver = Get(args, "oncompletetarget") as GameObject ?? gameObject;
		var parameter = Get(args, "oncompleteparams");
		foreach (var behaviour in receiver.GetComponents<MonoBehaviour>()) {
			for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType) {
				var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				if (m != null) {
					m.Invoke(behaviour, m.GetParameters().Length == 0 ? null : new[] { parameter });
					break;
				}
			}
		}
	}

	static float Ease(EaseType type, float t)
	{
		switch (type) {
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
			case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
			case EaseType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}

	static Vector3 Along(List<Vector3> points, float e)
	{
		if (points.Count == 1) {
			return points[0];
		}
		float s = Mathf.Clamp01(e) * (points.Count - 1);
		int i = Math.Min((int)s, points.Count - 2);
		return Vector3.Lerp(points[i], points[i + 1], s - i);
	}

	static Vector3 Jitter(Vector3 amount, float scale) =>
		new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z)) * scale;

	// A vector (or a Transform's position) under key, else the x/y/z keys over fallback.
	static Vector3 Point(Hashtable args, string key, Vector3 fallback)
	{
		var value = Get(args, key);
		if (value is Vector3 v) {
			return v;
		}
		if (value is Transform t) {
			return key == "scale" ? t.localScale : t.position;
		}
		return new Vector3(Num(args, "x", fallback.x), Num(args, "y", fallback.y), Num(args, "z", fallback.z));
	}

	static float Num(Hashtable args, string key, float fallback)
	{
		var value = Get(args, key);
		return value == null ? fallback : Convert.ToSingle(value);
	}

	// Keys are matched ignoring case, as callers write "easetype" and "easeType".
	static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry entry in args) {
			if (entry.Key is string k && string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) {
				return entry.Value;
			}
		}
		return null;
	}
}

// Stand-in for iTween's iTweenPath component: not iTween; a named list of nodes that GetPath finds among the active ones (null if none).
public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	public static Vector3[] GetPath(string requestedName) =>
		FindObjectsOfType<iTweenPath>().Where(p => string.Equals(p.pathName, requestedName, StringComparison.OrdinalIgnoreCase)).Select(p => p.nodes.ToArray()).FirstOrDefault();
}
