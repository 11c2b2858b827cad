/*
 * Drives forms of the add-in without the host: VersionHistForm on a small solution document, the
 * mouse events of FlatIcoButton, and the Styles page of SettingsDialog. Each form is shown first
 * so that its controls exist, then its controls are reached by name through Find. Find searches
 * nested controls too and throws IndexOutOfRangeException when no control has the name. Parallel
 * runs are off for the whole assembly because tests in other classes rewrite the single
 * settings.xml beside the assembly.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TormeVia.Tools.Tests
{
	public class FormTests
	{
		static Control Find(Control ctl, string szName)
		{
			return ctl.Controls.Find(szName, true)[0];
		}

		[Fact]
		public void VersionHistFormStoresTheNoteOfTheCurrentVersion()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<solution name='App'><build><project name='Lib' major='1' minor='2' build='3' revision='*'/>" +
				"<project name='App' major='2' minor='0' build='7' revision='4'/></build>" +
				"<history><project name='App'><version major='2' minor='0' build='6' revision='4'>older</version></project></history></solution>");
			VersionHistForm frm = new VersionHistForm(doc);
			frm.Show();
			((ComboBox)Find(frm, "comboProjects")).SelectedItem = "App";
			Assert.Equal("2.0.6.4: older\r\n", Find(frm, "textHistory").Text);
			Find(frm, "textNote").Text = "fixed the reader";
			((Button)Find(frm, "btnOK")).PerformClick();

			XmlNodeList vers = doc.SelectNodes("//solution/history/project[@name='App']/version");
			Assert.Equal(2, vers.Count);
			Assert.Equal("7", vers[1].Attributes["build"].Value);
			Assert.Equal("fixed the reader", vers[1].InnerText);
			Assert.Null(doc.SelectSingleNode("//solution/history/project[@name='Lib']"));
		}

		[Fact]
		public void VersionHistFormCancelChangesNothing()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<solution name='App'><build><project name='Lib' major='1' minor='2' build='3' revision='*'/></build></solution>");
			// The whole document text is compared, so any node or attribute written before Storno
			// fails the test.
			string szBefore = doc.OuterXml;
			VersionHistForm frm = new VersionHistForm(doc);
			frm.Show();
			Find(frm, "textNote").Text = "not kept";
			((Button)Find(frm, "btnStorno")).PerformClick();
			frm.Close();
			Assert.Equal(szBefore, doc.OuterXml);
		}

		[Fact]
		public void FlatIcoButtonRaisesItsMouseEvents()
		{
			Form frm = new Form();
			FlatIcoButton btn = new FlatIcoButton();
			frm.Controls.Add(btn);
			frm.Show();
			string szSeen = "";
			btn.MouseEnter += (s, e) => szSeen += "enter ";
			btn.MouseDown += (s, e) => szSeen += "down ";
			btn.MouseUp += (s, e) => szSeen += "up ";
			btn.MouseLeave += (s, e) => szSeen += "leave";
			MouseEventArgs me = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
			// OnMouseEnter and the other handlers are protected members of Control. Reflection
			// calls them to raise each event as real input would, without moving the cursor.
			BindingFlags bf = BindingFlags.NonPublic | BindingFlags.Instance;
			typeof(Control).GetMethod("OnMouseEnter", bf).Invoke(btn, new object[] { EventArgs.Empty });
			typeof(Control).GetMethod("OnMouseDown", bf).Invoke(btn, new object[] { me });
			typeof(Control).GetMethod("OnMouseUp", bf).Invoke(btn, new object[] { me });
			typeof(Control).GetMethod("OnMouseLeave", bf).Invoke(btn, new object[] { EventArgs.Empty });
			frm.Close();
			Assert.Equal("enter down up leave", szSeen);
		}

		[Fact]
		public void SettingsDialogSavesTheStylesPage()
		{
			string szDir = System.IO.Path.GetDirectoryName(typeof(Connect).Assembly.Location);
			XmlDocument docStg = new XmlDocument();
			docStg.Load(szDir + "/settings.xml");
			SettingsDialog dlg = new SettingsDialog(szDir, docStg);
			dlg.Show();
			TreeView tree = (TreeView)Find(dlg, "treePages");
			// Three top-level pages, with Styles first and Updates second.
			Assert.Equal(3, tree.Nodes.Count);
			Assert.Equal("Styles", tree.Nodes[0].Text);
			Assert.Equal("Updates", tree.Nodes[1].Text);
			((CheckBox)Find(dlg, "checkLines")).Checked = false;
			((Button)Find(dlg, "btnOK")).PerformClick();
			// The lines type is stored as [user], which makes the add-in ask for a style when the
			// report runs. Build keeps the Default style.
			Assert.Equal("[user]", docStg.SelectSingleNode("//estools/display/@lines").Value);
			Assert.Equal("TormeVia.Tools.Styles.Default", docStg.SelectSingleNode("//estools/display/@build").Value);
		}
	}
}
