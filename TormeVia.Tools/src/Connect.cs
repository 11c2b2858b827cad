        /*
         * Visual Studio add-in that puts nine commands on the Tools menu and keeps per-solution
         * data in an XML document saved next to the solution file with the .esd extension.
         * OnConnection registers the commands, hooks build and solution events and hosts the
         * reminder tool window. OnSolutionOpened loads or creates docSolution and enables the
         * solution-bound buttons; OnSolutionClosing disables them and saves the document. Exec
         * dispatches menu commands, and most of them pass this object and the command name to
         * ProgressForm.Show, while ProcessEvent fills docSolution through BuildCount, DocGen or
         * LineCounter for those same names. ProcessOutput then picks a style from settings.xml in
         * the add-in folder and renders through an XSLT sheet or a plug-in assembly, opening the
         * result in the IDE.
         */
        using System;
        using Extensibility;
        using EnvDTE;
        using System.IO;
        using System.Xml;
        using Microsoft.VisualStudio.CommandBars;
        using System.Runtime.InteropServices;
        using System.Reflection;
        using System.Xml.XPath;
        using System.Windows.Forms;
        using System.Xml.Xsl;
        using System.Xml.Schema;
        using VSUserControlHostLib;

        namespace TormeVia.Tools
        {
        	/// <summary>The object for implementing an Add-in.</summary>
        	/// <seealso class='IDTExtensibility2' />
        	[ComVisible(true), Guid("34B3C575-B839-4971-9520-1BF26458A48C"), ProgId("TormeVia.Tools.Connect")]
        	public partial class Connect : IDTExtensibility2, IDTCommandTarget
        	{
        		/// <summary>
        		/// Tracks whether a solution is open; set in OnSolutionOpened, cleared in
        		/// OnSolutionClosing, and read by CmdReminder to decide whether the reminder
        		/// control is enabled.
        		/// </summary>
        		bool bSolOpened = false;
        		/// <summary>
        		/// Folder holding the add-in assembly, without a trailing backslash; settings.xml,
        		/// the Temp folder and every style directory are resolved relative to it.
        		/// </summary>
        		string szAppDirectory;
        		/// <summary>
        		/// Commands and their Tools-menu buttons; every button except settings, reminder
        		/// and web starts disabled and follows whether a solution is open.
        		/// </summary>
        		Command cmdProp, cmdLineCnt, cmdBuildCnt, cmdDocGen, cmdVerHist, cmdReminder, cmdVerHistS, cmdSummary, cmdWeb;
        		CommandBarButton btnProp, btnLineCnt, btnBuildCnt, btnDocGen, btnVerHist, btnReminder, btnSummary, btnWeb, btnVerHistS;		

        		private _DTE applicationObject;
        		private AddIn addInInstance;
        		BuildEvents bevents;
        		SolutionEvents sevents;

        		/// <summary>
        		/// Tool window that hosts the reminder user control; it is created once in
        		/// OnConnection and shown at startup and by CmdReminder.
        		/// </summary>
        		Window wndReminder;
        		IVSUserControlHostCtl objReminder;
        		/// <summary>
        		/// Static so the hosted control can be reached without a Connect instance;
        		/// OnConnection calls it right after HostUserControl, so it must be set by the time
        		/// that call returns.
        		/// </summary>
        		static internal ReminderCtrl reminderCtrl;

        		/// <summary>
        		/// Per-solution data, null until the first solution opens; every solution command
        		/// and the build handler read or fill it, so they need an open solution.
        		/// </summary>
        		XmlDocument docSolution;
            
        		/// <summary>
        		/// Progress window of the running command; Exec disposes it and sets it to null
        		/// after each ProgressForm.Show call, and ProcessEvent writes its range, value and
        		/// action text.
        		/// </summary>
        		static internal ProgressForm Progress;
            
        		/// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
        		public Connect()
        		{
        			szAppDirectory = Assembly.GetExecutingAssembly().Location;
        			// Strips the file name and its separating backslash from the assembly path,
        			// e.g. C:\a\b.dll loses the 6 characters of \b.dll and becomes C:\a.
        			szAppDirectory = szAppDirectory.Substring(0, szAppDirectory.Length - Path.GetFileName(szAppDirectory).Length - 1);

        			XmlDocument docStg = new XmlDocument();
        			docStg.Load(szAppDirectory + "\\settings.xml");
        			// Records the current add-in folder in settings.xml; if the file is missing
        			// Load throws, and if the appdir attribute is missing Value throws, so
        			// construction fails either way.
        			docStg.SelectSingleNode("//estools/@appdir").Value = szAppDirectory;
        			docStg.Save(szAppDirectory + "\\settings.xml");

        			// Temp is created when absent and emptied on each load; a file that cannot be
        			// deleted is skipped without stopping the loop.
        			if (!Directory.Exists(szAppDirectory + "\\Temp")) Directory.CreateDirectory(szAppDirectory + "\\Temp");
        			foreach (string szFile in Directory.GetFiles(szAppDirectory + "\\Temp")) 
        				try { File.Delete(szFile); } 
        				catch {}
        		}

        		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        		/// <param term='application'>Root object of the host application.</param>
        		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
        		/// <param term='addInInst'>Object representing this Add-in.</param>
        		/// <seealso class='IDTExtensibility2' />
        		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        		{
        			// Host and add-in objects are stored before anything else because AddCommand
        			// and the tool window both use them.
        			applicationObject = (_DTE)application;
        			addInInstance = (AddIn)addInInst;

        			CommandBar barTools = ((CommandBars)applicationObject.CommandBars)["Tools"];
        			cmdProp = AddCommand("CmdEditProps", "TormeVia Settings...", "Edits the settings of TormeVia Tools");
        			// Each button is inserted at position 1 of the Tools bar, so each new one
        			// lands above the previous one and the menu shows them in reverse order of
        			// adding, with the web command at the top.
        			btnProp = (CommandBarButton)cmdProp.AddControl(barTools, 1);
        			cmdLineCnt = AddCommand("CmdLineCnt", "Count Lines", "Counts the lines of the solution's files");
        			btnLineCnt = (CommandBarButton)cmdLineCnt.AddControl(barTools, 1);
        			cmdBuildCnt = AddCommand("CmdBuildCnt", "Count Build", "Reports the versions of the solution's projects");
        			btnBuildCnt = (CommandBarButton)cmdBuildCnt.AddControl(barTools, 1);
        			cmdDocGen = AddCommand("CmdDocGen", "Generate Doc", "Documents the solution's code");
        			btnDocGen = (CommandBarButton)cmdDocGen.AddControl(barTools, 1);
        			cmdVerHist = AddCommand("CmdVerHist", "Version History", "Writes a note to the current version");
        			btnVerHist = (CommandBarButton)cmdVerHist.AddControl(barTools, 1);
        			cmdVerHistS = AddCommand("CmdVerHistS", "Version History Report", "Reports the version notes");
        			btnVerHistS = (CommandBarButton)cmdVerHistS.AddControl(barTools, 1);
        			cmdSummary = AddCommand("CmdSummary", "Summary", "Reports versions, code and lines at once");
        			btnSummary = (CommandBarButton)cmdSummary.AddControl(barTools, 1);
        			cmdReminder = AddCommand("CmdReminder", "Reminder", "Shows the reminder notes");
        			btnReminder = (CommandBarButton)cmdReminder.AddControl(barTools, 1);
        			cmdWeb = AddCommand("CmdWeb", "TormeVia Tools on the Web", "Opens the home page");
        			btnWeb = (CommandBarButton)cmdWeb.AddControl(barTools, 1);
        			// Solution-bound buttons stay disabled until OnSolutionOpened enables them;
        			// settings, reminder and web stay usable without a solution.
        			btnBuildCnt.Enabled = btnDocGen.Enabled = btnLineCnt.Enabled = btnVerHistS.Enabled = btnSummary.Enabled = btnVerHist.Enabled = false;

        			// The event objects are kept in fields rather than locals so they stay
        			// referenced for as long as the handlers attached to them must fire.
        			bevents = applicationObject.Events.BuildEvents;
        			bevents.OnBuildDone += new _dispBuildEvents_OnBuildDoneEventHandler(OnBuildDone);
        			sevents = applicationObject.Events.SolutionEvents;
        			sevents.Opened += new _dispSolutionEvents_OpenedEventHandler(OnSolutionOpened);
        			sevents.BeforeClosing += new _dispSolutionEvents_BeforeClosingEventHandler(OnSolutionClosing);

        			object objTemp = null;
        			// objTemp receives the host control created inside the tool window, and that
        			// control then loads the ReminderCtrl type from this same assembly.
        			wndReminder = applicationObject.Windows.CreateToolWindow(addInInstance, "VSUserControlHost.VSUserControlHostCtl", "Reminder", "{B7E3D9A4-5F21-4C6E-9A38-2D4E6F8A1C53}", ref objTemp);
        			objReminder = (IVSUserControlHostCtl)objTemp;
        			objReminder.HostUserControl(Assembly.GetExecutingAssembly().Location, "TormeVia.Tools.ReminderCtrl");
        			// The reminder starts disabled because no solution is open yet;
        			// OnSolutionOpened enables it and loads its data.
        			reminderCtrl.CtrlDisable();
        		}

        		/// <summary>Adds the named command, or takes the one an earlier load added.</summary>
        		private Command AddCommand(string szName, string szText, string szTip)
        		{
        			object[] contextGUIDS = new object[] { };
        			try
        			{
        				return applicationObject.Commands.AddNamedCommand(addInInstance, szName, szText, szTip, true, 59, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
        			}
        			catch
        			{
        				// The full name is the ProgId prefix plus the short name, e.g.
        				// TormeVia.Tools.Connect.CmdWeb, which is the same string Exec switches
        				// on.
        				return applicationObject.Commands.Item("TormeVia.Tools.Connect." + szName, -1);
        			}
        		}

        		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        		/// <param term='custom'>Array of parameters that are host application specific.</param>
        		/// <seealso class='IDTExtensibility2' />
        		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        		{
        		}
            
        		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
        		/// <param term='custom'>Array of parameters that are host application specific.</param>
        		/// <seealso class='IDTExtensibility2' />		
        		public void OnAddInsUpdate(ref System.Array custom)
        		{
        		}
            
        		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        		/// <param term='custom'>Array of parameters that are host application specific.</param>
        		/// <seealso class='IDTExtensibility2' />
        		public void OnBeginShutdown(ref System.Array custom)
        		{
        		}

        		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
        		/// <param term='commandName'>The name of the command to determine state for.</param>
        		/// <param term='neededText'>Text that is needed for the command.</param>
        		/// <param term='status'>The state of the command in the user interface.</param>
        		/// <param term='commandText'>Text requested by the neededText parameter.</param>
        		/// <seealso class='Exec' />
        		public void QueryStatus(string cmdName, vsCommandStatusTextWanted neededText, ref vsCommandStatus statusOption, ref object commandText)
        		{
        			// Every command is reported as supported and enabled, whatever its name and
        			// whatever neededText asks for.
        			statusOption = vsCommandStatus.vsCommandStatusSupported|vsCommandStatus.vsCommandStatusEnabled;
        		}

        		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        		/// <param term='custom'>Array of parameters that are host application specific.</param>
        		/// <seealso class='IDTExtensibility2' />
        		public void OnStartupComplete(ref System.Array custom)
        		{
        			// The reminder window is shown only once the IDE has finished loading, not
        			// during OnConnection.
        			wndReminder.Visible = true;
        		}

        		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
        		/// <param term='commandName'>The name of the command to execute.</param>
        		/// <param term='executeOption'>Describes how the command should be run.</param>
        		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
        		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
        		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
        		/// <seealso class='Exec' />
        		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        		{
        			// Each matched case sets handled to true; an unmatched name leaves it false
        			// and the name is shown in a message box after the switch.
        			handled = false;
        			// Only the default execution option runs a command; any other option returns
        			// with handled false and no message.
        			if(executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
        			{
        				// An exception from any command is shown in a message box instead of
        				// propagating to the IDE.
        				try
        				{
        					switch (commandName)
        					{
        						case "TormeVia.Tools.Connect.CmdEditProps":
        						{
									XmlDocument docStg = new XmlDocument();
									docStg.Load(szAppDirectory + "\\settings.xml");
									SettingsDialog dlgSet = new SettingsDialog(szAppDirectory, docStg);
									dlgSet.ShowDialog();
									// Settings are saved after the dialog closes whatever its
									// result, so any change the dialog made to docStg is written.
									docStg.Save(szAppDirectory + "\\settings.xml");
        							handled = true;
        							break;
        						}
        						case "TormeVia.Tools.Connect.CmdLineCnt":
        						{
        							// ProgressForm.Show receives the caption, this object and the
        							// command name; once it returns, the static Progress form is
        							// disposed and set to null. The summary, documentation, build
        							// and history cases follow the same pattern.
        							ProgressForm.Show("Count Lines", this, commandName);
        							Progress.Dispose();
        							Progress = null;
        							handled = true;
        							break;
        						}
        						case "TormeVia.Tools.Connect.CmdSummary":
        						{
									ProgressForm.Show("Summary", this, commandName);
									Progress.Dispose();
									Progress = null;
        							handled = true;
        							break;
        						}
        						case "TormeVia.Tools.Connect.CmdDocGen":
        						{
									ProgressForm.Show("Generate Doc", this, commandName);
									Progress.Dispose();
									Progress = null;
									handled = true;
        							break;
        						}
        						case "TormeVia.Tools.Connect.CmdWeb":
        						{
									XmlDocument docStg = new XmlDocument();
									docStg.Load(szAppDirectory + "\\settings.xml");
									string szUrl = docStg.SelectSingleNode("//estools/homepage").InnerText;
									// For a homepage H and update ids a and b the URL becomes
									// H?installed=a-b-, each id followed by a dash; with no
									// updates it ends in installed=.
									szUrl += "?installed=";
									foreach (XmlNode node in docStg.SelectNodes("//estools/updates/update/@esid"))
										szUrl += node.Value + "-";
        							applicationObject.ItemOperations.Navigate(szUrl, vsNavigateOptions.vsNavigateOptionsNewWindow);
        							handled = true;
        							break;
        						}
								case "TormeVia.Tools.Connect.CmdBuildCnt":
								{
									ProgressForm.Show("Count Build", this, commandName);									
									Progress.Dispose();
									Progress = null;									
									handled = true;
									break;
								}
								case "TormeVia.Tools.Connect.CmdVerHist":
								{
									// Version data in docSolution is refreshed before the note
									// dialog opens, without a progress window; this case needs
									// docSolution, so a solution must have been opened.
									BuildCount bc = new BuildCount();
									bc.Run(applicationObject, docSolution);
									VersionHistForm frmVer = new VersionHistForm(docSolution);
									frmVer.ShowDialog();
									handled = true;
									break;
								}
								case "TormeVia.Tools.Connect.CmdVerHistS":
								{
									// Uses the Summary caption but passes CmdVerHistS, so
									// ProcessEvent takes its history branch.
									ProgressForm.Show("Summary", this, commandName);
									Progress.Dispose();
									Progress = null;
									handled = true;
									break;
								}
								case "TormeVia.Tools.Connect.CmdReminder":
								{
									// Showing the window does not enable it; the control is
									// enabled only while a solution is open.
									wndReminder.Visible = true;
									if (bSolOpened) reminderCtrl.CtrlEnable();
									else            reminderCtrl.CtrlDisable();
									handled = true;
									break;
								}
							} // switch
        					if (!handled) MessageBox.Show(commandName);
        				}
        				catch (Exception e) 
        				{
							System.Windows.Forms.MessageBox.Show(e.ToString(), "Tools.Connect - Exception");
        				}
        			}
        		}       		

        		/// <summary>
        		/// Does the work behind a progress-window command: sets the progress range, fills
        		/// docSolution with the needed data, renders it through ProcessOutput and finally
        		/// saves docSolution. Progress and docSolution must both be set when it is called.
        		/// </summary>
        		public void ProcessEvent(string szCmd)
        		{
        			switch (szCmd)
        			{
						case "TormeVia.Tools.Connect.CmdLineCnt":           // count lines
						{
							// One progress step per project for the single-pass commands.
							Progress.ProgressMax = applicationObject.Solution.Projects.Count;
							Progress.ProgressValue = 0;
							XmlDocument docConf = new XmlDocument();
							docConf.Load(szAppDirectory + "\\settings.xml");
							LineCounter lc = new LineCounter();
							lc.Run(applicationObject, docSolution, docConf);
							Progress.ProgressAction = "Generating output";
							ProcessOutput("lines");
							break;
						}
						case "TormeVia.Tools.Connect.CmdSummary":           // summary
						{
							// Sized for three passes over the projects, e.g. 4 projects give a
							// maximum of 12.
							Progress.ProgressMax = applicationObject.Solution.Projects.Count * 3;
							Progress.ProgressValue = 0;
							XmlDocument docConf = new XmlDocument();
							docConf.Load(szAppDirectory + "\\settings.xml");

							// Build count, then documentation, then line count all write into
							// docSolution before the summary is rendered from it.
							BuildCount bc = new BuildCount();
							bc.Run(applicationObject, docSolution);

							DocGen gen = new DocGen(applicationObject, docSolution);
							gen.Generate();

							LineCounter lc = new LineCounter();
							lc.Run(applicationObject, docSolution, docConf);

							Progress.ProgressAction = "Generating output";
							ProcessOutput("summary");

							break;
						}
						case "TormeVia.Tools.Connect.CmdDocGen":            // generate doc
						{
							Progress.ProgressMax = applicationObject.Solution.Projects.Count;
							Progress.ProgressValue = 0;
							DocGen gen = new DocGen(applicationObject, docSolution);
							gen.Generate();
							Progress.ProgressAction = "Generating output";
							ProcessOutput("structure");
							break;
						}
						case "TormeVia.Tools.Connect.CmdBuildCnt":           // count build
						{
							Progress.ProgressMax = applicationObject.Solution.Projects.Count;
							Progress.ProgressValue = 0;
							BuildCount bc = new BuildCount();
							bc.Run(applicationObject, docSolution);
							Progress.ProgressAction = "Generating output";							
							ProcessOutput("build");
							break;
						}
						case "TormeVia.Tools.Connect.CmdVerHistS":          // summary ver history
						{
							// The history report only renders stored notes, so the bar is set full
							// at once.
							Progress.ProgressMax = 1;
							Progress.ProgressValue = 1;
							Progress.ProgressAction = "Generating output";
							ProcessOutput("history");
							break;
						}
        			}

					// Every call ends by saving docSolution next to the solution, e.g.
					// C:\s\App.sln gives C:\s\App.esd, even when ProcessOutput returned without
					// output or szCmd matched no case.
					string szFile = applicationObject.Solution.FileName;
					string szOut = szFile.Substring(0, szFile.Length - Path.GetExtension(szFile).Length) + ".esd";
					docSolution.Save(szOut);
        		}

				#region Helpers 		

				/// <summary>
				/// Only plain builds count; rebuild, clean and other actions are ignored, and
				/// errors are shown rather than thrown back into the build event.
				/// </summary>
				public void OnBuildDone(vsBuildScope Scope, vsBuildAction Action)
				{
					if (Action == vsBuildAction.vsBuildActionBuild)
					{
						try
						{
							BuildCount bc = new BuildCount();
							bc.Inc(applicationObject, docSolution);
						}
						catch (Exception e)
						{
							System.Windows.Forms.MessageBox.Show(e.ToString(), "Exception");
						}
					}
				}

				public void OnSolutionClosing()
				{
					// Errors are reported and never block closing the solution. When no document
					// was loaded, the method returns before disabling the buttons.
					try
					{
						bSolOpened = false;
						reminderCtrl.CtrlDisable();

						if (docSolution == null) return;
						string szTemp = applicationObject.Solution.FileName;
						string szOut = szTemp.Substring(0, szTemp.Length - Path.GetExtension(szTemp).Length) + ".esd";
						// Buttons are disabled before the save, so they end disabled even if
						// saving throws.
						btnBuildCnt.Enabled = btnDocGen.Enabled = btnLineCnt.Enabled = btnVerHistS.Enabled = btnSummary.Enabled = btnVerHist.Enabled = false;
						docSolution.Save(szOut);
					}
					catch (Exception e)
					{
						MessageBox.Show("Error while saving the solution's data:\n" + e.Message, "TormeVia Tools", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				public void OnSolutionOpened()
				{
					string szTemp = applicationObject.Solution.FileName;
					string szOut = szTemp.Substring(0, szTemp.Length - Path.GetExtension(szTemp).Length) + ".esd";
					// A new document replaces any earlier one; when no .esd file exists the data
					// starts as an empty solution element.
					docSolution = new XmlDocument();
					// With no resolver set, loading does not fetch external resources such as
					// DTDs.
					docSolution.XmlResolver = null;
					if (File.Exists(szOut)) docSolution.Load(szOut);
					else docSolution.AppendChild(docSolution.CreateElement("solution"));
					// The name attribute is added when missing and always overwritten with the
					// solution file name without extension, e.g. App for App.sln.
					if (docSolution.DocumentElement.Attributes["name"] == null) docSolution.DocumentElement.Attributes.Append(docSolution.CreateAttribute("name"));
					docSolution.DocumentElement.Attributes["name"].Value = Path.GetFileNameWithoutExtension(applicationObject.Solution.FullName);
					bSolOpened = true;
					reminderCtrl.CtrlEnable();
					reminderCtrl.LoadData(docSolution);
					btnBuildCnt.Enabled = btnDocGen.Enabled = btnLineCnt.Enabled = btnVerHistS.Enabled = btnSummary.Enabled = btnVerHist.Enabled = true;
				}

				private void ProcessOutput(string szType)
				{
					// choose style: //estools/display[@ver]
					// output style: //estools/styles/style[@ver]
					XmlDocument docStg = new XmlDocument();
					XmlNode nodeSty = null;
					docStg.Load(szAppDirectory + "\\settings.xml");

					try
					{
						if (docStg.SelectSingleNode("//estools/display/@" + szType).Value == "[user]")
						{
							// Each style node of this type becomes one choice; a null result means
							// the user cancelled and nothing is rendered.
							XmlNodeList nodes = docStg.SelectNodes("//estools/styles/style[@type='" + szType + "']");
							TormeVia.Tools.Settings.StyleNode[] styles = new TormeVia.Tools.Settings.StyleNode[nodes.Count];
							for (int i = 0; i < nodes.Count; i ++) styles[i] = new TormeVia.Tools.Settings.StyleNode(nodes[i]);
							object obc = ComboInputBox.Show("TormeVia Tools", "Show using:", styles);
							if (obc == null) return;
							nodeSty = ((TormeVia.Tools.Settings.StyleNode)obc).Node;
						}
						else
						{
							// A missing style is turned into an exception so it reaches the same
							// message as a missing display attribute.
							nodeSty = docStg.SelectSingleNode("//estools/styles/style[@type='" + szType + "' and @uname=//estools/display/@" + szType + "]");
							if (nodeSty == null) throw new NullReferenceException();
						}
					}
					catch
					{
						// Any failure while choosing, including a missing attribute or an empty
						// style list, ends here with no output.
						MessageBox.Show("Invalid settings file.\nOpen options and select another style.", "TormeVia Tools", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// runtype selects the renderer, and a value other than xslt or dll renders
					// nothing; the directory attribute is relative to the add-in folder.
					if (nodeSty.Attributes["runtype"].Value == "xslt") 
						ProcessXsltOutput(docStg, nodeSty.Attributes["run"].Value, szType, szAppDirectory + "\\" + nodeSty.Attributes["directory"].Value);
					if (nodeSty.Attributes["runtype"].Value == "dll") 
						ProcessDllOutput(docStg, nodeSty.Attributes["run"].Value, szType, szAppDirectory + "\\" + nodeSty.Attributes["directory"].Value, nodeSty.Attributes["class"].Value);
				}
            
				private void ProcessXsltOutput(XmlDocument docStg, string szRun, string szType, string szDir)
				{
					string szPath = applicationObject.Solution.FileName;
					// Output goes below the solution folder, e.g. C:\s\App.sln with output dir out
					// and type lines gives C:\s\out\lines, created if missing.
					szPath = szPath.Substring(0, szPath.Length - Path.GetFileName(szPath).Length - 1) + "\\" + docStg.SelectSingleNode("//estools/output/@dir").Value + "\\" + szType;
					Directory.CreateDirectory(szPath);

					// xml leaves the transform to the viewer through a stylesheet instruction; any
					// other value transforms here and writes HTML.
					switch (docStg.SelectSingleNode("//estools/output/@type").Value)  // html or xml
					{
						case "xml":    // copy XSLT to output directory and save index.xml
						{
							// All style files, the stylesheet included, are copied and overwritten
							// so the href in index.xml resolves next to it.
							foreach (string szFile in Directory.GetFiles(szDir))
								File.Copy(szFile, szPath + "\\" + Path.GetFileName(szFile), true);

							XmlDocument docTrans = new XmlDocument();
							// Summary copies all of the solution's data; other types copy only the
							// matching child element's content, which is empty when docSolution
							// has none.
							if (szType == "summary")
							{
								docTrans.LoadXml("<?xml-stylesheet type=\"text/xsl\" href=\"" + szRun + "\" ?><solution></solution>");
								docTrans.DocumentElement.InnerXml = docSolution.DocumentElement.InnerXml;
							}
							else
							{
								docTrans.LoadXml("<?xml-stylesheet type=\"text/xsl\" href=\"" + szRun + "\" ?><solution><" + szType + " /></solution>");
								XmlNode nodeDoc = docSolution.SelectSingleNode("//solution/" + szType);
								docTrans.DocumentElement.ChildNodes[0].InnerXml = nodeDoc == null ? "" : nodeDoc.InnerXml;
							}
							// The root name comes from docSolution, which OnSolutionOpened always
							// sets.
							docTrans.DocumentElement.Attributes.Append(docTrans.CreateAttribute("name"));
							docTrans.DocumentElement.Attributes["name"].Value = docSolution.DocumentElement.Attributes["name"].Value;
							docTrans.Save(szPath + "\\index.xml");
							applicationObject.ItemOperations.Navigate(szPath + "\\index.xml", vsNavigateOptions.vsNavigateOptionsNewWindow);
							break;
						}
						default:    // perform xslt transform and save document.html
						{
							// Every file except the stylesheet is copied; the stylesheet itself is
							// only read by the transform.
							foreach (string szFile in Directory.GetFiles(szDir))
								if (Path.GetFileName(szFile) != szRun) File.Copy(szFile, szPath + "\\" + Path.GetFileName(szFile), true);
							XslTransform xslt = new XslTransform();
							xslt.Load(szDir + "\\" + szRun);
							XmlWriter xwOut = new XmlTextWriter(szPath + "\\index.html", null);
							try
							{
								// The whole docSolution is transformed whatever szType is; the
								// writer is closed in finally so index.html is released even if
								// the transform throws.
								xslt.Transform(docSolution.CreateNavigator(), null, xwOut, null);
							}
							finally
							{
								xwOut.Close();
							}
							applicationObject.ItemOperations.Navigate(szPath + "\\index.html", vsNavigateOptions.vsNavigateOptionsNewWindow);
							break;
						}
					}
				}

				/// <summary>
				/// Loads the style's assembly from its directory, creates szCls by name and calls
				/// the first public method named Generate found on it. The returned string is
				/// opened in the IDE; a null result, or no Generate method, opens nothing.
				/// </summary>
				private void ProcessDllOutput(XmlDocument docStg, string szRun, string szType, string szDir, string szCls)
				{
					string szPath = applicationObject.Solution.FileName;
					szPath = szPath.Substring(0, szPath.Length - Path.GetFileName(szPath).Length - 1) + "\\" + docStg.SelectSingleNode("//estools/output/@dir").Value + "\\" + szType;
					Directory.CreateDirectory(szPath);
					Assembly asmGen = Assembly.LoadFile(szDir + "\\" + szRun);
					object objGen = asmGen.CreateInstance(szCls);
					string szResult = null;
					try
					{
						foreach (MethodInfo m in objGen.GetType().GetMethods())
						{
							if (m.Name == "Generate")
							{
								// Arguments go in the order docSolution, output folder, type,
								// settings; a Generate method with another signature fails here
								// and is reported by the catch below.
								szResult = (string)m.Invoke(objGen, new object[] { docSolution, szPath, szType, docStg });
								break;
							}
						}
					}
					catch (Exception e)
					{
						MessageBox.Show("Error while generating output:\n" + e.Message, "TormeVia Tools", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					if (szResult != null) applicationObject.ItemOperations.Navigate(szResult, vsNavigateOptions.vsNavigateOptionsNewWindow);
				}

				#endregion
			}
		}
