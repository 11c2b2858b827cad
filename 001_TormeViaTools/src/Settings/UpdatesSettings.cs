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

    /// <summary>
    /// Page that uninstalls styles. Choices are only queued here and take effect in SaveSettings.
    /// </summary>
    [ComVisible(false)]
    public class UpdatesSettings : UserControl, ISettings
    {
        private GroupBox groupBox1;
        private Label label1;
        private ComboBox comboStyles;
        private Button btnRem;
        public XmlNode NodeData;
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
            this.groupBox1.Size = new Size(0x148, 0x90);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.label1.Location = new Point(0x10, 0x10);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Uninstall style:";
            this.comboStyles.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboStyles.Location = new Point(0x30, 40);
            this.comboStyles.Name = "comboStyles";
            this.comboStyles.Size = new Size(240, 0x15);
            this.comboStyles.TabIndex = 1;
            this.btnRem.Location = new Point(0xd0, 0x48);
            this.btnRem.Name = "btnRem";
            this.btnRem.TabIndex = 2;
            this.btnRem.Text = "Uninstall";
            this.btnRem.Click += new EventHandler(this.btnRem_Click);
            base.Controls.Add(this.groupBox1);
            base.Name = "UpdatesSettings";
            base.Size = new Size(0x158, 0xb0);
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Lists every installed update. The button is disabled when there is none to remove.
        /// </summary>
        public void LoadSettings(XmlNode nd)
        {
            this.NodeData = nd;
            this.arRemove = new ArrayList();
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
            XmlDocument ownerDocument = this.NodeData.OwnerDocument;
            string str = ownerDocument.SelectSingleNode("//estools/@appdir").Value;
            foreach (XmlNode node in this.arRemove)
            {
                string str2 = node.Attributes["uname"].Value;
                foreach (XmlNode node3 in ownerDocument.SelectNodes("//*[@uname='" + str2 + "']"))
                {
                    node3.ParentNode.RemoveChild(node3);
                }
                XmlNode node2 = ownerDocument.SelectSingleNode("//estools/userdata/" + str2);
                if (node2 != null)
                {
                    node2.ParentNode.RemoveChild(node2);
                }
                foreach (XmlNode node4 in ownerDocument.SelectSingleNode("//estools/display").Attributes)
                {
                    if (node4.Value == str2)
                    {
                        node4.Value = "[user]";
                    }
                }
                // Moved files are numbered from the current count in Temp. With 3 files already
                // there, they become 3.tmp, 4.tmp and so on.
                int length = Directory.GetFiles(str + @"\Temp").Length;
                // Each child node's text is a file path relative to appdir.
                foreach (XmlNode node5 in node)
                {
                    File.Move(str + @"\" + node5.InnerText, str + @"\Temp\" + length++ + ".tmp");
                    string path = str + @"\" + node5.InnerText;
                    while (true)
                    {
                        // Cuts off the last path segment and its separator, so "C:\a\b\f.xsl"
                        // becomes "C:\a\b". Empty parent directories are deleted going up,
                        // stopping at the first one that still has content.
                        path = path.Substring(0, (path.Length - 1) - Path.GetFileName(path).Length);
                        try
                        {
                            if ((Directory.GetFiles(path).Length == 0) && (Directory.GetDirectories(path).Length == 0))
                            {
                                Directory.Delete(path, false);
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

        /// <summary>
        /// Takes the style out of the combo so the same node can't be queued twice. The button is
        /// disabled once nothing is left.
        /// </summary>
        private void btnRem_Click(object sender, EventArgs e)
        {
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
