/*
 * Shows a fixed-size settings dialog whose left tree is built from the options element of a
 * settings XML document: dir elements become folder nodes and page elements become settings pages,
 * each a user control placed over a hidden placeholder label. Image indexes double as node kinds:
 * 0 and 1 mark folders (collapsed or expanded), 2 the current page and 3 other pages, and the
 * select and save code tells nodes apart by them. Selecting a page swaps the visible control; OK
 * asks each page to save through reflection, then disposes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using TormeVia.Tools.Settings;

namespace TormeVia.Tools
{
	[ComVisibleAttribute(false)]
	public class SettingsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView treePages;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnStorno;
		/// <summary>
		/// Never shown; its location and size set the bounds of every page control.
		/// </summary>
		private System.Windows.Forms.Label bgSettingControl;
		/// <summary>
		/// Current page node and its control; the first page that loads successfully sets them, and
		/// BeforeSelect assumes selNode is not null.
		/// </summary>
		private System.Windows.Forms.TreeNode selNode = null;
		private System.Windows.Forms.UserControl selControl = null;
		private System.Windows.Forms.ImageList imgNodes;
		private string szAppDirectory;
		private XmlDocument docSettings;

		public SettingsDialog(string szAppPath,XmlDocument docStg)
		{
			szAppDirectory = szAppPath;
			docSettings = docStg;

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SettingsDialog));
			this.bgSettingControl = new System.Windows.Forms.Label();
			this.treePages = new System.Windows.Forms.TreeView();
			this.imgNodes = new System.Windows.Forms.ImageList(this.components);
			this.btnOK = new System.Windows.Forms.Button();
			this.btnStorno = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// bgSettingControl
			// 
			this.bgSettingControl.BackColor = System.Drawing.SystemColors.ControlDark;
			this.bgSettingControl.Location = new System.Drawing.Point(168, 0);
			this.bgSettingControl.Name = "bgSettingControl";
			this.bgSettingControl.Size = new System.Drawing.Size(336, 240);
			this.bgSettingControl.TabIndex = 0;
			this.bgSettingControl.Visible = false;
			// 
			// treePages
			// 
			this.treePages.ImageList = this.imgNodes;
			this.treePages.Location = new System.Drawing.Point(8, 8);
			this.treePages.Name = "treePages";
			this.treePages.ShowLines = false;
			this.treePages.ShowPlusMinus = false;
			this.treePages.ShowRootLines = false;
			this.treePages.Size = new System.Drawing.Size(152, 232);
			this.treePages.TabIndex = 1;
			this.treePages.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treePages_AfterExpand);
			this.treePages.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treePages_AfterCollapse);
			this.treePages.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treePages_AfterSelect);
			this.treePages.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treePages_BeforeSelect);
			// 
			// imgNodes
			// 
			this.imgNodes.ImageSize = new System.Drawing.Size(16, 16);
			this.imgNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgNodes.ImageStream")));
			this.imgNodes.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(344, 248);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnStorno
			// 
			this.btnStorno.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnStorno.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStorno.Location = new System.Drawing.Point(424, 248);
			this.btnStorno.Name = "btnStorno";
			this.btnStorno.TabIndex = 3;
			this.btnStorno.Text = "Cancel";
			// 
			// SettingsDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnStorno;
			this.ClientSize = new System.Drawing.Size(506, 279);
			this.Controls.Add(this.btnStorno);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.treePages);
			this.Controls.Add(this.bgSettingControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.Load += new System.EventHandler(this.SettingsDialog_Load);
			this.ResumeLayout(false);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void AddPages(System.Windows.Forms.TreeNodeCollection treeNodes,XmlNodeList xmlNodes)
		{
			foreach(XmlNode xmlNode in xmlNodes)
			{
				if(xmlNode.Name == "dir")
				{
					// Folder nodes use image 0 and recurse into their child elements.
					System.Windows.Forms.TreeNode node = treeNodes.Add(xmlNode.Attributes["name"].Value);
					node.SelectedImageIndex = 0;
					node.ImageIndex = 0;

					AddPages(node.Nodes,xmlNode.ChildNodes);
				}
				if(xmlNode.Name == "page")
				{
					System.Windows.Forms.TreeNode node = null;
					UserControl ctrlUser = null;

					try
					{
						// A "[local]" page must be a UserControl in this assembly that implements
						// ISettings; any other page is loaded from a file in the application
						// directory, and its class must expose a public method named GetSettings
						// that returns the control.
						if(xmlNode.Attributes["assembly"].Value == "[local]")
						{
							Assembly assemOwn = Assembly.GetExecutingAssembly();

							ctrlUser  = (UserControl) assemOwn.CreateInstance(
								xmlNode.Attributes["class"].Value);

							((ISettings)ctrlUser).LoadSettings(docSettings.SelectSingleNode(xmlNode.Attributes["settings"].Value));
						}
						else
						{
							Assembly assemGUI = Assembly.LoadFile(szAppDirectory + "\\" + xmlNode.Attributes["assembly"].Value);

							object classGUI  = assemGUI.CreateInstance(
								xmlNode.Attributes["class"].Value);

							foreach(MethodInfo method in classGUI.GetType().GetMethods())
							{
								if(method.Name == "GetSettings")
								{
									ctrlUser = (UserControl) method.Invoke(classGUI,
										new object[]{docSettings.SelectSingleNode(xmlNode.Attributes["settings"].Value)});
									break;
								}
							}

							// Sends a class without a usable GetSettings to the catch below, so
							// that page is skipped with a message and gets no tree node.
							if(ctrlUser == null)
								throw new Exception();
						}
					}
					catch
					{
						MessageBox.Show("Error while loading settings page.\nInvalid settings.xml file","TormeVia Tools",MessageBoxButtons.OK,MessageBoxIcon.Error);
						continue;
					}

					treeNodes.Add(node = new System.Windows.Forms.TreeNode(xmlNode.Attributes["name"].Value,3,3));
					node.Tag = ctrlUser;

					ctrlUser.Hide();
					this.Controls.Add(ctrlUser);
					ctrlUser.Location = bgSettingControl.Location;
					ctrlUser.Size = bgSettingControl.Size;

					// The first loaded page becomes the selected, visible one.
					if(selNode == null)
					{
						selNode = node;
						selControl = ctrlUser;
						node.ImageIndex = 2;
						node.SelectedImageIndex = 2;
						ctrlUser.Show();
					}
				}
			}
		}

		private void UpdateSettings(System.Windows.Forms.TreeNodeCollection treeNodes)
		{
			foreach(TreeNode node in treeNodes)
			{
				// Folder nodes only recurse; every other node is taken to be a page whose Tag
				// holds its control.
				if(node.ImageIndex == 0 || node.ImageIndex == 1)
				{
					UpdateSettings(node.Nodes);
					continue;
				}

				foreach(MethodInfo method in node.Tag.GetType().GetMethods())
				{
					if(method.Name == "SaveSettings")
					{
						try
						{
							// SaveSettings is called with no arguments; when invoking through
							// reflection, an error thrown inside the method arrives wrapped, so
							// the message shows its InnerException.
							method.Invoke(node.Tag,null);
						}
						catch(Exception e)
						{
							MessageBox.Show("Exception " + e.GetType().Name + " while saving " + node.Text +
								"\n\n" + e.InnerException,"TormeVia Tools",MessageBoxButtons.OK,MessageBoxIcon.Error);
						}

						break;
					}
				}

				((UserControl) node.Tag).Dispose();
			}
		}

		private void SettingsDialog_Load(object sender, System.EventArgs e)
		{
			XmlNode nodeRoot = docSettings.SelectSingleNode("//estools/options");

			AddPages(treePages.Nodes,nodeRoot.ChildNodes);
		}

		private void treePages_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			e.Node.SelectedImageIndex = 0;
			e.Node.ImageIndex = 0;
		}

		private void treePages_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			e.Node.SelectedImageIndex = 1;
			e.Node.ImageIndex = 1;
		}

		private void treePages_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if(e.Node.ImageIndex != 0 && e.Node.ImageIndex != 1)
			{
				// Moves the selection image and selNode here, before AfterSelect runs; AfterSelect
				// then shows the control of the updated selNode.
				selNode.ImageIndex = 3;
				selNode.SelectedImageIndex = 3;
				selNode = e.Node;
				selNode.ImageIndex = 2;
				selNode.SelectedImageIndex = 2;
			}
		}

		private void treePages_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node.ImageIndex == 0 || e.Node.ImageIndex == 1)
				return;

			selControl.Hide();

			selControl = (UserControl) selNode.Tag;
			selControl.Show();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Each page is disposed right after it saves, so the dialog must close next.
			UpdateSettings(treePages.Nodes);
			this.Close();
		}
	}
}
