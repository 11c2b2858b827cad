// Stand-in for the Visual Studio IDE (see Host.cs): its main window and its command line,
//   devenv.exe /addin <TormeVia.Tools.dll> [<solution.sln>] [/command <full command name>]...
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevEnv
{
	public class MainForm : Form
	{
		readonly Host host;
		readonly ToolStripMenuItem menuTools = new ToolStripMenuItem("&Tools");
		readonly ToolStripStatusLabel lblStatus = new ToolStripStatusLabel("Ready");

		public MainForm(Host host)
		{
			this.host = host;
			Text = "Visual Studio (stand-in)";
			ClientSize = new System.Drawing.Size(640, 400);
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem menuFile = new ToolStripMenuItem("&File");
			menuFile.DropDownItems.Add("&Open Solution...", null, (s, e) =>
			{
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.Filter = "Solutions|*.sln";
				if (dlg.ShowDialog(this) == DialogResult.OK) host.OpenSolution(dlg.FileName);
			});
			menuFile.DropDownItems.Add("&Close Solution", null, (s, e) => host.CloseSolution());
			ToolStripMenuItem menuBuild = new ToolStripMenuItem("&Build");
			menuBuild.DropDownItems.Add("&Build Solution", null, (s, e) => host.Build());
			menuTools.DropDownOpening += (s, e) => FillTools();
			menu.Items.AddRange(new ToolStripItem[] { menuFile, menuBuild, menuTools });
			StatusStrip status = new StatusStrip();
			status.Items.Add(lblStatus);
			Controls.Add(status);
			Controls.Add(menu);
			MainMenuStrip = menu;
			host.Status = szText => lblStatus.Text = szText;
			FormClosing += (s, e) => host.Unload();
		}

		/// <summary>One item a control of the Tools command bar, as the add-in left it.</summary>
		public void FillTools()
		{
			menuTools.DropDownItems.Clear();
			foreach (KeyValuePair<string, Auto> btn in host.ToolsBar)
			{
				string szCmd = btn.Key;
				ToolStripItem item = menuTools.DropDownItems.Add((string)btn.Value.Values["Caption"], null, (s, e) => host.RunCommand(szCmd));
				item.Enabled = (bool)btn.Value.Values["Enabled"];
			}
		}

		[STAThread]
		static void Main(string[] args)
		{
			string szAddIn = null, szSln = null;
			List<string> cmds = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "/addin") szAddIn = args[++i];
				else if (args[i] == "/command") cmds.Add(args[++i]);
				else szSln = args[i];
			}
			if (szAddIn == null)
			{
				Console.Error.WriteLine("usage: devenv.exe /addin <add-in dll> [<solution.sln>] [/command <name>]...");
				Environment.Exit(2);
			}
			Host host = new Host();
			MainForm frm = new MainForm(host);
			host.LoadAddIn(szAddIn);
			if (szSln != null) host.OpenSolution(szSln);
			frm.Shown += (s, e) =>
			{
				foreach (string szCmd in cmds) host.RunCommand(szCmd);
			};
			Application.Run(frm);
		}
	}
}
