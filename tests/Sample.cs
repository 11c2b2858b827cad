using System;
using System.IO;
using System.Windows.Forms;
using DevEnv;

namespace TormeVia.Tools.Tests
{
	/// <summary>A solution of two C# projects on disk, and the stand-in host with the add-in loaded.</summary>
	public class Sample
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "tvt-" + Guid.NewGuid().ToString("N"));
		public readonly Host Host = new Host();

		public Sample()
		{
			Write("App.sln", "Microsoft Visual Studio Solution File, Format Version 12.00\n" +
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Lib\", \"Lib\\Lib.csproj\", \"{1}\"\nEndProject\n" +
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{2}\"\nEndProject\n");
			Write("Lib/Lib.csproj", "<Project />\n");
			Write("Lib/Properties/AssemblyInfo.cs", "using System.Reflection;\n[assembly: AssemblyVersion(\"1.2.3.4\")]\n");
			Write("Lib/Reader.cs", "namespace Lib\n{\n\t/// <summary>Reads notes.</summary>\n\tpublic class Reader\n\t{\n" +
				"\t\t// the count\n\t\tint count; /* so far */\n\n" +
				"\t\t/// <summary>Reads a line.</summary>\n\t\t/// <param name=\"line\">The line.</param>\n" +
				"\t\tpublic int Read(string line) { return line.Length; }\n\n\t\tclass Inner { }\n\t}\n}\n");
			Write("Lib/notes.xml", "<notes>\n  <!-- a note -->\n\n  <note>one</note>\n</notes>\n");
			Write("App/App.csproj", "<Project />\n");
			Write("App/Program.cs", "namespace App\n{\n\tstatic class Program\n\t{\n\t\tstatic void Main() { }\n\t}\n}\n");
			Host.LoadAddIn(typeof(Connect).Assembly.Location);
		}

		public string Sln { get { return Path.Combine(Dir, "App.sln"); } }
		public string Esd { get { return Path.Combine(Dir, "App.esd"); } }

		public void Write(string szFile, string szText)
		{
			string szPath = Path.Combine(Dir, szFile);
			Directory.CreateDirectory(Path.GetDirectoryName(szPath));
			File.WriteAllText(szPath, szText);
		}

		public string Read(string szFile)
		{
			return File.ReadAllText(Path.Combine(Dir, szFile));
		}

		public Control Reminder(string szName)
		{
			return Host.ToolWindows[0].Controls.Find(szName, true)[0];
		}
	}
}
