// Stand-in for the Visual Studio IDE (devenv.exe): it loads an add-in through IDTExtensibility2 and
// IDTCommandTarget and does the host's part and no more. Its automation objects are Auto proxies of
// the real EnvDTE package's interfaces; the solution is read from the .sln on disk, and C# files get
// a code model built from their syntax (CodeModel.cs). Nothing is compiled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;

namespace DevEnv
{
	public class Host
	{
		public readonly Auto Dte = new Auto(typeof(_DTE));
		public readonly Auto Solution = new Auto(typeof(EnvDTE.Solution));
		public readonly Auto BuildEvents = new Auto(typeof(EnvDTE.BuildEvents));
		public readonly Auto SolutionEvents = new Auto(typeof(EnvDTE.SolutionEvents));
		/// <summary>The controls on the Tools command bar, in their order, with the command each runs.</summary>
		public readonly List<KeyValuePair<string, Auto>> ToolsBar = new List<KeyValuePair<string, Auto>>();
		public readonly List<Form> ToolWindows = new List<Form>();
		public Action<string> Status = delegate { };
		public object AddInObject;
		readonly Dictionary<string, object> commands = new Dictionary<string, object>();
		string szProgId;
		List<object> projects = new List<object>();

		public Host()
		{
			Auto bars = new Auto(typeof(CommandBars));
			object barTools = new Auto(typeof(CommandBar)).Proxy;
			bars.Calls["get_Item"] = a => barTools;
			Auto cmds = new Auto(typeof(Commands));
			cmds.Calls["AddNamedCommand"] = a => AddNamedCommand((string)a[1], (string)a[2]);
			cmds.Calls["Item"] = a =>
			{
				if (!commands.ContainsKey((string)a[0])) throw new ArgumentException("No command " + a[0]);
				return commands[(string)a[0]];
			};
			Auto events = new Auto(typeof(Events));
			events.Values["BuildEvents"] = BuildEvents.Proxy;
			events.Values["SolutionEvents"] = SolutionEvents.Proxy;
			Auto windows = new Auto(typeof(Windows));
			windows.Calls["CreateToolWindow"] = a => CreateToolWindow((string)a[1], (string)a[2], a);
			Auto items = new Auto(typeof(ItemOperations));
			items.Calls["Navigate"] = a =>
			{
				// This only prints and reports the target; no browser or document opens, as it
				// would in Visual Studio.
				Console.WriteLine("Navigate " + a[0]);
				Status("Navigate " + a[0]);
				return null;
			};
			Dte.Values["CommandBars"] = bars.Proxy;
			Dte.Values["Commands"] = cmds.Proxy;
			Dte.Values["Events"] = events.Proxy;
			Dte.Values["Windows"] = windows.Proxy;
			Dte.Values["ItemOperations"] = items.Proxy;
			Dte.Values["Solution"] = Solution.Proxy;
			Solution.Values["FullName"] = Solution.Values["FileName"] = "";
			Solution.Calls["get_Projects"] = a => Collection(typeof(Projects), projects);
			Solution.Calls["GetEnumerator"] = a => projects.GetEnumerator();
		}

		/// <summary>A 1-based automation collection of the items.</summary>
		public static object Collection(Type type, IList items)
		{
			Auto coll = new Auto(type);
			coll.Calls["get_Count"] = a => items.Count;
			// Only numeric indexes work here. A name, which Visual Studio collections also accept,
			// fails in Convert.ToInt32.
			coll.Calls["Item"] = a => items[System.Convert.ToInt32(a[0]) - 1];
			coll.Calls["GetEnumerator"] = a => items.GetEnumerator();
			return coll.Proxy;
		}

		object AddNamedCommand(string szName, string szText)
		{
			string szFull = szProgId + "." + szName;
			if (commands.ContainsKey(szFull)) throw new ArgumentException("Command " + szFull + " exists");
			Auto cmd = new Auto(typeof(Command));
			cmd.Calls["AddControl"] = a =>
			{
				Auto btn = new Auto(typeof(CommandBarButton));
				btn.Values["Caption"] = szText;
				btn.Values["Enabled"] = true;
				ToolsBar.Insert(Math.Min(System.Convert.ToInt32(a[1]) - 1, ToolsBar.Count), new KeyValuePair<string, Auto>(szFull, btn));
				return btn.Proxy;
			};
			return commands[szFull] = cmd.Proxy;
		}

		/// <summary>A type of the loaded assemblies, or of those they reference, that carries the ProgId.</summary>
		public static Type FindProgId(string szProgId)
		{
			// Types are looked up in the loaded assemblies and their direct references instead of
			// the COM registry, so only types reachable from this process can be created.
			List<Assembly> asms = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (Assembly asm in asms.ToArray())
				foreach (AssemblyName name in asm.GetReferencedAssemblies())
					try { asms.Add(Assembly.Load(name)); } catch { }
			foreach (Assembly asm in asms)
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null) continue;
					ProgIdAttribute pid = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
					if (pid != null && pid.Value == szProgId) return t;
				}
			}
			throw new COMException("Class not registered: " + szProgId);
		}

		object CreateToolWindow(string szProgId, string szCaption, object[] args)
		{
			Control ctl = (Control)Activator.CreateInstance(FindProgId(szProgId));
			ctl.Dock = DockStyle.Fill;
			Form frm = new Form();
			frm.Text = szCaption;
			frm.ClientSize = new System.Drawing.Size(300, 250);
			frm.StartPosition = FormStartPosition.Manual;
			frm.Location = new System.Drawing.Point(660, 40 + 300 * ToolWindows.Count);
			frm.Controls.Add(ctl);
			frm.FormClosing += (s, e) => { e.Cancel = e.CloseReason == CloseReason.UserClosing; frm.Hide(); };
			ToolWindows.Add(frm);
			args[4] = ctl;
			Auto wnd = new Auto(typeof(Window));
			wnd.Calls["get_Visible"] = a => frm.Visible;
			wnd.Calls["set_Visible"] = a => { frm.Visible = (bool)a[0]; return null; };
			return wnd.Proxy;
		}

		/// <summary>Loads the add-in's assembly, creates its connect class and tells it of the start.</summary>
		public void LoadAddIn(string szPath)
		{
			Assembly asm = Assembly.LoadFrom(Path.GetFullPath(szPath));
			foreach (Type t in asm.GetTypes())
			{
				ProgIdAttribute pid = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
				if (pid == null || !typeof(IDTExtensibility2).IsAssignableFrom(t)) continue;
				szProgId = pid.Value;
				AddInObject = Activator.CreateInstance(t);
			}
			Array custom = new object[0];
			((IDTExtensibility2)AddInObject).OnConnection(Dte.Proxy, ext_ConnectMode.ext_cm_Startup, new Auto(typeof(AddIn)).Proxy, ref custom);
			((IDTExtensibility2)AddInObject).OnStartupComplete(ref custom);
		}

		public void Unload()
		{
			CloseSolution();
			Array custom = new object[0];
			((IDTExtensibility2)AddInObject).OnBeginShutdown(ref custom);
			((IDTExtensibility2)AddInObject).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		}

		/// <summary>Runs a command as the Tools menu and /command do: QueryStatus, then Exec when enabled.</summary>
		public bool RunCommand(string szName)
		{
			IDTCommandTarget target = (IDTCommandTarget)AddInObject;
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object text = null, varIn = null, varOut = null;
			bool handled = false;
			target.QueryStatus(szName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0) return false;
			target.Exec(szName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			return handled;
		}

		public void OpenSolution(string szSln)
		{
			CloseSolution();
			szSln = Path.GetFullPath(szSln);
			string szDir = Path.GetDirectoryName(szSln);
			projects = new List<object>();
			foreach (Match m in Regex.Matches(File.ReadAllText(szSln), "^Project\\(\"[^\"]*\"\\)\\s*=\\s*\"([^\"]*)\",\\s*\"([^\"]*)\"", RegexOptions.Multiline))
			{
				string szProj = Path.GetFullPath(Path.Combine(szDir, m.Groups[2].Value.Replace('\\', '/')));
				if (!File.Exists(szProj)) continue;
				Auto proj = new Auto(typeof(Project));
				proj.Values["Name"] = m.Groups[1].Value;
				proj.Values["FullName"] = szProj;
				// Items come from every file and folder on disk under the project's folder, not
				// from the project file's item list, so files the project does not list also
				// appear.
				proj.Values["ProjectItems"] = Items(Path.GetDirectoryName(szProj));
				projects.Add(proj.Proxy);
			}
			Solution.Values["FullName"] = Solution.Values["FileName"] = szSln;
			SolutionEvents.Fire("Opened");
			Status("Opened " + szSln);
		}

		/// <summary>The files and folders under a folder, as project items.</summary>
		static object Items(string szDir)
		{
			List<object> items = new List<object>();
			string[] entries = Directory.GetFileSystemEntries(szDir);
			Array.Sort(entries, StringComparer.Ordinal);
			foreach (string szEntry in entries)
			{
				string szPath = szEntry;
				Auto item = new Auto(typeof(ProjectItem));
				item.Values["Name"] = Path.GetFileName(szPath);
				item.Calls["get_FileNames"] = a => szPath;
				item.Values["ProjectItems"] = Directory.Exists(szPath) ? Items(szPath) : Collection(typeof(ProjectItems), new object[0]);
				if (szPath.EndsWith(".cs")) item.Calls["get_FileCodeModel"] = a => CodeModel.FileCodeModel(szPath);
				items.Add(item.Proxy);
			}
			return Collection(typeof(ProjectItems), items);
		}

		public void CloseSolution()
		{
			if ((string)Solution.Values["FullName"] == "") return;
			SolutionEvents.Fire("BeforeClosing");
			Solution.Values["FullName"] = Solution.Values["FileName"] = "";
			projects = new List<object>();
			Status("Solution closed");
		}

		public void Build()
		{
			// No build runs and OnBuildBegin never fires; only OnBuildDone is raised, with
			// solution scope and a build action.
			BuildEvents.Fire("OnBuildDone", vsBuildScope.vsBuildScopeSolution, vsBuildAction.vsBuildActionBuild);
			Status("Build done");
		}
	}
}
