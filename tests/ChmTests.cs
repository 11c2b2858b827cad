/*
 * Checks the CHM output style. Chm names that style for one report type in settings.xml, opens the
 * sample solution and runs the command. It expects one modal question titled TormeVia Tools,
 * answered No, and a file at doc/<type>/<type>.chm that begins with the ITSF signature. The
 * question is answered through Sample.Answer, which must be set up before Run because the modal
 * question blocks until it is answered. The settings test works on SettingsDialog directly, with
 * no host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace TormeVia.Tools.Tests
{
	public class ChmTests
	{
		/// <summary>Runs a report command with the CHM style chosen for its type, and says No to opening the result.</summary>
		static string Chm(Sample s, string szType, string szCmd)
		{
			s.Setting("//estools/display/@" + szType, "TormeVia.Tools.Styles.ChmAddin");
			s.Host.OpenSolution(s.Sln);
			string szAsked = null;
			Sample.Answer(f => { szAsked = f.Text; f.DialogResult = DialogResult.No; });
			s.Run(szCmd);
			Assert.Equal("TormeVia Tools", szAsked);
			byte[] chm = File.ReadAllBytes(Path.Combine(s.Dir, "doc/" + szType + "/" + szType + ".chm"));
			Assert.Equal("ITSF", Encoding.ASCII.GetString(chm, 0, 4));
			// ISO-8859-1 maps every byte to exactly one character, so page paths stored in the
			// archive come through whole and Contains can find them among the binary data.
			return Encoding.GetEncoding("iso-8859-1").GetString(chm);
		}

		[Fact]
		public void BuildCompilesToAHelpFile()
		{
			using Sample s = new Sample();
			// a compiler that writes more to standard output than a pipe holds, and gives up after 5 s
			s.Write("hhc", "#!/bin/sh\ntimeout 5 head -c 200000 /dev/zero || exit 1\nexec hhc.exe \"$1\"\n");
			// The script is started as a program, so it must be executable; WaitForExit makes sure
			// chmod has finished before the add-in could run it.
			Process.Start("chmod", "+x \"" + Path.Combine(s.Dir, "hhc") + "\"").WaitForExit();
			s.Setting("//estools/userdata/TormeVia.Tools.Styles.ChmAddin/@hhc", Path.Combine(s.Dir, "hhc"));
			string szChm = Chm(s, "build", "CmdBuildCnt");
			Assert.Contains("/buildSolution.html", szChm);
			// Only the pages of the build report go into this help file; Lib's lines page must
			// not.
			Assert.DoesNotContain("/linesLib.html", szChm);
		}

		[Fact]
		public void SummaryHoldsThePagesOfAllTypes()
		{
			using Sample s = new Sample();
			string szChm = Chm(s, "summary", "CmdSummary");
			foreach (string szPage in new string[] { "summarySolution", "commentsSolution", "historySolution", "buildSolution", "linesSolution", "linesLib", "linesApp", "structureSolution", "structureLib", "structureApp" })
				Assert.Contains("/" + szPage + ".html", szChm);
		}

		[Fact]
		public void SettingsPageEditsTheCompilerPath()
		{
			string szDir = Path.GetDirectoryName(typeof(Connect).Assembly.Location);
			XmlDocument docStg = new XmlDocument();
			docStg.Load(szDir + "/settings.xml");
			// appdir is set to the assembly folder before the dialog reads the document.
			docStg.SelectSingleNode("//estools/@appdir").Value = szDir;
			SettingsDialog dlg = new SettingsDialog(szDir, docStg);
			dlg.Show();
			TextBox text = (TextBox)dlg.Controls.Find("textHHC", true)[0];
			Assert.Equal("hhc.exe", text.Text);
			text.Text = "/usr/bin/chmcmd";
			((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();
			Assert.Equal("/usr/bin/chmcmd", docStg.SelectSingleNode("//estools/userdata/TormeVia.Tools.Styles.ChmAddin/@hhc").Value);
		}
	}
}
