/*
 * Edits named notes stored as item elements under a reminder element of an XML document. Each item
 * has a name attribute, a text child holding the note, and a settings child with font family,
 * size, bold, italic and color. LoadData binds the document and fills the combo box, and choosing
 * an entry makes its item current (nCur) and loads its text and font. From then on every edit is
 * written into that item's text node, and the font dialog writes its settings node. CtrlDisable
 * and CtrlEnable switch between a read-only placeholder and editing, using the text box's ReadOnly
 * flag as the marker.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace TormeVia.Tools {
  /// <summary>
  /// Displays the notes and allows to edit them.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ReminderCtrl : System.Windows.Forms.UserControl {

    private FlatIcoButton btnNew;
    private FlatIcoButton btnDel;
    private FlatIcoButton btnProp;
    private System.Windows.Forms.ComboBox comboNotes;
    private System.Windows.Forms.TextBox textNote;
    private System.Windows.Forms.FontDialog fontDlg;

    private XmlDocument doc = null;
    /// <summary>
    /// nSol is the reminder element. nCur is the item being edited, or null when there is none, and
    /// while it is null edits are written nowhere.
    /// </summary>
    private XmlNode nSol = null, nCur = null;
    /// <summary>
    /// The designer's font, restored by CtrlDisable because a note's settings replace the text box
    /// font.
    /// </summary>
    private Font fntDef;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Path used to save doc; while it is null, selecting a note saves nothing.
    /// </summary>
    private string szFile = null;

    public ReminderCtrl() {
      InitializeComponent();

      // Publishes this instance through the static Connect.reminderCtrl, where each new control
      // replaces the previous one.
      Connect.reminderCtrl = this;
      fntDef = textNote.Font;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReminderCtrl));
      this.btnNew = new FlatIcoButton();
      this.btnDel = new FlatIcoButton();
      this.btnProp = new FlatIcoButton();
      this.comboNotes = new System.Windows.Forms.ComboBox();
      this.textNote = new System.Windows.Forms.TextBox();
      this.fontDlg = new System.Windows.Forms.FontDialog();
      this.SuspendLayout();
      //
      // btnNew
      //
      this.btnNew.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnNew.Image")));
      this.btnNew.Location = new System.Drawing.Point(4, 4);
      this.btnNew.Name = "btnNew";
      this.btnNew.Size = new System.Drawing.Size(24, 24);
      this.btnNew.TabIndex = 0;
      this.btnNew.TabStop = false;
      this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
      //
      // btnDel
      //
      this.btnDel.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnDel.Image")));
      this.btnDel.Location = new System.Drawing.Point(28, 4);
      this.btnDel.Name = "btnDel";
      this.btnDel.Size = new System.Drawing.Size(24, 24);
      this.btnDel.TabIndex = 1;
      this.btnDel.TabStop = false;
      this.btnDel.Text = "btnDel";
      this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
      //
      // btnProp
      //
      this.btnProp.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
      this.btnProp.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnProp.Image")));
      this.btnProp.Location = new System.Drawing.Point(274, 4);
      this.btnProp.Name = "btnProp";
      this.btnProp.Size = new System.Drawing.Size(24, 24);
      this.btnProp.TabIndex = 2;
      this.btnProp.TabStop = false;
      this.btnProp.Text = "btnProp";
      this.btnProp.Click += new System.EventHandler(this.btnProp_Click);
      //
      // comboNotes
      //
      this.comboNotes.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
      this.comboNotes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboNotes.Location = new System.Drawing.Point(54, 4);
      this.comboNotes.Name = "comboNotes";
      this.comboNotes.Size = new System.Drawing.Size(218, 21);
      this.comboNotes.TabIndex = 3;
      this.comboNotes.SelectedIndexChanged += new System.EventHandler(this.comboNotes_SelectedIndexChanged);
      //
      // textNote
      //
      this.textNote.AcceptsReturn = true;
      this.textNote.AcceptsTab = true;
      this.textNote.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right);
      this.textNote.AutoSize = false;
      this.textNote.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
      this.textNote.Location = new System.Drawing.Point(2, 32);
      this.textNote.MaxLength = 0;
      this.textNote.Multiline = true;
      this.textNote.Name = "textNote";
      this.textNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.textNote.Size = new System.Drawing.Size(296, 214);
      this.textNote.TabIndex = 4;
      this.textNote.Text = "";
      this.textNote.WordWrap = false;
      this.textNote.TextChanged += new System.EventHandler(this.textNote_TextChanged);
      //
      // fontDlg
      //
      this.fontDlg.ShowColor = true;
      //
      // ReminderCtrl
      //
      this.Controls.Add(this.textNote);
      this.Controls.Add(this.comboNotes);
      this.Controls.Add(this.btnProp);
      this.Controls.Add(this.btnDel);
      this.Controls.Add(this.btnNew);
      this.Name = "ReminderCtrl";
      this.Size = new System.Drawing.Size(300, 250);
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Items are added to whatever the combo box already holds, and CtrlDisable is what empties it.
    /// Each child of reminder must carry a name attribute. Selecting index 0 raises
    /// SelectedIndexChanged, which loads that note.
    /// </summary>
    internal void LoadData(XmlDocument doc) {

      this.doc = doc;

      nSol = doc.SelectSingleNode("//solution/reminder");
      if (nSol == null) {
        nSol = doc.CreateElement("reminder");
        doc.DocumentElement.AppendChild(nSol);
      }

      foreach (XmlNode nd in nSol.ChildNodes) {
        comboNotes.Items.Add(nd.Attributes["name"].Value);
      }

      if (nSol.ChildNodes.Count != 0)
        comboNotes.SelectedIndex = 0;
      else
        textNote.ReadOnly = true;
    }

    internal void CtrlDisable() {

      // nCur is cleared first so that the placeholder text set below is not written into a note by
      // textNote_TextChanged.
      nCur = null;
      btnNew.Enabled = btnProp.Enabled = btnDel.Enabled = false;
      comboNotes.Items.Clear();
      textNote.ForeColor = Color.Black;
      textNote.Font = fntDef;
      textNote.TextAlign = HorizontalAlignment.Center;
      textNote.Text = "(no solution is opened)";
      textNote.ReadOnly = true;
    }

    internal void CtrlEnable() {

      // An editable text box means the control is already enabled, so nothing is reset.
      if (!textNote.ReadOnly) return;

      btnNew.Enabled = btnProp.Enabled = btnDel.Enabled = true;

      // With no notes the box stays read-only until btnNew_Click creates one.
      if (comboNotes.Items.Count > 0)
        textNote.ReadOnly = false;
      textNote.TextAlign = HorizontalAlignment.Left;
      textNote.Text = "";
    }

    /// <summary>
    /// Runs on every change, including changes made in code, and copies the whole text into the
    /// first text child of nCur, creating it if missing. The document changes in memory only.
    /// </summary>
    private void textNote_TextChanged(object sender, System.EventArgs e) {

      if (nCur == null) return;

      XmlNode n = null;
      foreach (XmlNode nd in nCur.ChildNodes) {
        if (nd.Name == "text") {
          n = nd; break;
        }
      }

      if (n == null) {
        n = doc.CreateElement("text");
        nCur.AppendChild(n);
      }

      n.InnerText = textNote.Text;
    }

    private void comboNotes_SelectedIndexChanged(object sender, System.EventArgs e) {

      foreach (XmlNode n in nSol.ChildNodes) {

        if (n.Name != "item" || (string)comboNotes.SelectedItem !=
          n.Attributes["name"].Value) continue;

        // nCur must change before textNote.Text is set, because that assignment raises
        // textNote_TextChanged, which would otherwise write the new note's text into the
        // previously selected item.
        nCur = n;
        textNote.ReadOnly = false;

        foreach (XmlNode n2 in n.ChildNodes) {
          if (n2.Name == "text") {
            textNote.Text = n2.InnerText;
          }
          if (n2.Name == "settings") {
            // bold and italic are matched against "True", the form bool.ToString writes in
            // btnProp_Click; any other value, such as "false", gives a regular style.
            textNote.Font = new Font(n2.Attributes["family"].Value,
              (float)Convert.ToDouble(n2.Attributes["size"].Value),
              (n2.Attributes["bold"].Value == "True" ? FontStyle.Bold : FontStyle.Regular)|
              (n2.Attributes["italic"].Value == "True" ? FontStyle.Italic : FontStyle.Regular));
            // color may be a color name or a #RRGGBB value, and FromHtml reads both.
            textNote.ForeColor = ColorTranslator.FromHtml(n2.Attributes["color"].Value);
          }
        }
        if (szFile != null)
          doc.Save(szFile);
        break;
      }
    }

    private void btnDel_Click(object sender, System.EventArgs e) {
      if (nCur == null) return;

      if (DialogResult.Yes == MessageBox.Show("'" + comboNotes.SelectedItem +
        "' will be deleted permanently.", "TormeVia Tools",
        MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)) {

        // nCur is cleared before the combo changes, so clearing the text below writes into no
        // note.
        nSol.RemoveChild(nCur);
        nCur = null;

        comboNotes.Items.RemoveAt(comboNotes.SelectedIndex);
        if (comboNotes.Items.Count != 0) {
          // Selecting the first remaining entry loads it through SelectedIndexChanged.
          comboNotes.SelectedIndex = 0;
        } else {
          textNote.ReadOnly = true;
          textNote.Text = "";
        }
      }
    }

    private void btnNew_Click(object sender, System.EventArgs e) {

      string szName = InputBox.Show("TormeVia Tools", "Name:", "New Note");
      // Cancel or an empty name does nothing.
      if (szName == null || szName == "") return;

      if (comboNotes.Items.Contains(szName)) {
        MessageBox.Show("Item with this name already exists.", "TormeVia Tools",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      } else {
        XmlNode n = doc.CreateElement("item");
        XmlAttribute na = doc.CreateAttribute("name");
        na.Value = szName;

        // New notes start with an empty text node and default settings, so the loader always finds
        // both children.
        n.InnerXml = "<text /><settings family=\"Courier New\" size=\"8\" " +
          "italic=\"false\" bold=\"false\" color=\"#000000\" />";
        n.Attributes.Append(na);

        nSol.AppendChild(n);

        comboNotes.Items.Add(szName);
        textNote.ReadOnly = false;
      }
      // Also runs after the duplicate error, so the existing note of that name becomes selected.
      // For a new item the selection loads it, which works because it was already appended to nSol
      // where the name lookup searches.
      comboNotes.SelectedItem = szName;
    }

    private void btnProp_Click(object sender, System.EventArgs e) {

      fontDlg.Color = textNote.ForeColor;
      fontDlg.Font = textNote.Font;

      if (DialogResult.OK == fontDlg.ShowDialog()) {
        // Only family, size, bold and italic are kept; other styles chosen in the dialog are
        // dropped.
        textNote.Font = new Font(fontDlg.Font.FontFamily, fontDlg.Font.Size,
          (fontDlg.Font.Bold ? FontStyle.Bold : FontStyle.Regular) |
          (fontDlg.Font.Italic ? FontStyle.Italic : FontStyle.Regular));

        textNote.ForeColor = fontDlg.Color;

        // Without a current note the font is shown but not stored.
        if (nCur == null) return;
        XmlNode n = null;
        foreach (XmlNode nd in nCur.ChildNodes) {
          if (nd.Name == "settings") {
            n = nd; break;
          }
        }

        if (n == null) {
          n = doc.CreateElement("settings");
          nCur.AppendChild(n);
        }

        // XmlAttributeCollection.Append replaces an attribute of the same name, so each write
        // overwrites the previous setting instead of adding a duplicate.
        XmlAttribute na;
        n.Attributes.Append(na = doc.CreateAttribute("family"));
        na.Value = textNote.Font.Name;
        n.Attributes.Append(na = doc.CreateAttribute("size"));
        na.Value = textNote.Font.Size.ToString();
        n.Attributes.Append(na = doc.CreateAttribute("bold"));
        na.Value = textNote.Font.Bold.ToString();
        n.Attributes.Append(na = doc.CreateAttribute("italic"));
        na.Value = textNote.Font.Italic.ToString();
        n.Attributes.Append(na = doc.CreateAttribute("color"));
        na.Value = ColorTranslator.ToHtml(textNote.ForeColor);
      }
    }
  }
}
