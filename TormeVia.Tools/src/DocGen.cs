using System;
using System.Xml;
using System.Windows.Forms;
using EnvDTE;

namespace TormeVia.Tools
{
	/// <summary>
	/// DocGen creates documentation from a Visual Studio.NET (any language) project.
	/// This is the main program that queries the VS.NET automation objects and
	/// generates an XML document containing all the information for an object browser.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class DocGen
	{
		/// <summary>
		/// Automation root given to the constructor; Solution.Projects is read from it in Generate.
		/// </summary>
		private EnvDTE._DTE appObj;
		/// <summary>
		/// Output document; all nodes are created from it and written into its structure element.
		/// </summary>
		private XmlDocument docSln;
		/// <summary>
		/// Language key of the project being walked: "cs", "vb", "jsl" or "mc".
		/// </summary>
		private string szLang;

		/// <summary>
		/// Creates and initializes a DocGen object.
		/// </summary>
		/// <param name="app">Atomation object of our add-in.</param>
		/// <param name="doc">Unparsed documentation.</param>
		public DocGen(EnvDTE._DTE app,XmlDocument doc)
		{
			appObj=app;
			docSln=doc;
		}

		/// <summary>
		/// Extracts summary elements from the documentation text.
		/// </summary>
		/// <param name="szComment">Documentation text.</param>
		/// <param name="szXPath">XPath query to get the summary element.</param>
		/// <returns>The contents of the summary element.</returns>
		private string ParseXmlComment(string szComment,string szXPath)
		{
			XmlDocument doc=null;
			return ParseXmlComment(szComment,szXPath,out doc);
		}

		/// <summary>
		/// This overload also returns the parsed document, so returns and param elements can be
		/// read from it without parsing the comment again.
		/// </summary>
		private string ParseXmlComment(string szComment,string szXPath,out XmlDocument docXml)
		{
			docXml=null;
			string szComplete="";
			// VB comments are never parsed, so every query for a VB member yields "" and docXml
			// stays null.
			if(szLang!="vb")
			{
				try
				{
					XmlDocument doc=new XmlDocument();
					// With no resolver, DTDs and external entities in a comment are not fetched.
					doc.XmlResolver=null;
					// docXml is handed out before LoadXml, so a failed load still returns an empty
					// document, and later queries on it give "".
					docXml=doc;
					szComplete=szComment;
					if(szLang=="mc")
					{
						// This MASSIVE HAACK atrempts to make C++ comments resemble C# (surrounded by <doc>)
						// by removing "/" itself (not //, i.e. the opening "/" of a closing tag).
						string szClean="";
						// The first and last characters are checked apart from the loop because
						// the loop tests the characters before and after the current one.
						if(szComplete[0]!='/') szClean+=szComplete[0];
						for(int i=1;i<szComplete.Length-1;i++)
						{
							// Keep a '/' only when it follows '<' or comes before '>'. That keeps
							// closing tags like "</summary>" and self-closing tags like "<see/>",
							// and drops every other slash, such as the "///" comment markers. So
							// "/// <summary>Hi</summary>" becomes " <summary>Hi</summary>".
							if(szComplete[i]!='/' || szComplete[i-1]=='<' || szComplete[i+1]=='>')
							{
								szClean+=szComplete[i];
							}
						}
						// The last character is likewise added apart from the loop, unless it is a
						// slash.
						if(szComplete[szComplete.Length-1]!='/') szClean+=szComplete[szComplete.Length-1];
						// Wrapping in <doc> lets the same "//doc/summary" style queries work for
						// C++ as for the other languages.
						szComplete="<doc>"+szClean+"</doc>";
					}
					doc.LoadXml(szComplete);
					// SelectSingleNode returns null when the element is absent. The
					// NullReferenceException that follows lands in the catch below, so a missing
					// or malformed comment gives "".
					return doc.SelectSingleNode(szXPath).InnerText;
				}
				catch
				{
				}
			}
			return "";
		}

		/// <summary>
		/// Extracts summary elements from the documentation text.
		/// </summary>
		/// <param name="docXml">Documentation XML document.</param>
		/// <param name="szXPath">XPath query to get the summary element.</param>
		/// <returns>The contents of the summary element.</returns>
		private string ParseXmlComment(XmlDocument docXml,string szXPath)
		{
			try
			{
				// docXml is null for VB, or when no comment was parsed. The null or a missing node
				// is caught, giving "".
				return docXml.SelectSingleNode(szXPath).InnerText;
			}
			catch
			{
			}
			return "";
		}

		/// <summary>
		/// Generates documentation for a class.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as functions, variables and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocClass(XmlNode nd,CodeClass el)
		{
			XmlNode ndEl=docSln.CreateElement("class");
			XmlAttribute attr;
			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("fullname");
			attr.Value=el.FullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			// The enum name loses its prefix, e.g. vsCMAccessPublic becomes "Public".
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);
			string szBases="";
			if(el.Bases != null && el.Bases.Count>0)
			{
				// EnvDTE collections are 1-based. Only the first base is recorded.
				szBases=el.Bases.Item(1).Name;
			}
			attr=docSln.CreateAttribute("bases");
			attr.Value=szBases;
			ndEl.Attributes.Append(attr);

			// Traverse the tree from the parent element up to generate a fully qualified
			// name of this element. Finally, append it to parent element.
			XmlNode cur=nd;
			// When the parent is a type and not the project, the name is prefixed with the
			// parent's name and the node is appended to the grandparent. So nested types sit
			// beside their container: Inner inside Outer is stored as "Outer.Inner" next to Outer.
			// Only one level is climbed.
			if(cur.Name != "project")
			{
				ndEl.Attributes["name"].Value=cur.Attributes["name"].Value+"."+ndEl.Attributes["name"].Value;
				cur=cur.ParentNode;
			}
			cur.AppendChild(ndEl);

			// Generate documentation for members of this class.
			DocCodeElements(el.Members,ndEl,null);
		}

		/// <summary>
		/// Generates documentation for a structure.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as functions, variables and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocStruct(XmlNode nd,CodeStruct el)
		{
			XmlNode ndEl=docSln.CreateElement("struct");
			XmlAttribute attr;
			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("fullname");
			attr.Value=el.FullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);
			string szBases="";
			if(el.Bases != null && el.Bases.Count>0)
			{
				szBases=el.Bases.Item(1).Name;
			}
			attr=docSln.CreateAttribute("bases");
			attr.Value=szBases;
			ndEl.Attributes.Append(attr);

			// Traverse the tree from the parent element up to generate a fully qualified
			// name of this element. Finally, append it to parent element.
			XmlNode cur=nd;
			// Same flattening of nested types as in DocClass: a struct inside a type is named
			// "Parent.Name" and placed beside its parent.
			if(cur.Name != "project")
			{
				ndEl.Attributes["name"].Value=cur.Attributes["name"].Value+"."+ndEl.Attributes["name"].Value;
				cur=cur.ParentNode;
			}
			cur.AppendChild(ndEl);

			// Generate documentation for members of this class.
			DocCodeElements(el.Members,ndEl,null);
		}

		/// <summary>
		/// Generates documentation for a interface.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as functions, variables and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocInterface(XmlNode nd,CodeInterface el)
		{
			XmlNode ndEl=docSln.CreateElement("interface");
			XmlAttribute attr;
			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("fullname");
			attr.Value=el.FullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);
			string szBases="";
			if(el.Bases != null && el.Bases.Count>0)
			{
				szBases=el.Bases.Item(1).Name;
			}
			attr=docSln.CreateAttribute("bases");
			attr.Value=szBases;
			ndEl.Attributes.Append(attr);

			// Traverse the tree from the parent element up to generate a fully qualified
			// name of this element. Finally, append it to parent element.
			XmlNode cur=nd;
			// Same flattening as in DocClass, here for interfaces nested in a type.
			if(cur.Name != "project")
			{
				ndEl.Attributes["name"].Value=cur.Attributes["name"].Value+"."+ndEl.Attributes["name"].Value;
				cur=cur.ParentNode;
			}
			cur.AppendChild(ndEl);

			// Generate documentation for members of this class.
			DocCodeElements(el.Members,ndEl,null);
		}

		/// <summary>
		/// Generates documentation for a delegate.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as functions, variables and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocDelegate(XmlNode nd,CodeDelegate el)
		{
			XmlNode ndEl=docSln.CreateElement("delegate");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("doc");
			XmlDocument docXml; // store parsed XML too
			// docXml is kept so the returns and param elements come from this same comment.
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary",out docXml);
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("return");
			attr.Value=ParseXmlComment(docXml,"//doc/returns");
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("fullname");
			attr.Value=el.FullName;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("rettype");
			attr.Value=el.Type.AsFullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("shortrettype");
			// The short type is the text after the last dot, e.g. "System.String" gives "String".
			// With no dot, LastIndexOf gives -1 and the whole name is kept.
			attr.Value=el.Type.AsFullName.Substring(el.Type.AsFullName.LastIndexOf('.')+1);
			ndEl.Attributes.Append(attr);
			// Generate documentation for members of this class.
			DocCodeElements(el.Parameters,ndEl,docXml);

			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for an enumeration.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as functions, variables and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocEnum(XmlNode nd,CodeEnum el)
		{
			XmlNode ndEl=docSln.CreateElement("enum");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("fullname");
			attr.Value=el.FullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);

			// Generate documentation for members of this class.
			DocCodeElements(el.Members,ndEl,null);

			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for a function.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as classes, variables and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocFunction(XmlNode nd,CodeFunction el)
		{
			XmlNode ndEl=docSln.CreateElement("function");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("doc");
			XmlDocument docXml; // store parsed XML too
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary",out docXml);
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("return");
			attr.Value=ParseXmlComment(docXml,"//doc/returns");
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("fullname");
			attr.Value=el.FullName;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("rettype");
			attr.Value=el.Type.AsFullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("shortrettype");
			attr.Value=el.Type.AsFullName.Substring(el.Type.AsFullName.LastIndexOf('.')+1);
			ndEl.Attributes.Append(attr);
			// Generate documentation for members of this class.
			DocCodeElements(el.Parameters,ndEl,docXml);

			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for a variable.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as classes, functions and properties.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocVariable(XmlNode nd,CodeVariable el)
		{
			XmlNode ndEl=docSln.CreateElement("variable");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("type");
			attr.Value=el.Type.AsFullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("shorttype");
			attr.Value=el.Type.AsFullName.Substring(el.Type.AsFullName.LastIndexOf('.')+1);
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);
			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for a property.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as classes, functions and variables.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocProperty(XmlNode nd,CodeProperty el)
		{
			XmlNode ndEl=docSln.CreateElement("property");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("type");
			attr.Value=el.Type.AsFullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("shorttype");
			attr.Value=el.Type.AsFullName.Substring(el.Type.AsFullName.LastIndexOf('.')+1);
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);
			string szGetSet="";
			// Any exception while reading Getter just leaves "get" out, so the property is still
			// recorded. The result is "get/set", "get", "set" or "".
			try
			{
				if(el.Getter!=null) szGetSet="get";
			}
			catch
			{
			}
			try
			{
				if(el.Setter!=null)
				{
					// The separator is added only when "get" is already there.
					if(szGetSet!="") szGetSet+="/";
					szGetSet+="set";
				}
			}
			catch
			{
			}
			attr=docSln.CreateAttribute("getset");
			attr.Value=szGetSet;
			ndEl.Attributes.Append(attr);
			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for a parameter.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as classes, functions and variables.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocParameter(XmlNode nd,CodeParameter el,XmlDocument docXml)
		{
			XmlNode ndEl=docSln.CreateElement("parameter");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("type");
			attr.Value=el.Type.AsFullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("shorttype");
			attr.Value=el.Type.AsFullName.Substring(el.Type.AsFullName.LastIndexOf('.')+1);
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			// This selects the param element whose name attribute equals the parameter name. It
			// gives "" when docXml is null or there is no match.
			attr.Value=ParseXmlComment(docXml,"//doc/param[@name='"+el.Name+"']");
			ndEl.Attributes.Append(attr);
			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for an event.
		/// </summary>
		/// <remarks>
		/// This is one of the basic items, on the same level as classes, functions and variables.
		/// </remarks>
		/// <param name="nd">Parent XML node.</param>
		/// <param name="el">CodeElement described by this XmlNode.</param>
		private void DocEvent(XmlNode nd,CodeVariable el)
		{
			XmlNode ndEl=docSln.CreateElement("event");
			XmlAttribute attr;

			attr=docSln.CreateAttribute("name");
			attr.Value=el.Name;
			ndEl.Attributes.Append(attr);

			attr=docSln.CreateAttribute("type");
			attr.Value=el.Type.AsFullName;
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("shorttype");
			attr.Value=el.Type.AsFullName.Substring(el.Type.AsFullName.LastIndexOf('.')+1);
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("doc");
			attr.Value=ParseXmlComment(el.DocComment,"//doc/summary");
			ndEl.Attributes.Append(attr);
			attr=docSln.CreateAttribute("access");
			attr.Value=el.Access.ToString().Replace("vsCMAccess","");
			ndEl.Attributes.Append(attr);
			nd.AppendChild(ndEl);
		}

		/// <summary>
		/// Generates documentation for a list of code elements.
		/// </summary>
		/// <param name="elements">Code elements collection to be described.</param>
		/// <param name="nd">Parent XML node.</param>
		private void DocCodeElements(CodeElements elements,XmlNode ndEl,XmlDocument xmlDoc)
		{
			// Iterate through all elements we got and process them indivually
			// by calling the appropriate Doc routine.
			foreach(CodeElement el in elements)
			{
				// Namespaces get no node of their own; their members go straight into the current
				// parent, normally the project.
				if(el.Kind==vsCMElement.vsCMElementNamespace)
				{
					CodeNamespace ns=(CodeNamespace)el;
					// Documentation for namespace elements (e.g. its members)
					// is reported on the parent node - just the project itself.
					DocCodeElements(ns.Members,ndEl,null);
				}
				else if(el.Kind==vsCMElement.vsCMElementClass)
				{
					DocClass(ndEl,(CodeClass)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementFunction)
				{
					DocFunction(ndEl,(CodeFunction)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementVariable)
				{
					DocVariable(ndEl,(CodeVariable)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementProperty)
				{
					DocProperty(ndEl,(CodeProperty)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementParameter)
				{
					// xmlDoc is non-null only when this walk covers a function's or delegate's
					// parameters; elsewhere null is passed.
					DocParameter(ndEl,(CodeParameter)el,xmlDoc);
				}
				else if(el.Kind==vsCMElement.vsCMElementDelegate)
				{
					DocDelegate(ndEl,(CodeDelegate)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementStruct)
				{
					DocStruct(ndEl,(CodeStruct)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementEnum)
				{
					DocEnum(ndEl,(CodeEnum)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementEvent)
				{
					DocEvent(ndEl,(CodeVariable)el);
				}
				else if(el.Kind==vsCMElement.vsCMElementInterface)
				{
					DocInterface(ndEl,(CodeInterface)el);
				}
			}
		}

		/// <summary>
		/// Iterates recursively through project items and preceeds with file code models.
		/// </summary>
		/// <param name="projItems">Project items to iterate through.</param>
		/// <param name="ndEl">Parent XML node.</param>
		/// <param name="szExt">File extension (language) of files.</param>
		private void DocProjectFiles(ProjectItems projItems,XmlNode ndEl,string szExt)
		{
			// szLang is a field read by ParseXmlComment during the walk, so it must be set before
			// any DocCodeElements call for this project.
			szLang=szExt;
			// Project items are 1-based, hence 1 to Count inclusive.
			for(int i=1;i<=projItems.Count;i++)
			{
				ProjectItem projItem=projItems.Item(i);
				// For a folder which is not a CodeModel itself,
				// go into recursion to get all files, too.
				if(projItem.ProjectItems!=null)
				{
					DocProjectFiles(projItem.ProjectItems,ndEl,szExt);
				}
				// Handle all files whose extension is szExt
				if(projItem.Name.EndsWith("."+szExt))
				{
					// Files that match the extension are read through their own code model; others
					// are skipped.
					FileCodeModel fcm=projItem.FileCodeModel;
					DocCodeElements(fcm.CodeElements,ndEl,null);
				}
			}
		}

		/// <summary>
		/// Generates documentation for a given project.
		/// </summary>
		/// <param name="proj">Project to document.</param>
		/// <param name="ndProj">XML node where the documentation should be inserted.</param>
		private void DocProject(Project proj,XmlNode ndProj)
		{
			// For C# projects, run through all project items to get the individual files.
			// For each file, get the FileCodeModel and continue with DocCodeElements.
			if(proj.FullName.EndsWith(".csproj"))
			{
				DocProjectFiles(proj.ProjectItems,ndProj,"cs");
			}
			if(proj.FullName.EndsWith(".vbproj"))
			{
				DocProjectFiles(proj.ProjectItems,ndProj,"vb");
			}
			if(proj.FullName.EndsWith(".vjsproj"))
			{
				DocProjectFiles(proj.ProjectItems,ndProj,"jsl");
			}
			if(proj.FullName.EndsWith(".vcproj"))
			{
				// C++ projects use the project-wide code model instead of walking files, so szLang
				// is set here directly, not by DocProjectFiles.
				szLang="mc";
				DocCodeElements(proj.CodeModel.CodeElements,ndProj,null);
			}
		}

		/// <summary>
		/// This is the main program that queries the VS.NET automation objects and
		/// generates an XML document containing all the information for an object browser.
		///
		/// Generates documentation for all projects in current solution.
		/// </summary>
		public void Generate()
		{
			// Each documenation fragment will be placed at the "structure" element
			// of the documentation. It should be removed first.
			XmlNode ndSln=docSln.SelectSingleNode("//solution/structure");
			// The structure element is created under the document root when missing, so a later
			// run finds it.
			if(ndSln==null)
			{
				// if doc.xml does not contain a <structure></structure> section,
				// we can simply add it
				ndSln=docSln.DocumentElement.AppendChild(docSln.CreateElement("structure"));
			}
			// RemoveAll clears children and attributes, so repeated runs do not stack old project
			// nodes.
			ndSln.RemoveAll();

			// Walk through all projects of the solution. This commands
			// only works when a solution is opened with at least one project.
			foreach(EnvDTE.Project proj in appObj.Solution.Projects)
			{
				// Create an absolute minimum of error detection and reporting
				// just to make building a library of documentation (which can
				// be quite difficult sometimes) a little bit less painful.
				Connect.Progress.ProgressAction="DocGen: "+proj.Name;
				try
				{
					XmlNode ndProj=docSln.CreateElement("project");
					XmlAttribute attr;
					attr=docSln.CreateAttribute("name");
					attr.Value=proj.Name;
					ndProj.Attributes.Append(attr);
					// The project node is attached before it is filled. If DocProject throws,
					// whatever was recorded up to the failure stays in the output.
					ndSln.AppendChild(ndProj);
					DocProject(proj,ndProj);
				}
				catch(Exception ex)
				{
					// A failure is shown for this project only, and the loop goes on with the
					// next.
					MessageBox.Show("Exception "+ex.GetType().Name+" while generating\ndocumentation for project "+proj.Name+"\n\n"+ex.ToString(),"TormeVia Tools",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
				// Progress advances for every project, whether or not it failed.
				Connect.Progress.ProgressValue++;
			}
		}
	}
}
