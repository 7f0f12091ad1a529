// Rewritten from its callers: puts the default font, downloaded by the title to Resources/Fonts/default.unity3d,
// on the Text of its object.
using System.IO;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI {
	public class DownloadableTextInjector : SelririxMonoBehaviour {
		static readonly string DefaultFontFilePath = ResourceDownloadService.RootDirectory + "/Fonts/default.unity3d";
		static Font defaultFont;

		void Awake () {
			Load ();
		}

		/// <summary>
		/// Sets the default font on this object's Text once the font file is there; otherwise the Text keeps its font.
		/// </summary>
		public void Load () {
			var text = GetComponent<Text> ();
			var font = LoadDefaultFont ();
			if (text != null && font != null) text.font = font;
		}

		/// <summary>
		/// The font held by the file, or null when the file is missing. The bundle's content can't be read without
		/// Unity, so it stands as a blank font named after the file.
		/// </summary>
		public static Font LoadDefaultFontFromFile () {
			var bundle = AssetBundle.CreateFromFile (ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.MakePath (DefaultFontFilePath));
			if (bundle == null) {
				defaultFont = null;
				return null;
			}
			defaultFont = new Font ();
			defaultFont.name = bundle.name;
			bundle.Unload (false);
			return defaultFont;
		}

		public static Font LoadDefaultFont () {
			return defaultFont != null ? defaultFont : LoadDefaultFontFromFile ();
		}

		/// <summary>
		/// Called from a worker thread.
		/// </summary>
		public static void DeleteDefaultFontFile () {
			defaultFont = null;
			var path = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.MakePath (DefaultFontFilePath);
			if (File.Exists (path)) File.Delete (path);
		}
	}
}
