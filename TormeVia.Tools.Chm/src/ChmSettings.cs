/*
 * Provides a settings panel for the help compiler's path, stored in an hhc attribute on an XML
 * node. A caller sets NodeData, calls LoadSettings to fill the text box, and later calls
 * SaveSettings to write the text back. In between, browsing and editing keep a red warning label
 * visible whenever the path names no existing file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace TormeVia.Tools
{
  public class ChmSettings : System.Windows.Forms.UserControl
  {
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnBrowse;
    private System.Windows.Forms.OpenFileDialog openHHC;
    private System.Windows.Forms.TextBox textHHC;
    private System.Windows.Forms.Label lblOK;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.LinkLabel linkLabel1;
    /// <summary>
    /// Must be set, with an hhc attribute, before LoadSettings or SaveSettings; otherwise the
    /// attribute lookup yields null and the call throws.
    /// </summary>
    public XmlNode NodeData;

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public ChmSettings()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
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

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.linkLabel1 = new System.Windows.Forms.LinkLabel();
      this.label2 = new System.Windows.Forms.Label();
      this.lblOK = new System.Windows.Forms.Label();
      this.btnBrowse = new System.Windows.Forms.Button();
      this.textHHC = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.openHHC = new System.Windows.Forms.OpenFileDialog();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox1.Controls.Add(this.linkLabel1);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.lblOK);
      this.groupBox1.Controls.Add(this.btnBrowse);
      this.groupBox1.Controls.Add(this.textHHC);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Location = new System.Drawing.Point(8, 8);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(344, 232);
      this.groupBox1.TabIndex = 6;
      this.groupBox1.TabStop = false;
      // 
      // linkLabel1
      // 
      this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.linkLabel1.Location = new System.Drawing.Point(208, 168);
      this.linkLabel1.Name = "linkLabel1";
      this.linkLabel1.Size = new System.Drawing.Size(120, 16);
      this.linkLabel1.TabIndex = 6;
      this.linkLabel1.TabStop = true;
      this.linkLabel1.Text = "HTML Help Downloads";
      this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
      // 
      // label2
      // 
      this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.label2.Location = new System.Drawing.Point(32, 80);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(280, 64);
      this.label2.TabIndex = 5;
      this.label2.Text = "Html help compiler is required for creating of Chm files. Hhc is distributed wit" +
        "h Visual Studio, but if you don\'t have it, you can download it from microsoft.co" +
        "m.";
      // 
      // lblOK
      // 
      this.lblOK.ForeColor = System.Drawing.Color.Red;
      this.lblOK.Location = new System.Drawing.Point(32, 64);
      this.lblOK.Name = "lblOK";
      this.lblOK.TabIndex = 4;
      this.lblOK.Text = "File doesn\'t exist";
      // 
      // btnBrowse
      // 
      this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnBrowse.Location = new System.Drawing.Point(280, 40);
      this.btnBrowse.Name = "btnBrowse";
      this.btnBrowse.Size = new System.Drawing.Size(24, 23);
      this.btnBrowse.TabIndex = 3;
      this.btnBrowse.Text = "...";
      this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
      // 
      // textHHC
      // 
      this.textHHC.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.textHHC.Location = new System.Drawing.Point(32, 40);
      this.textHHC.Name = "textHHC";
      this.textHHC.Size = new System.Drawing.Size(248, 20);
      this.textHHC.TabIndex = 0;
      this.textHHC.Text = "C:\\Program Files\\HTML Help Workshop\\hhc.exe";
      this.textHHC.TextChanged += new System.EventHandler(this.textHHC_TextChanged);
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(16, 16);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(104, 23);
      this.label1.TabIndex = 2;
      this.label1.Text = "Html help compiler:";
      // 
      // openHHC
      // 
      this.openHHC.AddExtension = false;
      this.openHHC.DefaultExt = "exe";
      this.openHHC.FileName = "hhc.exe";
      this.openHHC.Filter = "Executables|*.exe";
      // 
      // Settings
      // 
      this.Controls.Add(this.groupBox1);
      this.Name = "Settings";
      this.Size = new System.Drawing.Size(360, 256);
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    public void SaveSettings()
    {
      NodeData.Attributes["hhc"].Value = textHHC.Text;
    }

    public void LoadSettings()
    {
      textHHC.Text = NodeData.Attributes["hhc"].Value;
      // This is set directly because TextChanged does not fire when the loaded value equals the
      // current text.
      lblOK.Visible = !File.Exists(textHHC.Text);
    }

    private void btnBrowse_Click(object sender, System.EventArgs e)
    {
      // Gets the length of the directory part, which is the path minus its file name and
      // separator. For example, C:\dir\hhc.exe gives 14 - 1 - 7 = 6, so the directory is C:\dir. A
      // bare file name or empty text gives -1, and the initial directory is left unchanged.
      int nDirLength = textHHC.Text.Length - 1 - Path.GetFileName(textHHC.Text).Length;
      if (nDirLength >= 0)
      {
        openHHC.InitialDirectory = textHHC.Text.Substring(0, nDirLength);
      }
      if (openHHC.ShowDialog() == DialogResult.OK)
      {
        textHHC.Text = openHHC.FileName;
      }
    }

    private void textHHC_TextChanged(object sender, System.EventArgs e)
    {
      lblOK.Visible = !File.Exists(textHHC.Text);
    }

    private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      Process.Start("http://msdn.microsoft.com/library/default.asp?url=/library/en-us/htmlhelp/html/hwMicrosoftHTMLHelpDownloads.asp");
    }
  }
}
