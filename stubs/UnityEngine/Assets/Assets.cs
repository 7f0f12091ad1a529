// Stand-in for Unity's AudioClip, TextAsset, Mesh, RuntimeAnimatorController and Font: not Unity; blank assets that keep their data (a blank clip lasts 0 s).
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip() { }

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0;

		/// <summary>
		/// The stream flag is ignored and the clip holds no sample data.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

		public string text => Encoding.UTF8.GetString(data);
		public byte[] bytes => (byte[])data.Clone();
		public override string ToString() => text;
	}

	public sealed class Mesh : Object
	{
		Vector3[] points = new Vector3[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])points.Clone(); } set { points = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		/// <summary>
		/// Does nothing in this stub, since it keeps no bounds; Unity recomputes the mesh's bounds
		/// from its vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class RuntimeAnimatorController : Object
	{
		protected RuntimeAnimatorController() { }
	}
}

namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
