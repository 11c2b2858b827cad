/*
 * Reads or bumps the assembly version of each project in a Visual Studio solution and records the
 * numbers under a build element of an XML document. Run only reads the version attribute from each
 * project's assembly-info file. Inc raises the build number, rewrites that file and then records
 * the new numbers. GetVersionInfo hands its parsed parts back through shared fields, so each
 * caller copies them into XML before the next project overwrites them. An exception for one
 * project is shown in a message box and the loop goes on with the next.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;
using Extensibility;
using EnvDTE;

namespace TormeVia.Tools
{
	[ComVisible(false)]
	public class BuildCount
	{
	/// <summary>
	/// Searches depth first through project items and their nested items, and returns an open
	/// reader on the first existing file whose name, in any case, starts with "assemblyinfo."; the
	/// caller must close it, and null means none was found.
	/// </summary>
	private StreamReader FindAssemblyInfo (ProjectItems itms)
	{
		if (itms == null)
			return null;
		foreach (ProjectItem itm in itms)
		{
			// Items that are not files on disk, such as folders, fail this check, but their
			// children are still searched below.
			if (File.Exists(itm.get_FileNames(1)))
			{
				String fileName = Path.GetFileName(itm.get_FileNames(1));
				if (fileName.ToLower().StartsWith("assemblyinfo."))
					return new StreamReader(itm.get_FileNames(1));
			}
			StreamReader result = FindAssemblyInfo(itm.ProjectItems);
			if (result != null)
				return result;
		}
		return null;
	}

	/// <summary>
	/// Uses the same search as FindAssemblyInfo but returns the path, because IncVersion must
	/// replace the file rather than only read it.
	/// </summary>
	private String FindAssemblyInfoFile (ProjectItems itms)
	{
		if (itms == null)
			return null;
		foreach (ProjectItem itm in itms)
		{
			if (File.Exists(itm.get_FileNames(1)))
			{
				String fileName = Path.GetFileName(itm.get_FileNames(1));
				if (fileName.ToLower().StartsWith("assemblyinfo."))
					return itm.get_FileNames(1);
			}
			String result = FindAssemblyInfoFile(itm.ProjectItems);
			if (result != null)
				return result;
		}
		return null;
	}

	private _DTE appMain;
	/// <summary>
	/// The four fields below are filled by GetVersionInfo and read by Inc and Run; a revision of -1
	/// means none and is written as "*".
	/// </summary>
	private int	major;
	private int	minor;
	private int	build;
	private int	revision;

	/// <summary>
	/// Counts the dots to choose how many parts to parse, and parses each part on its own with a
	/// fallback of major 1, minor 0, build 0 and revision -1. For example, "1.0.*" has two dots, so
	/// major is 1, minor is 0, and "*" fails to parse, giving build 0 and revision -1. With more
	/// than three dots no field changes, so the values of the previous call remain.
	/// </summary>
	private void GetVersionInfo (String szVer)
	{
		int dots = 0;
		foreach (char c in szVer)
			if (c == '.')
				dots++;
		switch (dots)
		{
		case 0:
			try
			{	
				major = int.Parse(szVer);
			}
			catch
			{
				major = 1;
			}
			minor = 0;
			build = 0;
			revision = -1;
			break;
		case 1:
			try
			{	
				major = int.Parse(szVer.Substring(0,szVer.IndexOf('.')));
				// Drops the first part and its dot, so the next step parses what follows.
				szVer = szVer.Substring(szVer.IndexOf('.')+1, szVer.Length-(szVer.IndexOf('.')+1));
			}
			catch
			{
				major = 1;
			}
			try
			{	
				minor = int.Parse(szVer);
			}
			catch
			{
				minor = 0;
			}
			build = 0;
			revision = -1;
			break;
		case 2:
			try
			{	
				major = int.Parse(szVer.Substring(0,szVer.IndexOf('.')));
				szVer = szVer.Substring(szVer.IndexOf('.')+1, szVer.Length-(szVer.IndexOf('.')+1));
			}
			catch
			{
				major = 1;
			}
			try
			{	
				minor = int.Parse(szVer.Substring(0,szVer.IndexOf('.')));
				szVer = szVer.Substring(szVer.IndexOf('.')+1, szVer.Length-(szVer.IndexOf('.')+1));
			}
			catch
			{
				minor = 0;
			}
			try
			{	
				build = int.Parse(szVer);
			}
			catch
			{
				build = 0;
			}
			revision = -1;
			break;
		case 3:
			try
			{	
				major = int.Parse(szVer.Substring(0,szVer.IndexOf('.')));
				szVer = szVer.Substring(szVer.IndexOf('.')+1, szVer.Length-(szVer.IndexOf('.')+1));
			}
			catch
			{
				major = 1;
			}
			try
			{	
				minor = int.Parse(szVer.Substring(0,szVer.IndexOf('.')));
				szVer = szVer.Substring(szVer.IndexOf('.')+1, szVer.Length-(szVer.IndexOf('.')+1));
			}
			catch
			{
				minor = 0;
			}
			try
			{	
				build = int.Parse(szVer.Substring(0,szVer.IndexOf('.')));
				szVer = szVer.Substring(szVer.IndexOf('.')+1, szVer.Length-(szVer.IndexOf('.')+1));
			}
			catch
			{
				build = 0;
			}
			try
			{	
				revision = int.Parse(szVer);
			}
			catch
			{
				revision = -1;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns the text between the first two quotes after the attribute name on the first matching
	/// line, or null. Unlike IncVersion, it does not join following lines. C++ project files
	/// (.vcproj) spell out the full attribute name.
	/// </summary>
	private String	GetVersion (Project proj)
	{
		StreamReader aiFile = FindAssemblyInfo(proj.ProjectItems);
		if (aiFile == null)
			return null;
		String	line;
		string VersionAttribute = "AssemblyVersion";
		if (proj.FullName.EndsWith(".vcproj"))
			VersionAttribute = "AssemblyVersionAttribute";
		while ((line = aiFile.ReadLine()) != null)
		{
			// A commented line, such as the template's example "// [assembly: AssemblyVersion("1.0.*")]",
			// is not the attribute.
			if (line.IndexOf(VersionAttribute) > 0 && !line.TrimStart().StartsWith("//") && !line.TrimStart().StartsWith("'"))
			{
				int start = line.IndexOf ('"', line.IndexOf (VersionAttribute));
				int end = line.IndexOf ('"', start+1);
				aiFile.Close();
				return line.Substring(start+1, end-start-1);
			}
		}
		aiFile.Close();
		return null;
	}

	private String	IncVersion (Project proj)
	{
		String filePath = FindAssemblyInfoFile(proj.ProjectItems);
		// No assembly-info file, or one without the attribute, yields null, so Inc records the
		// project as 0.0.0.0.
		if (!File.Exists(filePath))
			return null;
		String	line;
		String	version = null;
		string VersionAttribute = "AssemblyVersion";
		if (proj.FullName.EndsWith(".vcproj"))
			VersionAttribute = "AssemblyVersionAttribute";
		StreamReader aiFile = new StreamReader(filePath);
		StreamWriter newAiFile;
		try
		{
			// The reader is closed before rethrowing, so the source file is not left open.
			newAiFile = new StreamWriter(filePath + "_n");
		}
		catch
		{
			aiFile.Close();
			throw;
		}
		if (aiFile == null || newAiFile == null)
			return null;
		try
		{
			while ((line = aiFile.ReadLine()) != null)
			{
				// IndexOf must be greater than zero, so an attribute name at column 0 is never
				// matched; the attribute must follow something such as "[assembly: ". Commented
				// lines are copied as they are.
				if (line.IndexOf(VersionAttribute) > 0 && !line.TrimStart().StartsWith("//") && !line.TrimStart().StartsWith("'"))
				{
					int start;
					int end;
					do
					{
						start = line.IndexOf ('"', line.IndexOf (VersionAttribute));
						end = line.IndexOf ('"', start+1);
						// If the closing quote is not on this line, the next line is joined with
						// "\n" and the search repeats until a quote after start is found. With no
						// closing quote before the end of the file, the file is left as it was.
						if (end <= start)
						{
							String next = aiFile.ReadLine();
							if (next == null)
								throw new FormatException("No closing quote after " + VersionAttribute + " in " + filePath);
							line += "\n"+next;
						}
					} while (end <= start);
					version = line.Substring(start+1, end-start-1);
					GetVersionInfo(version);
					// Parsed values go back into the text in full four-part form, so a three-part
					// version gains a "*" revision.
					build++;
					line = line.Substring(0, start+1) + major.ToString() + "." + minor.ToString() + "." + build.ToString() + 
						"." + (revision == -1 ? "*" : revision.ToString()) + line.Substring(end, line.Length-end);
				}
				newAiFile.WriteLine(line);
			}
		}
		finally
		{
			aiFile.Close();
			newAiFile.Close();
		}
		// These steps run only when the whole file has been copied; if an exception leaves the
		// loop, the original file stays as it was.
		File.Delete (filePath);
		File.Move (filePath+"_n", filePath);
		return version;
	}

	/// <summary>
	/// Replaces the contents and attributes of the build node with one project element per project,
	/// each holding the incremented numbers.
	/// </summary>
	public void	Inc (_DTE app, XmlDocument doc)
	{
		// The XPath finds a build element under any solution element; if there is none, a new one
		// is added to the document's root element.
		XmlNode buildNode = doc.SelectSingleNode("//solution/build");
		if (buildNode == null)
			buildNode = doc.DocumentElement.AppendChild(doc.CreateElement("build"));
		buildNode.RemoveAll();
		appMain = app;
		foreach (Project proj in app.Solution)
		{
			try
			{
				XmlNode buildProj = doc.CreateElement("project");
				XmlAttribute projName = doc.CreateAttribute("name");
				projName.Value = proj.Name;
				buildProj.Attributes.Append(projName);
				// When this succeeds, the shared fields hold the numbers as they were written back
				// to the file.
				String version = IncVersion (proj);
				if (version == null)
				{
					major = 0;
					minor = 0;
					build = 0;
					revision = 0;
				}
				XmlAttribute majorAttr = doc.CreateAttribute("major");
				buildProj.Attributes.Append(majorAttr);
				majorAttr.Value = major.ToString();
				XmlAttribute minorAttr = doc.CreateAttribute("minor");
				buildProj.Attributes.Append(minorAttr);
				minorAttr.Value = minor.ToString();
				XmlAttribute buildAttr = doc.CreateAttribute("build");
				buildProj.Attributes.Append(buildAttr);
				buildAttr.Value = build.ToString();
				XmlAttribute revisionAttr = doc.CreateAttribute("revision");
				buildProj.Attributes.Append(revisionAttr);
				revisionAttr.Value = (revision == -1 ? "*" : revision.ToString());
				// The element is added only after every attribute is set, so a project that throws
				// leaves no entry.
				buildNode.AppendChild (buildProj);
			}
			catch (Exception e)
			{
				MessageBox.Show("Exception "+e.GetType().Name+"while incrementing\nversion of project "+proj.Name+
					"\n\n"+e.ToString(),
					"TormeVia Tools", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
       }
	}

	/// <summary>
	/// Records each project's current version without changing any file, and advances the add-in's
	/// progress display as it goes.
	/// </summary>
	public void	Run (_DTE app, XmlDocument doc)
	{
		XmlNode buildNode = doc.SelectSingleNode("//solution/build");
		if (buildNode == null)
			buildNode = doc.DocumentElement.AppendChild(doc.CreateElement("build"));
		buildNode.RemoveAll();
		appMain = app;
		foreach (Project proj in app.Solution)
		{
			if (Connect.Progress != null)
				Connect.Progress.ProgressAction = "BuildCounter: "+proj.Name;
			try
			{
				XmlNode buildProj = doc.CreateElement("project");
				// The element is added before reading, so a project that throws still appears,
				// with only its name.
				buildNode.AppendChild(buildProj);
				XmlAttribute projName = doc.CreateAttribute("name");
				projName.Value = proj.Name;
				buildProj.Attributes.Append(projName);
				String version = GetVersion (proj);
				if (version == null)
				{
					// A project without a readable version is recorded as 1.0.0.*.
					major = 1;
					minor = 0;
					build = 0;
					revision = -1;
				}
				else
                {
					GetVersionInfo(version);
                }
				XmlAttribute majorAttr = doc.CreateAttribute("major");
				buildProj.Attributes.Append(majorAttr);
				majorAttr.Value = major.ToString();
				XmlAttribute minorAttr = doc.CreateAttribute("minor");
				buildProj.Attributes.Append(minorAttr);
				minorAttr.Value = minor.ToString();
				XmlAttribute buildAttr = doc.CreateAttribute("build");
				buildProj.Attributes.Append(buildAttr);
				buildAttr.Value = build.ToString();
				XmlAttribute revisionAttr = doc.CreateAttribute("revision");
				buildProj.Attributes.Append(revisionAttr);
				revisionAttr.Value = (revision == -1 ? "*" : revision.ToString());
			}
			catch (Exception e)
			{
				MessageBox.Show("Exception "+e.GetType().Name+"while reading\nversion of project "+proj.Name+
					"\n\n"+e.ToString(),
					"TormeVia Tools", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// This runs after the try block, so the progress advances for failed projects as well.
			if (Connect.Progress != null)
				Connect.Progress.ProgressValue++;
        }
	}
	}
}
