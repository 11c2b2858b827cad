/*
 * Runs each report command on the sample solution and checks two results: what the command records
 * in the .esd solution document and what it writes under doc/<type>/. The document keeps one
 * section per report (lines, build, structure, history), and the summary command fills build,
 * structure and lines in one run. settings.xml chooses the style for each report type, where
 * [user] asks in a dialog, and chooses the output type: HTML index pages, or XML with an
 * xml-stylesheet instruction. Version joins the four version attributes of a node with dots.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace TormeVia.Tools.Tests
{
	public class ReportTests
	{
		static string Version(XmlNode nd)
		{
			return nd.Attributes["major"].Value + "." + nd.Attributes["minor"].Value + "." + nd.Attributes["build"].Value + "." + nd.Attributes["revision"].Value;
		}

		[Fact]
		public void CountLinesWritesItsPageAndReplacesItsSection()
		{
			using Sample s = new Sample();
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdLineCnt");
			s.Run("CmdLineCnt");
			XmlDocument doc = s.Doc();
			// After two runs there is still one project node each for Lib and App, so the second
			// run replaced the section instead of adding to it.
			Assert.Equal(2, doc.SelectNodes("//solution/lines/project").Count);
			XmlNode nd = doc.SelectSingleNode("//lines/project[@name='Lib']/file[@name='Reader.cs']");
			Assert.Equal("C# source", nd.Attributes["type"].Value);
			// The row on the page shows the same source figure as the document.
			Assert.Contains("<td>Reader.cs</td><td>C# source</td><td>" + nd.Attributes["source"].Value + "</td>", s.Read("doc/lines/index.html"));
		}

		[Fact]
		public void CountBuildReportsTheVersions()
		{
			using Sample s = new Sample();
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdBuildCnt");
			Assert.Equal("1.2.3.4", Version(s.Doc().SelectSingleNode("//build/project[@name='Lib']")));
			// App has no AssemblyInfo.cs, and its row on the page shows 1.0.0.*.
			Assert.Contains("<td>App</td><td>1.0.0.*</td>", s.Read("doc/build/index.html"));
		}

		/// <summary>
		/// Missing parts become 0 and a missing revision becomes *, so 3.1 gives 3.1.0.*. A * in
		/// the build place likewise gives 0 with * as the revision, so 3.1.* also gives 3.1.0.*.
		/// </summary>
		[Theory]
		[InlineData("3", "3.0.0.*")]
		[InlineData("3.1", "3.1.0.*")]
		[InlineData("3.1.2", "3.1.2.*")]
		[InlineData("3.1.2.9", "3.1.2.9")]
		[InlineData("3.1.*", "3.1.0.*")]
		public void AssemblyVersionsOfEachLength(string szVersion, string szRecorded)
		{
			using Sample s = new Sample();
			s.Write("Lib/Properties/AssemblyInfo.cs", "[assembly: AssemblyVersion(\"" + szVersion + "\")]\n");
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdBuildCnt");
			Assert.Equal(szRecorded, Version(s.Doc().SelectSingleNode("//build/project[@name='Lib']")));
		}

		[Fact]
		public void GenerateDocRecordsTheCodeModel()
		{
			using Sample s = new Sample();
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdDocGen");
			XmlNode lib = s.Doc().SelectSingleNode("//solution/structure/project[@name='Lib']");
			// The doc, fullname and parameter doc values come from the summary and param lines
			// above Read in Reader.cs.
			XmlNode read = lib.SelectSingleNode("class[@name='Reader']/function[@name='Read']");
			Assert.Equal("Reads a line.", read.Attributes["doc"].Value);
			Assert.Equal("Lib.Reader.Read", read.Attributes["fullname"].Value);
			Assert.Equal("The line.", read.SelectSingleNode("parameter[@name='line' and @type='string']/@doc").Value);
			// a type inside a type stands beside it, named by both
			Assert.Equal("Private", lib.SelectSingleNode("class[@name='Reader.Inner']/@access").Value);
			Assert.Contains("Reads a line.", s.Read("doc/structure/index.html"));
		}

		[Fact]
		public void SummaryReportsAllSections()
		{
			using Sample s = new Sample();
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdSummary");
			XmlDocument doc = s.Doc();
			Assert.NotNull(doc.SelectSingleNode("//solution/build/project[@name='App']"));
			Assert.NotNull(doc.SelectSingleNode("//solution/structure/project/class[@name='Program']"));
			Assert.NotNull(doc.SelectSingleNode("//solution/lines/project/file[@name='Program.cs']"));
			string szPage = s.Read("doc/summary/index.html");
			Assert.Contains("<td>Lib</td><td>1.2.3.4</td>", szPage);
			Assert.Contains("Reads notes.", szPage);
			Assert.Contains("<td>notes.xml</td>", szPage);
		}

		[Fact]
		public void VersionHistoryReportShowsTheNotes()
		{
			using Sample s = new Sample();
			// The history is written into the .esd before the solution opens, so the add-in reads
			// it on open.
			s.Write("App.esd", "<solution><history><project name='Lib'><version major='1' minor='2' build='3' revision='4'>first cut</version></project></history></solution>");
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdVerHistS");
			Assert.Contains("<td>1.2.3.4</td><td>first cut</td>", s.Read("doc/history/index.html"));
		}

		[Fact]
		public void WebPageNamesTheInstalledUpdates()
		{
			using Sample s = new Sample();
			XmlDocument doc = new XmlDocument();
			string szSettings = Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), "settings.xml");
			doc.Load(szSettings);
			// Only updates with an esid count. B has none and is left out, and each esid is
			// followed by a dash, which gives 17-4-.
			doc.SelectSingleNode("//estools/updates").InnerXml = "<update name='A' uname='a' esid='17' /><update name='B' uname='b' /><update name='C' uname='c' esid='4' />";
			doc.Save(szSettings);
			StringWriter sw = new StringWriter();
			TextWriter twOld = Console.Out;
			// CmdWeb is checked by the text it leaves on Console.Out; the finally block restores
			// the old writer even if Run fails.
			Console.SetOut(sw);
			try { s.Run("CmdWeb"); }
			finally { Console.SetOut(twOld); }
			Assert.Equal("Navigate http://localhost/tormevia/tools/?installed=17-4-", sw.ToString().Trim());
		}

		[Fact]
		public void UserChoiceOffersTheStylesAndCancelWritesNothing()
		{
			using Sample s = new Sample();
			s.Setting("//estools/display/@lines", "[user]");
			s.Host.OpenSolution(s.Sln);
			string szItems = null;
			Sample.Answer(f =>
			{
				ComboBox combo = (ComboBox)f.Controls.Find("comboBox1", true)[0];
				szItems = combo.Items.Count + " " + combo.Text;
				((Button)f.Controls.Find("button2", true)[0]).PerformClick();
			});
			s.Run("CmdLineCnt");
			// The dialog offers two styles with Default selected. button2 cancels it, so no page
			// is written.
			Assert.Equal("2 Default", szItems);
			Assert.False(File.Exists(Path.Combine(s.Dir, "doc/lines/index.html")));
			// button1 accepts the choice, and the page is written.
			Sample.Answer(f => ((Button)f.Controls.Find("button1", true)[0]).PerformClick());
			s.Run("CmdLineCnt");
			Assert.True(File.Exists(Path.Combine(s.Dir, "doc/lines/index.html")));
		}

		[Fact]
		public void XmlOutputHoldsOnlyItsSection()
		{
			using Sample s = new Sample();
			s.Setting("//estools/output/@type", "xml");
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdSummary");
			s.Run("CmdBuildCnt");
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(s.Dir, "doc/build/index.xml"));
			Assert.Equal("xml-stylesheet", doc.FirstChild.Name);
			Assert.Contains("href=\"build.xslt\"", doc.FirstChild.Value);
			Assert.Equal("App", doc.DocumentElement.Attributes["name"].Value);
			Assert.Equal("build", doc.DocumentElement.ChildNodes[0].Name);
			// The build page holds the solution element with only its build section, even though
			// the summary run filled the other sections first. The summary page keeps all three.
			Assert.Equal(1, doc.DocumentElement.ChildNodes.Count);
			Assert.True(File.Exists(Path.Combine(s.Dir, "doc/build/build.xslt")));
			doc.Load(Path.Combine(s.Dir, "doc/summary/index.xml"));
			Assert.Equal(3, doc.DocumentElement.SelectNodes("build|structure|lines").Count);
		}

		[Fact]
		public void LineCountersClassifyEachKindOfFile()
		{
			using Sample s = new Sample();
			s.Write("Lib/a.cs", "int a; // set\n// note\n\n\"//\" + x;\n/* open\n still\n");
			s.Write("Lib/b.vb", "Dim a ' set\n' note\nREM note\n\nx = \"'\"\n");
			s.Write("Lib/c.html", "<p>\n\n<b/> <!-- open\n still\n");
			s.Write("Lib/d.txt", "one\n\n  two\n");
			s.Write("Lib/e.sql", "select 1\n\n");
			s.Write("Lib/f.cs", "using System;\n/* Notes\n   on the basket\n*/\nclass A\n{\n\tint n; /* running */\n\tvoid F() { }\n}\n");
			s.Write("Lib/g.xml", "<notes>\n  <!-- one -->\n  <!-- two\n  -->\n  <note>x</note>\n</notes>\n");
			s.Host.OpenSolution(s.Sln);
			s.Run("CmdLineCnt");
			XmlNode lib = s.Doc().SelectSingleNode("//lines/project[@name='Lib']");
			Func<string, string> figures = szName =>
			{
				XmlNode nd = lib.SelectSingleNode("file[@name='" + szName + "']");
				return nd.Attributes["source"].Value + " " + nd.Attributes["comment"].Value + " " + nd.Attributes["mixed"].Value + " " + nd.Attributes["blank"].Value + " " + nd.Attributes["total"].Value;
			};
			// source and comment each include the mixed lines; total and blank start at 1
			Assert.Equal("2 4 1 2 7", figures("a.cs"));
			Assert.Equal("2 3 1 2 6", figures("b.vb"));
			Assert.Equal("2 2 1 2 5", figures("c.html"));
			// A text file counts every non-blank line as a comment: one and two. In e.sql the two
			// trailing newlines give two blank lines after the single source line.
			Assert.Equal("0 2 0 2 4", figures("d.txt"));
			Assert.Equal("1 0 0 2 3", figures("e.sql"));
			// a comment closed on its own line ends there, and its closing marker is not code
			Assert.Equal("6 4 1 1 10", figures("f.cs"));
			Assert.Equal("3 3 0 1 7", figures("g.xml"));
		}
	}
}
