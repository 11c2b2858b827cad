/*
 * Runs WebUpdate.exe and SetupUtil.exe as separate mono processes on copies in a fresh temp
 * folder, then checks what they leave on disk and in settings.xml. A message box would wait for a
 * user, so RunUntilBox watches mono's method trace for MessageBox.Show and kills the process
 * there; an opened box marks the end of a run. Package builds a .estwu package by hand: an info
 * element, the style settings with an optional options page, and one file whose content is the
 * built Default build.xslt in base64. InstallFolder creates the folder and must run before the
 * programs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace TormeVia.Tools.Tests
{
	/// <summary>WebUpdate.exe and SetupUtil.exe, each run as a process in a folder of its own.</summary>
	public class SetupTests
	{
		static readonly string szBin = Path.GetDirectoryName(typeof(SetupTests).Assembly.Location);
		readonly string szDir = Path.Combine(Path.GetTempPath(), "tvs-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Runs a program under mono until it ends or opens its message box (mono's trace of
		/// MessageBox.Show), then ends it; says whether the box opened.
		/// </summary>
		static bool RunUntilBox(string szExe, string szArgs, string szPath)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + szExe + "\" " + szArgs);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			// mono reads extra runtime options from MONO_ENV_OPTIONS. This trace prints an ENTER
			// line on standard output whenever MessageBox.Show is called.
			psi.EnvironmentVariables["MONO_ENV_OPTIONS"] = "--trace=M:System.Windows.Forms.MessageBox:Show";
			// Putting szPath first makes the programs find the recorder scripts before any other
			// program of the same name.
			if (szPath != null) psi.EnvironmentVariables["PATH"] = szPath + ":" + Environment.GetEnvironmentVariable("PATH");
			Process p = Process.Start(psi);
			bool bBox = false;
			string szLine;
			// Reading stops at the first ENTER line. If the output ends before one appears, the
			// program ended without a box.
			while (!bBox && (szLine = p.StandardOutput.ReadLine()) != null)
				bBox = szLine.Contains("ENTER: System.Windows.Forms.MessageBox:Show");
			if (bBox) p.Kill();
			// Waiting after Kill makes sure the process is gone before the test reads its files.
			p.WaitForExit();
			return bBox;
		}

		/// <summary>A package of one xslt style named szName; with bOptions, also its options page.</summary>
		string Package(string szName, string szOut, bool bOptions)
		{
			string szPkg = Path.Combine(szDir, szName + ".estwu");
			// The options page points at the CHM style's class and assembly, and its values
			// element supplies hhc=chmcmd as the package's settings.
			File.WriteAllText(szPkg, "<estwu><info name='" + szName + "' uname='Test.Styles." + szName + "' esid='42' /><settings>" +
				(bOptions ? "<options><values hhc='chmcmd' /><page name='" + szName + "' class='TormeVia.Tools.ChmStyle' assembly='Styles\\unv_DefaultChm\\TormeVia.Tools.Chm.dll' /></options>" : "") +
				"<style directory='Styles\\unv_" + szName + "' type='build' runtype='xslt' run='plain.xslt' /></settings>" +
				"<file out='" + szOut + "'>" + Convert.ToBase64String(File.ReadAllBytes(Path.Combine(szBin, "Styles/unv_Default/build.xslt"))) + "</file></estwu>");
			return szPkg;
		}

		string InstallFolder()
		{
			Directory.CreateDirectory(szDir);
			File.Copy(Path.Combine(szBin, "WebUpdate.exe"), Path.Combine(szDir, "WebUpdate.exe"));
			File.Copy(Path.Combine(szBin, "settings.xml"), Path.Combine(szDir, "settings.xml"));
			return Path.Combine(szDir, "settings.xml");
		}

		[Fact]
		public void WebUpdateInstallsAPackageOnceAndTheUpdatesPageRemovesIt()
		{
			string szSettings = InstallFolder();
			string szPkg = Package("Plain", "Styles\\unv_Plain\\plain.xslt", true);
			Assert.True(RunUntilBox(Path.Combine(szDir, "WebUpdate.exe"), "\"" + szPkg + "\"", null));
			XmlDocument doc = new XmlDocument();
			doc.Load(szSettings);
			// The esid, the installed file path, the style, the options page and the userdata
			// holding the package's values all land in settings.xml.
			Assert.Equal("42", doc.SelectSingleNode("//estools/updates/update[@uname='Test.Styles.Plain']/@esid").Value);
			Assert.Equal("Styles\\unv_Plain\\plain.xslt", doc.SelectSingleNode("//estools/updates/update[@uname='Test.Styles.Plain']/file").InnerText);
			Assert.Equal("plain.xslt", doc.SelectSingleNode("//estools/styles/style[@uname='Test.Styles.Plain' and @type='build' and @name='Plain']/@run").Value);
			Assert.Equal("//estools/userdata/Test.Styles.Plain", doc.SelectSingleNode("//estools/options/dir[@dyn='yes']/page[@name='Plain']/@settings").Value);
			Assert.Equal("chmcmd", doc.SelectSingleNode("//estools/userdata/Test.Styles.Plain/@hhc").Value);
			Assert.True(File.Exists(Path.Combine(szDir, "Styles/unv_Plain/plain.xslt")));

			// A second install of the same package still shows a box, but it must leave
			// settings.xml exactly as it was.
			string szInstalled = File.ReadAllText(szSettings);
			Assert.True(RunUntilBox(Path.Combine(szDir, "WebUpdate.exe"), "\"" + szPkg + "\"", null));
			Assert.Equal(szInstalled, File.ReadAllText(szSettings));

			// a package without options gets no userdata
			Assert.True(RunUntilBox(Path.Combine(szDir, "WebUpdate.exe"), "\"" + Package("Bare", "Styles\\unv_Bare\\plain.xslt", false) + "\"", null));
			doc.Load(szSettings);
			Assert.Equal("Bare", doc.SelectSingleNode("//estools/styles/style[@uname='Test.Styles.Bare']/@name").Value);
			Assert.Null(doc.SelectSingleNode("//estools/userdata/Test.Styles.Bare"));

			// the Updates page of the settings dialog uninstalls both again
			Directory.CreateDirectory(Path.Combine(szDir, "Temp"));
			// appdir is set to the install folder, whose Styles subfolders the removal must
			// delete.
			doc.SelectSingleNode("//estools/@appdir").Value = szDir;
			// Making Plain the current build style checks that removing it resets the choice to
			// [user].
			doc.SelectSingleNode("//estools/display/@build").Value = "Test.Styles.Plain";
			SettingsDialog dlg = new SettingsDialog(szBin, doc);
			dlg.Show();
			TreeView tree = (TreeView)dlg.Controls.Find("treePages", true)[0];
			tree.SelectedNode = tree.Nodes[1];
			ComboBox combo = (ComboBox)dlg.Controls.Find("comboStyles", true)[0];
			for (int n = 0; n < 2; n++)
			{
				// Each pass removes the last style in the list; two passes cover the two test
				// packages installed above.
				combo.SelectedIndex = combo.Items.Count - 1;
				((Button)dlg.Controls.Find("btnRem", true)[0]).PerformClick();
			}
			// an error box while saving is closed, so that the asserts below tell of it
			Timer t = Sample.Answer(f => f.Close());
			((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();
			// Stopping the timer keeps it from closing a modal form that opens later.
			t.Stop();
			Assert.Null(doc.SelectSingleNode("//*[@uname='Test.Styles.Plain' or @uname='Test.Styles.Bare']"));
			Assert.Null(doc.SelectSingleNode("//estools/userdata/Test.Styles.Plain"));
			Assert.Equal("[user]", doc.SelectSingleNode("//estools/display/@build").Value);
			Assert.False(Directory.Exists(Path.Combine(szDir, "Styles/unv_Plain")));
			Assert.False(Directory.Exists(Path.Combine(szDir, "Styles/unv_Bare")));
			Assert.Equal(2, Directory.GetFiles(Path.Combine(szDir, "Temp")).Length);
		}

		[Fact]
		public void WebUpdateRefusesAFileOutsideItsFolder()
		{
			string szSettings = InstallFolder();
			string szBefore = File.ReadAllText(szSettings);
			Assert.True(RunUntilBox(Path.Combine(szDir, "WebUpdate.exe"), "\"" + Package("Plain", "..\\evil.xslt", true) + "\"", null));
			Assert.Equal(szBefore, File.ReadAllText(szSettings));
			// The package targets ..\evil.xslt. A box still opens, but settings.xml must be
			// unchanged and no file may appear in the folder above szDir.
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(szDir), "evil.xslt")));
		}

		[Fact]
		public void SetupUtilRunsItsHelpersOnItsFiles()
		{
			string szSetup = Path.Combine(szDir, "Setup");
			Directory.CreateDirectory(szSetup);
			File.Copy(Path.Combine(szBin, "SetupUtil.exe"), Path.Combine(szSetup, "SetupUtil.exe"));
			// The add-in DLL goes one folder above SetupUtil.exe, the layout whose paths the log
			// then shows.
			File.Copy(Path.Combine(szBin, "TormeVia.Tools.dll"), Path.Combine(szDir, "TormeVia.Tools.dll"));
			// a recorder of its own stands in for regsvr32.exe and wscript
			string szRec = Path.Combine(szDir, "rec");
			Directory.CreateDirectory(szRec);
			foreach (string szName in new string[] { "regsvr32.exe", "wscript" })
			{
				// Each recorder appends its own name and its arguments to log as one line.
				File.WriteAllText(Path.Combine(szRec, szName), "#!/bin/sh\nprintf '%s\\n' \"$(basename \"$0\") $*\" >> \"" + szRec + "/log\"\n");
				Process.Start("chmod", "+x \"" + Path.Combine(szRec, szName) + "\"").WaitForExit();
			}
			string szLog = Path.Combine(szRec, "log");

			// With no argument, SetupUtil runs no helper and opens no box.
			Assert.False(RunUntilBox(Path.Combine(szSetup, "SetupUtil.exe"), "", szRec));
			Assert.False(File.Exists(szLog));

			Assert.True(RunUntilBox(Path.Combine(szSetup, "SetupUtil.exe"), "/i", szRec));
			// /i registers vsusercontrolhost.dll from the folder above Setup, silently and with a
			// backslash path.
			Assert.Equal("regsvr32.exe " + szDir + "\\vsusercontrolhost.dll /s\n", File.ReadAllText(szLog));

			File.Delete(szLog);
			Assert.True(RunUntilBox(Path.Combine(szSetup, "SetupUtil.exe"), "/u", szRec));
			// /u runs uninstall.js from the Setup folder through wscript.
			Assert.Equal("wscript " + szSetup + "\\uninstall.js\n", File.ReadAllText(szLog));
		}
	}
}
