// Rewritten from its callers: zip reading over SharpZipLib (ZipCrypto or AES passwords as it supports).
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Selririx.Moefan.Utils
{
	public static class ZipUtil
	{
		// None when the archive has no entry of that name.
		public static Option<byte[]> ReadEntry(byte[] zipBytes, string entryName, string password, int bufferSize)
		{
			// The password is set before ReadEntry opens any entry stream, since GetInputStream
			// uses it to decrypt encrypted entries.
			using (var zipFile = new ZipFile(new MemoryStream(zipBytes))) {
				zipFile.Password = password;
				return ReadEntry(zipFile, entryName, bufferSize);
			}
		}

		public static Option<byte[]> ReadEntry(string zipPath, string entryName, int bufferSize)
		{
			using (var zipFile = new ZipFile(zipPath)) {
				return ReadEntry(zipFile, entryName, bufferSize);
			}
		}

		// Extracts every entry under outputDirectory, keeping the entries' folders.
		public static void Decompress(string zipPath, string outputDirectory, int bufferSize)
		{
			// One buffer serves every entry, as each copy ends before the next entry starts.
			var buffer = new byte[bufferSize];
			using (var zipFile = new ZipFile(zipPath)) {
				foreach (ZipEntry entry in zipFile) {
					var path = Path.Combine(outputDirectory, entry.Name);
					if (entry.IsDirectory) {
						Directory.CreateDirectory(path);
						continue;
					}
					// The parent folder is made for each file too, since an archive may hold files
					// without a separate directory entry for their folder.
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					using (var input = zipFile.GetInputStream(entry))
					using (var output = File.Create(path)) {
						StreamUtils.Copy(input, output, buffer);
					}
				}
			}
		}

		private static Option<byte[]> ReadEntry(ZipFile zipFile, string entryName, int bufferSize)
		{
			var entry = zipFile.GetEntry(entryName);
			// GetEntry gives null for an unknown name, which becomes None rather than an
			// exception.
			if (entry == null) {
				return new None<byte[]>();
			}
			using (var input = zipFile.GetInputStream(entry))
			using (var output = new MemoryStream()) {
				// The whole decompressed entry is gathered in memory; ToArray returns a copy sized
				// to what was written.
				StreamUtils.Copy(input, output, new byte[bufferSize]);
				return new Some<byte[]>(output.ToArray());
			}
		}
	}
}
