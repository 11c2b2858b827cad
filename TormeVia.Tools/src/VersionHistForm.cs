/*
 * Lets the user choose a project listed under //solution/build, shows the stored notes of that
 * project's other versions, and edits the note for its current build version. The constructor
 * fills the combo box from the build nodes. Selecting a project raises
 * comboProjects_SelectedIndexChanged, which reads the build and history sections through
 * FindProject and VersionText. btnOK_Click writes into docSln in place, creating the history,
 * project and version nodes it lacks. Only the in-memory document changes; saving it is up to the
 * caller.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

namespace TormeVia.Tools
{
	/// <summary>
	/// Writes the note of a project's current version into //solution/history, beside the notes
	/// of its earlier versions.
	/// </summary>
	[ComVisible(false)]
	public class VersionHistForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboProjects;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textHistory;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textNote;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnStorno;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private XmlDocument docSln;

		/// <summary>
		/// Lists the projects of //solution/build, which BuildCount.Run has just filled.
		/// </summary>
		public VersionHistForm(XmlDocument docSolution)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			docSln = docSolution;
			foreach (XmlNode nd in docSln.SelectNodes("//solution/build/project"))
				comboProjects.Items.Add(nd.Attributes["name"].Value);
			// Setting SelectedIndex to 0 raises SelectedIndexChanged, which fills the labels and
			// text boxes. With no projects, OK is disabled because btnOK_Click needs a build node
			// for the selection.
			if (comboProjects.Items.Count > 0) comboProjects.SelectedIndex = 0;
			else btnOK.Enabled = false;
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.comboProjects = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textHistory = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textNote = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnStorno = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Project:";
			// 
			// comboProjects
			// 
			this.comboProjects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboProjects.Location = new System.Drawing.Point(72, 8);
			this.comboProjects.Name = "comboProjects";
			this.comboProjects.Size = new System.Drawing.Size(296, 21);
			this.comboProjects.TabIndex = 1;
			this.comboProjects.SelectedIndexChanged += new System.EventHandler(this.comboProjects_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(360, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Earlier versions:";
			// 
			// textHistory
			// 
			this.textHistory.Location = new System.Drawing.Point(8, 56);
			this.textHistory.Multiline = true;
			this.textHistory.Name = "textHistory";
			this.textHistory.ReadOnly = true;
			this.textHistory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textHistory.Size = new System.Drawing.Size(360, 96);
			this.textHistory.TabIndex = 3;
			this.textHistory.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 160);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(360, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Note:";
			// 
			// textNote
			// 
			this.textNote.AcceptsReturn = true;
			this.textNote.Location = new System.Drawing.Point(8, 180);
			this.textNote.Multiline = true;
			this.textNote.Name = "textNote";
			this.textNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textNote.Size = new System.Drawing.Size(360, 96);
			this.textNote.TabIndex = 5;
			this.textNote.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(208, 288);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnStorno
			// 
			this.btnStorno.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnStorno.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStorno.Location = new System.Drawing.Point(288, 288);
			this.btnStorno.Name = "btnStorno";
			this.btnStorno.TabIndex = 7;
			this.btnStorno.Text = "Cancel";
			// 
			// VersionHistForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnStorno;
			this.ClientSize = new System.Drawing.Size(376, 320);
			this.Controls.Add(this.btnStorno);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.textNote);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textHistory);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboProjects);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VersionHistForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Version History";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Version text of a build or history version node, e.g. "1.0.3.*".
		/// </summary>
		private string VersionText(XmlNode nd)
		{
			// Each of the four attributes must exist, or this throws NullReferenceException. For
			// example, major=1, minor=0, build=3, revision=* gives "1.0.3.*".
			return nd.Attributes["major"].Value + "." + nd.Attributes["minor"].Value + "." +
				nd.Attributes["build"].Value + "." + nd.Attributes["revision"].Value;
		}

		/// <summary>
		/// The node of the selected project under parent//project, or null.
		/// </summary>
		private XmlNode FindProject(string szParent)
		{
			// szParent goes into the XPath as it stands; the callers pass only "build" or
			// "history". The first project whose name equals the selected text wins.
			foreach (XmlNode nd in docSln.SelectNodes("//solution/" + szParent + "/project"))
				if (nd.Attributes["name"].Value == (string)comboProjects.SelectedItem) return nd;
			return null;
		}

		#region Event handlers

		private void comboProjects_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The build node is found because the combo box items were taken from those same
			// nodes.
			string szCur = VersionText(FindProject("build"));
			label3.Text = "Note of version " + szCur + ":";
			textHistory.Text = "";
			textNote.Text = "";
			XmlNode ndHist = FindProject("history");
			if (ndHist == null) return;
			foreach (XmlNode nd in ndHist.SelectNodes("version"))
			{
				// A version equal to the current one fills the note box; if several match, the
				// last one in document order wins. Each other version is appended as one line
				// ending in CRLF.
				if (VersionText(nd) == szCur) textNote.Text = nd.InnerText;
				else textHistory.Text += VersionText(nd) + ": " + nd.InnerText + "\r\n";
			}
		}

		/// <summary>
		/// Stores the note as the text of history/project/version, replacing the note that the
		/// same version had.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			XmlNode ndBuild = FindProject("build");
			XmlNode ndHist = docSln.SelectSingleNode("//solution/history");
			// When the history element is missing, it is created under the document element.
			if (ndHist == null) ndHist = docSln.DocumentElement.AppendChild(docSln.CreateElement("history"));
			XmlNode ndProj = FindProject("history");
			if (ndProj == null)
			{
				ndProj = ndHist.AppendChild(docSln.CreateElement("project"));
				ndProj.Attributes.Append(docSln.CreateAttribute("name")).Value = ndBuild.Attributes["name"].Value;
			}
			XmlNode ndVer = null;
			// If duplicates exist, the last version node whose text matches the build version is
			// reused.
			foreach (XmlNode nd in ndProj.SelectNodes("version"))
				if (VersionText(nd) == VersionText(ndBuild)) ndVer = nd;
			if (ndVer == null)
			{
				ndVer = ndProj.AppendChild(docSln.CreateElement("version"));
				foreach (string szAttr in new string[] { "major", "minor", "build", "revision" })
					ndVer.Attributes.Append(docSln.CreateAttribute(szAttr)).Value = ndBuild.Attributes[szAttr].Value;
			}
			// Setting InnerText replaces any child content. An empty note leaves an empty version
			// element rather than removing it.
			ndVer.InnerText = textNote.Text;
			// DialogResult is set here because btnOK has no DialogResult of its own and the form
			// has no AcceptButton.
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		#endregion
	}
}
