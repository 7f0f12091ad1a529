// Stand-in for the E-mote player component EmotePlayer (global namespace): not E-mote; keeps the loaded data, the timeline labels and variables callers set; a timeline counts as playing only in the frame it was started (nothing is drawn, the data is not parsed, so it lists no labels of its own).
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmotePlayer : MonoBehaviour
{
	[Serializable]
	public class Variable
	{
		public string label;
		public float minValue = float.NegativeInfinity;
		public float maxValue = float.PositiveInfinity;
	}

	public float bustScale = 1f;
	public Color vertexColor = Color.white;
	public List<Variable> variableList = new List<Variable>();
	byte[] data;
	string mainLabel = "", diffLabel = "";
	readonly Dictionary<string, int> startedFrame = new Dictionary<string, int>();
	readonly Dictionary<string, float> variables = new Dictionary<string, float>();
	readonly Dictionary<string, float> blendRatios = new Dictionary<string, float>();

	public string[] mainTimelineLabels => new string[0];
	public string[] diffTimelineLabels => new string[0];

	public string mainTimelineLabel {
		get { return mainLabel; }
		set { mainLabel = value ?? ""; Play(mainLabel); }
	}

	public string diffTimelineLabel {
		get { return diffLabel; }
		set { diffLabel = value ?? ""; Play(diffLabel); }
	}

	public void LoadData(byte[] bytes)
	{
		data = bytes;
		startedFrame.Clear();
		variables.Clear();
		blendRatios.Clear();
	}

	public void UnloadData()
	{
		data = null;
		mainLabel = diffLabel = "";
		startedFrame.Clear();
	}

	public bool IsTimelinePlaying(string label) => startedFrame.TryGetValue(label ?? "", out var frame) && frame == Time.frameCount;

	public void StopTimeline(string label) => startedFrame.Remove(label ?? "");

	public void SetTimelineBlendRatio(string label, float value, float transition = 0f, float easing = 0f) => blendRatios[label] = value;

	public void SetVariable(string label, float value, float transition = 0f, float easing = 0f)
	{
		variables[label] = value;
		if (!variableList.Exists(v => v.label == label)) {
			variableList.Add(new Variable { label = label });
		}
	}

	void Play(string label)
	{
		if (label.Length > 0) {
			startedFrame[label] = Time.frameCount;
		}
	}
}
