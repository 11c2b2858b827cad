/*
 * Loads five report-style choices from the attributes of a settings XML node into five rows, each
 * a check box beside a combo box, and writes them back later. LoadSettings fills each combo with
 * the style elements of the matching type from the node's own document. It selects the stored
 * style and links each check box to its combo through Tag. The check boxes share one handler that
 * enables or disables the linked combo. SaveSettings writes either the selected style's uname or
 * "[user]" to the same attributes, so LoadSettings must run first to set NodeData and fill the
 * combos.
 */
namespace TormeVia.Tools.Settings
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Page that picks one report style per document type. The value "[user]" in a type's attribute
    /// means no fixed style, so the user chooses each time.
    /// </summary>
    [ComVisible(false)]
    public class StylesSettings : UserControl, ISettings
    {
        private GroupBox groupBox1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private ComboBox comboBuild;
        private ComboBox comboLines;
        private ComboBox comboHist;
        private ComboBox comboStruct;
        private ComboBox comboSum;
        private Label label6;
        private CheckBox checkBuild;
        private CheckBox checkLines;
        private CheckBox checkHistory;
        private CheckBox checkStruct;
        private CheckBox checkSum;
        /// <summary>
        /// The node whose build, lines, structure, history and summary attributes are read and
        /// written. It stays null until LoadSettings ends, so calling SaveSettings before that
        /// fails on the null reference.
        /// </summary>
        public XmlNode NodeData;
        private Container components = null;

        public StylesSettings()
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

        /// <summary>
        /// Each row pairs a check box at x=112 with a combo at x=136 on the same line: build at
        /// y=68, lines at 100, history at 132, structure at 160 and summary at 192. Every box
        /// starts checked, so only a stored "[user]" unchecks one. DropDownList limits each combo
        /// to the listed styles.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.label6 = new Label();
            this.checkSum = new CheckBox();
            this.checkStruct = new CheckBox();
            this.checkHistory = new CheckBox();
            this.checkLines = new CheckBox();
            this.checkBuild = new CheckBox();
            this.comboSum = new ComboBox();
            this.comboStruct = new ComboBox();
            this.comboHist = new ComboBox();
            this.comboLines = new ComboBox();
            this.comboBuild = new ComboBox();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.checkSum);
            this.groupBox1.Controls.Add(this.checkStruct);
            this.groupBox1.Controls.Add(this.checkHistory);
            this.groupBox1.Controls.Add(this.checkLines);
            this.groupBox1.Controls.Add(this.checkBuild);
            this.groupBox1.Controls.Add(this.comboSum);
            this.groupBox1.Controls.Add(this.comboStruct);
            this.groupBox1.Controls.Add(this.comboHist);
            this.groupBox1.Controls.Add(this.comboLines);
            this.groupBox1.Controls.Add(this.comboBuild);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(328, 232);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Active styles";
            this.label6.Location = new Point(24, 24);
            this.label6.Name = "label6";
            this.label6.Size = new Size(288, 32);
            this.label6.TabIndex = 15;
            this.label6.Text = "If you want to use same style for generating specified type of document, mark checkbox and select style.";
            this.checkSum.Checked = true;
            this.checkSum.CheckState = CheckState.Checked;
            this.checkSum.Location = new Point(112, 192);
            this.checkSum.Name = "checkSum";
            this.checkSum.Size = new Size(24, 24);
            this.checkSum.TabIndex = 14;
            this.checkSum.CheckedChanged += new EventHandler(this.checkLines_CheckedChanged);
            this.checkStruct.Checked = true;
            this.checkStruct.CheckState = CheckState.Checked;
            this.checkStruct.Location = new Point(112, 160);
            this.checkStruct.Name = "checkStruct";
            this.checkStruct.Size = new Size(24, 24);
            this.checkStruct.TabIndex = 13;
            this.checkStruct.CheckedChanged += new EventHandler(this.checkLines_CheckedChanged);
            this.checkHistory.Checked = true;
            this.checkHistory.CheckState = CheckState.Checked;
            this.checkHistory.Location = new Point(112, 132);
            this.checkHistory.Name = "checkHistory";
            this.checkHistory.Size = new Size(24, 24);
            this.checkHistory.TabIndex = 12;
            this.checkHistory.CheckedChanged += new EventHandler(this.checkLines_CheckedChanged);
            this.checkLines.Checked = true;
            this.checkLines.CheckState = CheckState.Checked;
            this.checkLines.Location = new Point(112, 100);
            this.checkLines.Name = "checkLines";
            this.checkLines.Size = new Size(24, 24);
            this.checkLines.TabIndex = 11;
            this.checkLines.CheckedChanged += new EventHandler(this.checkLines_CheckedChanged);
            this.checkBuild.Checked = true;
            this.checkBuild.CheckState = CheckState.Checked;
            this.checkBuild.Location = new Point(112, 68);
            this.checkBuild.Name = "checkBuild";
            this.checkBuild.Size = new Size(24, 24);
            this.checkBuild.TabIndex = 10;
            this.checkBuild.CheckedChanged += new EventHandler(this.checkLines_CheckedChanged);
            this.comboSum.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboSum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboSum.Location = new Point(136, 192);
            this.comboSum.Name = "comboSum";
            this.comboSum.Size = new Size(172, 21);
            this.comboSum.TabIndex = 9;
            this.comboStruct.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboStruct.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboStruct.Location = new Point(136, 160);
            this.comboStruct.Name = "comboStruct";
            this.comboStruct.Size = new Size(172, 21);
            this.comboStruct.TabIndex = 8;
            this.comboHist.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboHist.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboHist.Location = new Point(136, 132);
            this.comboHist.Name = "comboHist";
            this.comboHist.Size = new Size(172, 21);
            this.comboHist.TabIndex = 7;
            this.comboLines.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboLines.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboLines.Location = new Point(136, 100);
            this.comboLines.Name = "comboLines";
            this.comboLines.Size = new Size(172, 21);
            this.comboLines.TabIndex = 6;
            this.comboBuild.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBuild.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBuild.Location = new Point(136, 68);
            this.comboBuild.Name = "comboBuild";
            this.comboBuild.Size = new Size(172, 21);
            this.comboBuild.TabIndex = 5;
            this.label5.Location = new Point(24, 72);
            this.label5.Name = "label5";
            this.label5.TabIndex = 4;
            this.label5.Text = "Build counter:";
            this.label4.Location = new Point(24, 196);
            this.label4.Name = "label4";
            this.label4.TabIndex = 3;
            this.label4.Text = "Summary:";
            this.label3.Location = new Point(24, 104);
            this.label3.Name = "label3";
            this.label3.TabIndex = 2;
            this.label3.Text = "Line counter:";
            this.label2.Location = new Point(24, 136);
            this.label2.Name = "label2";
            this.label2.TabIndex = 1;
            this.label2.Text = "Versin history:";
            this.label1.Location = new Point(24, 164);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Structure report:";
            base.Controls.Add(this.groupBox1);
            base.Name = "StylesSettings";
            base.Size = new Size(344, 256);
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// nd must carry all five attributes. The attribute indexer returns null for a missing
        /// name, and reading .Value on it then throws.
        /// </summary>
        public void LoadSettings(XmlNode nd)
        {
            int nSel;
            int nIndex;
            // Each block follows the same pattern. An unchecked box and a disabled combo stand for
            // "[user]". If the stored uname matches no style, the selection falls back to index 0.
            string szUname = nd.Attributes["build"].Value;
            // Example: three build styles with unames A, B and C are added as items 0, 1 and 2. A
            // stored "B" gives nSel = 1, and a stored "[user]" normally matches none, so item 0 is
            // shown in a disabled combo.
            nSel = 0;
            if (szUname == "[user]")
            {
                // Tags are still null here, so the CheckedChanged handler does nothing. That is
                // why the combo is disabled by hand.
                this.checkBuild.Checked = false;
                this.comboBuild.Enabled = false;
            }
            // Only styles of this type are listed. Item order matches document order, so nIndex is
            // where uname was found.
            foreach (XmlNode node in nd.OwnerDocument.SelectNodes("//estools/styles/style[@type='build']"))
            {
                nIndex = this.comboBuild.Items.Add(new StyleNode(node));
                // When two styles share a uname, the later one overwrites nSel and is selected.
                if (node.Attributes["uname"].Value == szUname)
                {
                    nSel = nIndex;
                }
            }
            // The selection is set even for "[user]", so a combo re-enabled by its check box
            // already has an item for SaveSettings to read.
            this.comboBuild.SelectedIndex = nSel;
            szUname = nd.Attributes["lines"].Value;
            nSel = 0;
            if (szUname == "[user]")
            {
                this.checkLines.Checked = false;
                this.comboLines.Enabled = false;
            }
            foreach (XmlNode node in nd.OwnerDocument.SelectNodes("//estools/styles/style[@type='lines']"))
            {
                nIndex = this.comboLines.Items.Add(new StyleNode(node));
                if (node.Attributes["uname"].Value == szUname)
                {
                    nSel = nIndex;
                }
            }
            this.comboLines.SelectedIndex = nSel;
            szUname = nd.Attributes["structure"].Value;
            nSel = 0;
            if (szUname == "[user]")
            {
                this.checkStruct.Checked = false;
                this.comboStruct.Enabled = false;
            }
            foreach (XmlNode node in nd.OwnerDocument.SelectNodes("//estools/styles/style[@type='structure']"))
            {
                nIndex = this.comboStruct.Items.Add(new StyleNode(node));
                if (node.Attributes["uname"].Value == szUname)
                {
                    nSel = nIndex;
                }
            }
            this.comboStruct.SelectedIndex = nSel;
            szUname = nd.Attributes["history"].Value;
            nSel = 0;
            if (szUname == "[user]")
            {
                this.checkHistory.Checked = false;
                this.comboHist.Enabled = false;
            }
            foreach (XmlNode node in nd.OwnerDocument.SelectNodes("//estools/styles/style[@type='history']"))
            {
                nIndex = this.comboHist.Items.Add(new StyleNode(node));
                if (node.Attributes["uname"].Value == szUname)
                {
                    nSel = nIndex;
                }
            }
            this.comboHist.SelectedIndex = nSel;
            szUname = nd.Attributes["summary"].Value;
            nSel = 0;
            if (szUname == "[user]")
            {
                this.checkSum.Checked = false;
                this.comboSum.Enabled = false;
            }
            foreach (XmlNode node in nd.OwnerDocument.SelectNodes("//estools/styles/style[@type='summary']"))
            {
                nIndex = this.comboSum.Items.Add(new StyleNode(node));
                if (node.Attributes["uname"].Value == szUname)
                {
                    nSel = nIndex;
                }
            }
            this.comboSum.SelectedIndex = nSel;
            // Tags are linked only after every box is set. This keeps the load-time CheckedChanged
            // events from touching the combos.
            this.checkLines.Tag = this.comboLines;
            this.checkBuild.Tag = this.comboBuild;
            this.checkSum.Tag = this.comboSum;
            this.checkHistory.Tag = this.comboHist;
            this.checkStruct.Tag = this.comboStruct;
            // NodeData is assigned last, after all attributes have been read and the combos
            // filled.
            this.NodeData = nd;
        }

        /// <summary>
        /// Shared by all five check boxes. Each box reaches its combo through Tag, so a box with no
        /// Tag is ignored.
        /// </summary>
        private void checkLines_CheckedChanged(object sender, EventArgs e)
        {
            // The cast assumes the sender is a CheckBox, and only the five boxes in
            // InitializeComponent are wired to this handler.
            ComboBox combo = (ComboBox) ((CheckBox) sender).Tag;
            if (combo != null)
            {
                combo.Enabled = ((CheckBox) sender).Checked;
            }
        }

        /// <summary>
        /// Writes the selected style's uname back, or "[user]" when the box is unchecked. This is
        /// the same format LoadSettings reads.
        /// </summary>
        public void SaveSettings()
        {
            // Each line reads the uname attribute from the Node of the selected item. That is the
            // same attribute LoadSettings matched on, so saving and then loading again restores
            // the same selection.
            this.NodeData.Attributes["build"].Value = this.checkBuild.Checked ? ((StyleNode) this.comboBuild.SelectedItem).Node.Attributes["uname"].Value : "[user]";
            this.NodeData.Attributes["lines"].Value = this.checkLines.Checked ? ((StyleNode) this.comboLines.SelectedItem).Node.Attributes["uname"].Value : "[user]";
            this.NodeData.Attributes["structure"].Value = this.checkStruct.Checked ? ((StyleNode) this.comboStruct.SelectedItem).Node.Attributes["uname"].Value : "[user]";
            this.NodeData.Attributes["history"].Value = this.checkHistory.Checked ? ((StyleNode) this.comboHist.SelectedItem).Node.Attributes["uname"].Value : "[user]";
            this.NodeData.Attributes["summary"].Value = this.checkSum.Checked ? ((StyleNode) this.comboSum.SelectedItem).Node.Attributes["uname"].Value : "[user]";
        }
    }
}
