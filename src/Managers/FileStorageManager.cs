/*
 * Reads and writes files under two fixed folders inside Unity's persistent data path: a resource
 * root for lasting data and a temp root that is emptied when the component is destroyed. Awake
 * builds both root paths, sets a process-wide environment variable and creates the folders, so the
 * other methods rely on Awake having run. Each public method takes a path relative to one root and
 * resolves it through MakePath or MakeTempPath by plain string joining. Objects are stored as
 * bytes packed by ObjectPacker, and LoadObject reports a missing file as None rather than
 * throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using Selririx.Moefan.Utils;
using Selririx.Framework;
using MsgPack;

namespace Selririx.Moefan.Managers {
	public class FileStorageManager : ApplicationSelririxMonoBehaviour<FileStorageManager> {
		private static readonly string ResourceDirectory = "DAT";
		private static readonly string TempDirectory = "TEMP";

		private string ResourcePath;
		private string TempPath;

		void Awake()
		{
			// Both roots are fixed once here; a persistent path "P" gives "P/DAT" and "P/TEMP".
			ResourcePath = Application.persistentDataPath + "/" + ResourceDirectory;
			TempPath = Application.persistentDataPath + "/" + TempDirectory;
			// Set before any ObjectPacker in this class is created by Save<T> or LoadObject<T>.
			Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
			InitializeDirectory ();
		}

		void OnDestroy()
		{
			DeleteTemp ();
		}

		/// <summary>
		/// Only the two roots are created. Subfolders used in relative paths must first be made
		/// with CreateDirectory, because File.WriteAllBytes does not create missing folders.
		/// </summary>
		public void InitializeDirectory()
		{
			if( !Directory.Exists( ResourcePath ) ) {
				Directory.CreateDirectory( ResourcePath );
			}
			if( !Directory.Exists( TempPath ) ) {
				Directory.CreateDirectory( TempPath );
			}
		}

		public void UnzipSave( string inputRelativeFilePath, string outputRelativeDirectoryPath, int bufferSize = 1024 * 100 )
		{
			ZipUtil.Decompress( MakePath( inputRelativeFilePath ), MakePath( outputRelativeDirectoryPath ), bufferSize );
		}

		public string Save( string relativePath, byte[] bytes )
		{
			string path = MakePath( relativePath );
			// Replaces any existing file at the path in full.
			File.WriteAllBytes( path, bytes );
			return path;
		}

		public string SaveTemp( string relativePath, byte[] bytes )
		{
			string path = MakeTempPath( relativePath );
			File.WriteAllBytes( path, bytes );
			return path;
		}

		public string Save<T>( string relativePath, T obj )
		{
			string path = MakePath( relativePath );
			ObjectPacker packer = new ObjectPacker();
			byte[] bytes = packer.Pack (obj);
			File.WriteAllBytes( path, bytes );
			return path;
		}

		/// <summary>
		/// FileMode.Append creates the file when it is absent and starts writing at its end. The
		/// stream is closed as soon as the callback returns, so the callback must not keep it.
		/// </summary>
		public void Append( string relativePath, Action<FileStream> callback )
		{
			string path = MakePath( relativePath );
			using( FileStream stream = new FileStream( path, FileMode.Append ) ) {
				callback( stream );
			}
		}

		/// <summary>
		/// FileMode.Open throws when the file is missing. The callback's result is captured inside
		/// the using block, so the stream is closed before the result is returned.
		/// </summary>
		public T Open<T>( string relativePath, Func<FileStream, T> callback )
		{
			string path = MakePath( relativePath );
			T result;
			using( FileStream stream = new FileStream( path, FileMode.Open ) ) {
				result = callback( stream );
			}
			return result;
		}

		public FileInfo LoadFile( string relativePath )
		{
			// Constructing a FileInfo does not need the file to exist; callers can check its
			// Exists.
			return new FileInfo( MakePath( relativePath ) );
		}

		public byte[] LoadBytes( string relativePath )
		{
			return File.ReadAllBytes( MakePath( relativePath ) );
		}

		public string GetDigest( string relativePath )
		{
			// The whole file is read into memory before hashing, and a missing file throws here.
			byte[] bytes = LoadBytes( relativePath );
			return MD5Util.digest( bytes );
		}

		public Option<T> LoadObject<T>( string relativePath )
		{
			string path = MakePath( relativePath );
			// A missing file yields None, but a file that exists and fails to unpack throws
			// instead.
			if( !File.Exists( path ) ) {
				return new None<T>();
			}
			ObjectPacker deserializer = new ObjectPacker();
			return new Some<T>( deserializer.Unpack<T>( File.ReadAllBytes( path ) ) );
		}

		public void Delete( string relativePath )
		{
			File.Delete( MakePath( relativePath ) );
		}

		/// <summary>
		/// Empties the temp root but keeps the folder itself, so SaveTemp into its top level keeps
		/// working without InitializeDirectory. Files go first, then each subfolder with everything
		/// in it.
		/// </summary>
		public void DeleteTemp()
		{
			if( !Directory.Exists( TempPath ) ) {
				return;
			}
			{
				string[] paths = Directory.GetFiles( TempPath );
				foreach( string path in paths ) {
					File.Delete( path );
				}
			}
			{
				string[] paths = Directory.GetDirectories( TempPath );
				foreach( string path in paths ) {
					Directory.Delete( path, true );
				}
			}
		}

		public bool Exists( string relativePath )
		{
			return File.Exists( MakePath( relativePath ) );
		}

		public bool ExistsTemp( string relativePath )
		{
			return File.Exists( MakeTempPath( relativePath ) );
		}

		// ディレクトリの作成
		public void CreateDirectory( string relativePath )
		{
			// Creates any missing intermediate folders and does nothing when the folder already
			// exists.
			Directory.CreateDirectory( MakePath( relativePath ) );
		}
		
		// ディレクトリ削除
		public void DeleteDirectory( string relativePath, bool recursive = false )
		{
			// The existence check avoids a throw for a missing folder. With recursive false, a
			// folder that still holds entries makes Delete throw.
			if (ExistsDirectory (relativePath)){
				Directory.Delete( MakePath( relativePath ), recursive );
			}
		}
		
		// ディレクトリの存在チェック
		public bool ExistsDirectory( string relativePath )
		{
			return Directory.Exists( MakePath( relativePath ) );
		}
		
		// ディレクトリ内のファイルリストを取得
		public List<FileInfo> ListDirectory( string relativePath )
		{
			List<FileInfo> list = new List<FileInfo> ();
			// Lists only files directly inside the folder, not those in subfolders; a missing
			// folder gives an empty list.
			if (ExistsDirectory (relativePath)){
				DirectoryInfo folder = new DirectoryInfo( MakePath( relativePath ) );
				FileInfo[] files = folder.GetFiles ();
				list.AddRange(files);
			}
			return list;
		}

		public string MakePath( string relativePath )
		{
			// Plain concatenation with no normalisation; "save/a.dat" becomes ResourcePath +
			// "/save/a.dat".
			return ResourcePath + "/" + relativePath;
		}

		public string MakeTempPath( string relativePath )
		{
			return TempPath + "/" + relativePath;
		}
	}
}
