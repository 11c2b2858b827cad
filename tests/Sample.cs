using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using DevEnv;

namespace TormeVia.Tools.Tests
{
	/// <summary>A solution of two C# projects on disk, and the stand-in host with the add-in loaded.</summary>
	public class Sample : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "tvt-" + Guid.NewGuid().ToString("N"));
		public readonly Host Host = new Host();
		readonly string szSettings = Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), "settings.xml");
		readonly string szSettingsText;

		public Sample()
		{
			Write("App.sln", "Microsoft Visual Studio Solution File, Format Version 12.00\n" +
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Lib\", \"Lib\\Lib.csproj\", \"{1}\"\nEndProject\n" +
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{2}\"\nEndProject\n");
			Write("Lib/Lib.csproj", "<Project />\n");
			Write("Lib/Properties/AssemblyInfo.cs", "using System.Reflection;\n// [assembly: AssemblyVersion(\"1.0.*\")]\n[assembly: AssemblyVersion(\"1.2.3.4\")]\n");
			Write("Lib/Reader.cs", "namespace Lib\n{\n\t/// <summary>Reads notes.</summary>\n\tpublic class Reader\n\t{\n" +
				"\t\t// the count\n\t\tint count; // so far\n\n" +
				"\t\t/// <summary>Reads a line.</summary>\n\t\t/// <param name=\"line\">The line.</param>\n" +
				"\t\tpublic int Read(string line) { return line.Length; }\n\n\t\tclass Inner { }\n\t}\n}\n");
			Write("Lib/notes.xml", "<notes>\n  <!-- a note -->\n\n  <note>one</note>\n</notes>\n");
			Write("App/App.csproj", "<Project />\n");
			Write("App/Program.cs", "namespace App\n{\n\tstatic class Program\n\t{\n\t\tstatic void Main() { }\n\t}\n}\n");
			szSettingsText = File.ReadAllText(szSettings);
			Host.LoadAddIn(typeof(Connect).Assembly.Location);
		}

		/// <summary>Puts back the add-in's settings.xml as the test found it.</summary>
		public void Dispose()
		{
			File.WriteAllText(szSettings, szSettingsText);
		}

		/// <summary>Sets an attribute or element text of the add-in's settings.xml.</summary>
		public void Setting(string szXPath, string szValue)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(szSettings);
			doc.SelectSingleNode(szXPath).InnerText = szValue;
			doc.Save(szSettings);
		}

		/// <summary>Runs a command of the add-in as the Tools menu does.</summary>
		public void Run(string szCmd)
		{
			Assert.True(Host.RunCommand("TormeVia.Tools.Connect." + szCmd));
		}

		public XmlDocument Doc()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Esd);
			return doc;
		}

		/// <summary>Answers the next modal dialog that opens, as a user would; stop the timer if none may open.</summary>
		public static Timer Answer(Action<Form> act)
		{
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms)
					if (f.Modal) { t.Stop(); act(f); return; }
			};
			t.Start();
			return t;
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
