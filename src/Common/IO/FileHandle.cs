/*
 * Static pass-throughs to System.IO.File for checking, reading, writing and deleting files, so the
 * game and its configuration reach the file system through one class; each call behaves and throws
 * exactly as the File method it wraps.
 */
using System.IO;

namespace Common.IO
{
	public class FileHandle
	{
		public FileHandle ()
		{
		}

		public static bool Exists (string path)
		{
			return File.Exists (path);
		}

		public static string ReadAllText (string path)
		{
			return File.ReadAllText (path);
		}

		public static byte[] ReadAllBytes (string path)
		{
			return File.ReadAllBytes (path);
		}

		public static void WriteAllBytes (string path, byte[] data)
		{
			File.WriteAllBytes (path, data);
		}

		public static void WriteAllText (string path, string data)
		{
			File.WriteAllText (path, data);
		}

		public static void Delete (string path)
		{
			File.Delete (path);
		}
	}
}
