/*
 * Settings page for uninstalling update entries from the settings XML document. LoadSettings fills
 * the combo box with every update element and starts an empty removal queue, so it must run before
 * the button is used or SaveSettings is called. Each click moves the selected entry from the combo
 * box into that queue. The document and the files on disk stay unchanged until SaveSettings runs.
 */
namespace TormeVia.Tools.Settings
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class UpdatesSettings : UserControl, ISettings
    {
        private GroupBox groupBox1;
        private Label label1;
        private ComboBox comboStyles;
        private Button btnRem;
        public XmlNode NodeData;
        /// <summary>
        /// Update nodes chosen for removal; this is the only input SaveSettings acts on.
        /// </summary>
        private ArrayList arRemove;
        private Container components = null;

        public UpdatesSettings()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.comboStyles = new ComboBox();
            this.btnRem = new Button();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.btnRem);
            this.groupBox1.Controls.Add(this.comboStyles);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(328, 144);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.label1.Location = new Point(16, 16);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Uninstall style:";
            this.comboStyles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboStyles.Location = new Point(48, 40);
            this.comboStyles.Name = "comboStyles";
            this.comboStyles.Size = new Size(240, 21);
            this.comboStyles.TabIndex = 1;
            this.btnRem.Location = new Point(208, 72);
            this.btnRem.Name = "btnRem";
            this.btnRem.TabIndex = 2;
            this.btnRem.Text = "Uninstall";
            this.btnRem.Click += new EventHandler(this.btnRem_Click);
            base.Controls.Add(this.groupBox1);
            base.Name = "UpdatesSettings";
            base.Size = new Size(344, 176);
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public void LoadSettings(XmlNode nd)
        {
            this.NodeData = nd;
            this.arRemove = new ArrayList();
            // The query runs on the whole owner document, not just the node passed in.
            foreach (XmlNode node in nd.OwnerDocument.SelectNodes("//estools/updates/update"))
            {
                this.comboStyles.Items.Add(new StyleNode(node));
            }
            if (this.comboStyles.Items.Count > 0)
            {
                this.comboStyles.SelectedIndex = 0;
            }
            else
            {
                // With the button disabled, btnRem_Click never sees a null SelectedItem.
                this.btnRem.Enabled = false;
            }
        }

        /// <summary>
        /// For each queued style, this removes every element carrying its uname and its userdata
        /// entry, where it has one (only updates with options get one). It also resets display
        /// attributes that pointed at it to "[user]", then moves its files aside.
        /// </summary>
        public void SaveSettings()
        {
            XmlDocument docStg = this.NodeData.OwnerDocument;
            string szAppDir = docStg.SelectSingleNode("//estools/@appdir").Value;
            foreach (XmlNode nodeUpdate in this.arRemove)
            {
                string szUname = nodeUpdate.Attributes["uname"].Value;
                // The update element itself carries the same uname, so this also detaches it. Its
                // child nodes stay reachable for the file loop below.
                foreach (XmlNode nodeOwned in docStg.SelectNodes("//*[@uname='" + szUname + "']"))
                {
                    nodeOwned.ParentNode.RemoveChild(nodeOwned);
                }
                XmlNode nodeUser = docStg.SelectSingleNode("//estools/userdata/" + szUname);
                if (nodeUser != null)
                {
                    nodeUser.ParentNode.RemoveChild(nodeUser);
                }
                // Only attributes whose value equals the uname exactly are reset.
                foreach (XmlNode attrDisplay in docStg.SelectSingleNode("//estools/display").Attributes)
                {
                    if (attrDisplay.Value == szUname)
                    {
                        attrDisplay.Value = "[user]";
                    }
                }
                // New temp names are numbered from the current file count. For example, with 3
                // files already in Temp, the first file moved becomes 3.tmp, then 4.tmp.
                int nTemp = Directory.GetFiles(szAppDir + @"\Temp").Length;
                // Each child's text is treated as a path relative to the application directory.
                foreach (XmlNode nodeFile in nodeUpdate)
                {
                    File.Move(szAppDir + @"\" + nodeFile.InnerText, szAppDir + @"\Temp\" + nTemp++ + ".tmp");
                    string szPath = szAppDir + @"\" + nodeFile.InnerText;
                    while (true)
                    {
                        // Cuts the last segment and its separator: "C:\App\a\b\f.dll" becomes
                        // "C:\App\a\b", then "C:\App\a" on the next pass.
                        szPath = szPath.Substring(0, (szPath.Length - 1) - Path.GetFileName(szPath).Length);
                        try
                        {
                            // Deletes empty parent directories upward and stops at the first one
                            // that still has content. Errors are ignored and the walk moves up one
                            // more level.
                            if ((Directory.GetFiles(szPath).Length == 0) && (Directory.GetDirectories(szPath).Length == 0))
                            {
                                Directory.Delete(szPath, false);
                            }
                            else
                            {
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private void btnRem_Click(object sender, EventArgs e)
        {
            // Queues the node and removes it from the list, so it can't be queued twice.
            this.arRemove.Add(((StyleNode) this.comboStyles.SelectedItem).Node);
            this.comboStyles.Items.Remove(this.comboStyles.SelectedItem);
            if (this.comboStyles.Items.Count > 0)
            {
                this.comboStyles.SelectedIndex = 0;
            }
            else
            {
                this.btnRem.Enabled = false;
            }
        }
    }
}
