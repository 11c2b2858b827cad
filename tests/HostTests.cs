using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using DevEnv;
using Xunit;

namespace TormeVia.Tools.Tests
{
	public class HostTests
	{
		static Dictionary<string, bool> Buttons(Host host)
		{
			Dictionary<string, bool> btns = new Dictionary<string, bool>();
			foreach (KeyValuePair<string, Auto> btn in host.ToolsBar)
				btns[btn.Key.Substring("TormeVia.Tools.Connect.".Length)] = (bool)btn.Value.Values["Enabled"];
			return btns;
		}

		[Fact]
		public void LoadMakesTheCommandsAndFollowsTheSolution()
		{
			using Sample s = new Sample();
			Dictionary<string, bool> btns = Buttons(s.Host);
			// There are nine commands. With no solution open, only the three that need none are
			// enabled, and the reminder window is shown but cannot add a note.
			Assert.Equal(9, btns.Count);
			Assert.True(btns["CmdEditProps"] && btns["CmdReminder"] && btns["CmdWeb"]);
			Assert.False(btns["CmdLineCnt"] || btns["CmdBuildCnt"] || btns["CmdDocGen"] || btns["CmdVerHist"] || btns["CmdVerHistS"] || btns["CmdSummary"]);
			Assert.True(s.Host.ToolWindows[0].Visible);
			Assert.False(s.Reminder("btnNew").Enabled);

			s.Host.OpenSolution(s.Sln);
			Assert.DoesNotContain(false, Buttons(s.Host).Values);
			Assert.True(s.Reminder("btnNew").Enabled);

			s.Host.CloseSolution();
			Assert.False(Buttons(s.Host)["CmdSummary"]);
			Assert.False(s.Reminder("btnNew").Enabled);
			Assert.Equal("(no solution is opened)", s.Reminder("textNote").Text);
			// The reminder command must still report success with no solution open.
			Assert.True(s.Host.RunCommand("TormeVia.Tools.Connect.CmdReminder"));
		}

		[Fact]
		public void BuildBumpsTheBuildNumbers()
		{
			using Sample s = new Sample();
			s.Host.OpenSolution(s.Sln);
			s.Host.Build();
			s.Host.CloseSolution();
			Assert.Contains("// [assembly: AssemblyVersion(\"1.0.*\")]\n[assembly: AssemblyVersion(\"1.2.4.4\")]", s.Read("Lib/Properties/AssemblyInfo.cs"));
			XmlDocument doc = s.Doc();
			XmlNode lib = doc.SelectSingleNode("//solution/build/project[@name='Lib']");
			XmlNode app = doc.SelectSingleNode("//solution/build/project[@name='App']");
			Assert.Equal("1.2.4.4", lib.Attributes["major"].Value + "." + lib.Attributes["minor"].Value + "." + lib.Attributes["build"].Value + "." + lib.Attributes["revision"].Value);
			// App has no AssemblyInfo.cs in the sample, and its record reads 0.0.0.0.
			Assert.Equal("0.0.0.0", app.Attributes["major"].Value + "." + app.Attributes["minor"].Value + "." + app.Attributes["build"].Value + "." + app.Attributes["revision"].Value);

			// a version with no closing quote is reported and left as it is
			s.Write("App/Properties/AssemblyInfo.cs", "[assembly: AssemblyVersion(\"1.0\n");
			s.Host.OpenSolution(s.Sln);
			string szAsked = null;
			// The error box is closed rather than answered; its title shows that it came from the
			// add-in.
			Sample.Answer(f => { szAsked = f.Text; f.Close(); });
			s.Host.Build();
			s.Host.CloseSolution();
			Assert.Equal("TormeVia Tools", szAsked);
			Assert.Equal("[assembly: AssemblyVersion(\"1.0\n", s.Read("App/Properties/AssemblyInfo.cs"));
			// The unreadable version removes App's build record instead of keeping the old one.
			Assert.Null(s.Doc().SelectSingleNode("//solution/build/project[@name='App']"));
		}

		[Fact]
		public void ReminderNotesAreKeptInTheSolutionDocument()
		{
			using Sample s = new Sample();
			s.Write("App.esd", "<solution name='App'><reminder><item name='todo'><text>call Bob</text>" +
				"<settings family='Courier New' size='8' italic='false' bold='false' color='#000000' /></item></reminder></solution>");
			s.Host.OpenSolution(s.Sln);
			Assert.Equal("todo", ((ComboBox)s.Reminder("comboNotes")).SelectedItem);
			Assert.Equal("call Bob", s.Reminder("textNote").Text);
			// The edit is only in the text box; closing the solution writes it into the .esd file.
			s.Reminder("textNote").Text = "call Bob and Ann";
			s.Host.CloseSolution();
			XmlDocument doc = s.Doc();
			Assert.Equal("call Bob and Ann", doc.SelectSingleNode("//solution/reminder/item[@name='todo']/text").InnerText);
		}
	}
}
