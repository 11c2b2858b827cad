using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace  TormeVia.Tools.WebUpdate
{
	public class WebUpdate
	{
		[STAThread]
		private static void Main (string[] args)
		{
			try{ 
				XmlNode     node1,node2;
				XmlDocument doc1 = new XmlDocument ();
				XmlDocument doc2 = new XmlDocument ();
				// Clearing the resolver stops either document from fetching external DTDs or
				// entities while it loads.
				doc1.XmlResolver = null;
				doc2.XmlResolver = null;

				doc2.Load (Application.StartupPath+"\\settings.xml");
				// args[0] must be the package path; with no argument the index throws and the
				// error box is shown.
				doc1.Load (args[0]);
				string fname = doc1.SelectSingleNode ("//estwu/info/@name").Value;
				string uname = doc1.SelectSingleNode ("//estwu/info/@uname").Value;
				// The esid attribute is optional; an empty value means no esid attribute is
				// written.
				string esid  = doc1.SelectSingleNode ("//estwu/info/@esid")==null? "":doc1.SelectSingleNode ("//estwu/info/@esid").Value;

				node1 = null;
				// The last update whose uname matches wins; one match is enough to refuse
				// installation.
				foreach (XmlNode update in doc2.SelectNodes ("//estools/updates/update"))
					if (update.Attributes["uname"]!=null && update.Attributes["uname"].Value==uname) node1 = update;
				if(node1!=null) {
					MessageBox.Show ("You already have this update installed.\nIf you want to reinstall it, you have to temove it first.","TormeVia Tools",
							 MessageBoxButtons.OK,MessageBoxIcon.Warning);

					return;
				}

				node1 = doc2.CreateElement ("update");
				doc2.SelectSingleNode ("//estools/updates").AppendChild (node1);

				XmlAttribute attr = doc2.CreateAttribute ("name");
				attr.Value = fname;
				node1.Attributes.Append (attr);

				attr = doc2.CreateAttribute ("uname");
				attr.Value = uname;
				node1.Attributes.Append (attr);

				if(esid!="") {
					attr = doc2.CreateAttribute ("esid");
					node1.Attributes.Append (attr);
					attr.Value = esid;
				}


				XmlNodeList nodes1 = doc1.SelectNodes ("//estwu/settings/options");
				if (nodes1 != null && nodes1.Count>0) {
					// Option pages go into the dir marked dyn='yes'; a settings file without it
					// makes the append below throw.
					XmlNode nodesx = doc2.SelectSingleNode ("//estools/options/dir[@dyn='yes']");
					

					node2 = doc2.CreateElement (uname);
					doc2.SelectSingleNode ("//estools/userdata").AppendChild (node2);
					foreach (XmlNode attribute in doc1.SelectSingleNode ("//estwu/settings/options/values").Attributes){
						attr = doc2.CreateAttribute (attribute.Name);
						attr.Value = attribute.Value;
						node2.Attributes.Append (attr);
					}
				
				
				
					foreach(XmlNode node in doc1.SelectNodes ("//estwu/settings/options/page")) {
						XmlNode childnode = doc2.CreateElement ("page");
						nodesx.AppendChild (childnode);
						attr = doc2.CreateAttribute ("name");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["name"].Value;

						attr = doc2.CreateAttribute ("class");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["class"].Value;
					
						attr = doc2.CreateAttribute ("assembly");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["assembly"].Value;
					
						attr = doc2.CreateAttribute ("uname");
						childnode.Attributes.Append (attr);
						attr.Value = uname;

						attr = doc2.CreateAttribute ("settings");
						childnode.Attributes.Append (attr);
						// The settings attribute is an XPath to the userdata element named after
						// uname.
						attr.Value = "//estools/userdata/"+uname;
					}

				}

				XmlNode nodes = doc2.SelectSingleNode ("//estools/styles");
				foreach(XmlNode node in doc1.SelectNodes ("//estwu/settings/style")){
					XmlNode childnode = doc2.CreateElement ("style");
					nodes.AppendChild (childnode);
					attr = doc2.CreateAttribute ("directory");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["directory"].Value;
				
					attr = doc2.CreateAttribute ("type");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["type"].Value;
				

					attr = doc2.CreateAttribute ("runtype");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["runtype"].Value;
				

					attr = doc2.CreateAttribute ("run");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["run"].Value;
					if(node.Attributes["class"]!=null) {
						attr = doc2.CreateAttribute ("class");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["class"].Value;
					}
				

					attr = doc2.CreateAttribute ("name");
					childnode.Attributes.Append (attr);
					attr.Value = fname;
				

					attr = doc2.CreateAttribute ("uname");
					childnode.Attributes.Append (attr);
					attr.Value = uname;
					attr.Value = uname;
				}

				foreach(XmlNode file in doc1.SelectNodes ("//estwu/file")) {
					node2 = doc2.CreateElement ("file");
					// Each unpacked file is listed under the update entry.
					node1.AppendChild (node2);
					node2.InnerText = file.Attributes["out"].Value;
				

					string target = ResolveOutputPath (Application.StartupPath, file.Attributes["out"].Value);
					string p = target;
					// Removes the file name and its separator, leaving the folder to create;
					// "C:\App\sub\a.dll" gives "C:\App\sub".
					p=p.Substring (0,p.Length - Path.GetFileName (p).Length -1);
					Directory.CreateDirectory (p);
				

					byte[] b = System.Convert.FromBase64String (file.InnerText);
					FileStream fs = File.Create (target);
					fs.Write (b,0,b.Length);
					fs.Close ();
				
				}

				// Settings are written only after every file is unpacked, so any exception leaves
				// settings.xml unchanged, though files written before the failure stay on disk.
				doc2.Save (Application.StartupPath+"\\settings.xml");

				MessageBox.Show ("Installation of '"+fname+"' was sucesfull.","TormeVia Tools",
						 MessageBoxButtons.OK,MessageBoxIcon.Information);
			} catch(Exception e){
				MessageBox.Show (e.ToString (),"Error while updating");
			}
		}

		/// <summary>
		/// Returns the absolute path of relative under baseDir, or throws IOException when it
		/// resolves outside; "..\x.dll" from the program folder is refused.
		/// </summary>
		private static string ResolveOutputPath (string baseDir, string relative)
		{
			string root = Path.GetFullPath (baseDir);
			// The trailing separator keeps a sibling such as "C:\AppX" from passing the prefix
			// test against "C:\App".
			if (!root.EndsWith (Path.DirectorySeparatorChar.ToString ()))
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath (Path.Combine (root, relative));
			// The comparison ignores case, as Windows paths do.
			if (!full.StartsWith (root, StringComparison.OrdinalIgnoreCase))
				throw new IOException ("The file '"+relative+"' lies outside the program folder.");
			return full;
		}
	}
}
