using System.IO;
using Xunit;

public class PvpTests
{
	[Fact]
	public void Scratch()
	{
		foreach (string n in new[] { "a", "b" })
		{
			string f = ServerTests.SaveOfAPlayerPastTheTutorial();
			string to = "/tmp/pvp/save-" + n;
			if (Directory.Exists(to)) Directory.Delete(to, true);
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(f)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
	}
}
