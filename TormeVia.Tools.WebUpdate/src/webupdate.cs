/*
 * Installs an update package, whose path comes as the first command-line argument, into the
 * settings.xml file beside the executable. It reads the package's name, uname and optional esid,
 * and stops with a warning if an update with the same uname is already recorded. Otherwise it adds
 * an update record, copies option values into a userdata element named after uname, and registers
 * option pages and styles. Each base64 file is then decoded to a path kept inside the program
 * folder. settings.xml is saved only after every file is written, and any exception is shown in a
 * message box.
 */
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
				XmlNode     nodeUpdate,nodeEntry;
				XmlDocument docPkg = new XmlDocument ();
				XmlDocument docStg = new XmlDocument ();
				// With a null XmlResolver, Load does not fetch external DTDs or entities
				// referenced by either document.
				docPkg.XmlResolver = null;
				docStg.XmlResolver = null;

				docStg.Load (Application.StartupPath+"\\settings.xml");
				docPkg.Load (args[0]);
				string fname = docPkg.SelectSingleNode ("//estwu/info/@name").Value;
				string uname = docPkg.SelectSingleNode ("//estwu/info/@uname").Value;
				// esid is optional: a missing attribute becomes an empty string, and then no esid
				// attribute is written below.
				string esid  = docPkg.SelectSingleNode ("//estwu/info/@esid")==null? "":docPkg.SelectSingleNode ("//estwu/info/@esid").Value;

				nodeUpdate = null;
				// Only uname is compared, so any record with the same uname aborts the install,
				// whatever its name.
				foreach (XmlNode update in docStg.SelectNodes ("//estools/updates/update"))
					if (update.Attributes["uname"]!=null && update.Attributes["uname"].Value==uname) nodeUpdate = update;
				if(nodeUpdate!=null) {
					MessageBox.Show ("You already have this update installed.\nIf you want to reinstall it, you have to temove it first.","TormeVia Tools",
							 MessageBoxButtons.OK,MessageBoxIcon.Warning);

					// Nothing has been changed yet, and settings.xml is not saved on this path.
					return;
				}

				// The record exists only in memory until the Save call near the end.
				nodeUpdate = docStg.CreateElement ("update");
				docStg.SelectSingleNode ("//estools/updates").AppendChild (nodeUpdate);

				XmlAttribute attr = docStg.CreateAttribute ("name");
				attr.Value = fname;
				nodeUpdate.Attributes.Append (attr);

				attr = docStg.CreateAttribute ("uname");
				attr.Value = uname;
				nodeUpdate.Attributes.Append (attr);

				if(esid!="") {
					attr = docStg.CreateAttribute ("esid");
					nodeUpdate.Attributes.Append (attr);
					attr.Value = esid;
				}


				XmlNodeList nodesOptions = docPkg.SelectNodes ("//estwu/settings/options");
				if (nodesOptions != null && nodesOptions.Count>0) {
					// Pages are appended to this node below, so if no dir with dyn='yes' exists,
					// the first page throws into the catch before anything is saved.
					XmlNode nodeDyn = docStg.SelectSingleNode ("//estools/options/dir[@dyn='yes']");
					

					// The element is named by uname itself, so uname must be a valid XML name or
					// CreateElement throws.
					nodeEntry = docStg.CreateElement (uname);
					docStg.SelectSingleNode ("//estools/userdata").AppendChild (nodeEntry);
					// Every attribute on the package's values element is copied as-is as the
					// stored user settings.
					foreach (XmlNode attribute in docPkg.SelectSingleNode ("//estwu/settings/options/values").Attributes){
						attr = docStg.CreateAttribute (attribute.Name);
						attr.Value = attribute.Value;
						nodeEntry.Attributes.Append (attr);
					}
				
				
				
					foreach(XmlNode node in docPkg.SelectNodes ("//estwu/settings/options/page")) {
						XmlNode childnode = docStg.CreateElement ("page");
						nodeDyn.AppendChild (childnode);
						attr = docStg.CreateAttribute ("name");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["name"].Value;

						attr = docStg.CreateAttribute ("class");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["class"].Value;
					
						attr = docStg.CreateAttribute ("assembly");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["assembly"].Value;
					
						attr = docStg.CreateAttribute ("uname");
						childnode.Attributes.Append (attr);
						attr.Value = uname;

						attr = docStg.CreateAttribute ("settings");
						childnode.Attributes.Append (attr);
						// Holds an XPath to the userdata element created above; for example, uname
						// "foo" gives //estools/userdata/foo.
						attr.Value = "//estools/userdata/"+uname;
					}

				}

				XmlNode nodeStyles = docStg.SelectSingleNode ("//estools/styles");
				foreach(XmlNode node in docPkg.SelectNodes ("//estwu/settings/style")){
					XmlNode childnode = docStg.CreateElement ("style");
					nodeStyles.AppendChild (childnode);
					attr = docStg.CreateAttribute ("directory");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["directory"].Value;
				
					attr = docStg.CreateAttribute ("type");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["type"].Value;
				

					attr = docStg.CreateAttribute ("runtype");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["runtype"].Value;
				

					attr = docStg.CreateAttribute ("run");
					childnode.Attributes.Append (attr);
					attr.Value = node.Attributes["run"].Value;
					// class is the only optional attribute here; a missing directory, type,
					// runtype or run throws NullReferenceException.
					if(node.Attributes["class"]!=null) {
						attr = docStg.CreateAttribute ("class");
						childnode.Attributes.Append (attr);
						attr.Value = node.Attributes["class"].Value;
					}
				

					attr = docStg.CreateAttribute ("name");
					childnode.Attributes.Append (attr);
					attr.Value = fname;
				

					attr = docStg.CreateAttribute ("uname");
					childnode.Attributes.Append (attr);
					attr.Value = uname;
				}

				foreach(XmlNode file in docPkg.SelectNodes ("//estwu/file")) {
					nodeEntry = docStg.CreateElement ("file");
					nodeUpdate.AppendChild (nodeEntry);
					// The update record keeps the out path as written in the package, not the
					// resolved one.
					nodeEntry.InnerText = file.Attributes["out"].Value;
				

					string target = ResolveOutputPath (Application.StartupPath, file.Attributes["out"].Value);
					// Removes the file name and its separator; for example, C:\App\sub\a.dll loses
					// "a.dll" (5 chars) plus 1, giving C:\App\sub.
					string szDir=target.Substring (0,target.Length - Path.GetFileName (target).Length -1);
					Directory.CreateDirectory (szDir);
				

					// The element's text is the file's content in base64, which is written
					// unchanged.
					byte[] b = System.Convert.FromBase64String (file.InnerText);
					FileStream fs = File.Create (target);
					fs.Write (b,0,b.Length);
					fs.Close ();
				
				}

				// If an exception happens earlier, settings.xml keeps its old content, but files
				// already written stay on disk.
				docStg.Save (Application.StartupPath+"\\settings.xml");

				MessageBox.Show ("Installation of '"+fname+"' was sucesfull.","TormeVia Tools",
						 MessageBoxButtons.OK,MessageBoxIcon.Information);
			} catch(Exception e){
				// Any failure shows the full exception text, including the stack trace.
				MessageBox.Show (e.ToString (),"Error while updating");
			}
		}

		/// <summary>
		/// Combines a relative path with the base folder and throws if the result falls outside
		/// that folder.
		/// </summary>
		private static string ResolveOutputPath (string baseDir, string relative)
		{
			string root = Path.GetFullPath (baseDir);
			// The trailing separator makes the prefix test match whole folder names, so C:\App\
			// does not match C:\Apps\x.
			if (!root.EndsWith (Path.DirectorySeparatorChar.ToString ()))
				root += Path.DirectorySeparatorChar;
			// GetFullPath collapses "..", so "..\x" resolves to the parent folder and then fails
			// the check below; an absolute relative replaces root in Combine and is checked the
			// same way.
			string full = Path.GetFullPath (Path.Combine (root, relative));
			// The comparison ignores case, as Windows paths do.
			if (!full.StartsWith (root, StringComparison.OrdinalIgnoreCase))
				throw new IOException ("The file '"+relative+"' lies outside the program folder.");
			return full;
		}
	}
}
