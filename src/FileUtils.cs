using System.IO;

public static class FileUtils
{
	/// <summary>
	/// Divides by 1024 until the value is below 1024 or reaches TB, and prints it with at most one
	/// decimal. For example, 1536 bytes gives "1.5 KB".
	/// </summary>
	public static string BytesToString(string filename)
	{
		string[] suffix = { "B", "KB", "MB", "GB", "TB" };
		double bytes = new FileInfo(filename).Length;
		int counter = 0;
		while (bytes >= 1024 && counter < suffix.Length - 1)
		{
			counter++;
			bytes /= 1024;
		}
		string result = string.Format("{0:0.#} {1}", bytes, suffix[counter]);
		return result;
	}
}
