// Part of the stand-in for the Visual Studio IDE (see Host.cs): the code model of a C# file, built
// from its syntax with Roslyn. Only C# is modelled; the code models of other languages cannot be had
// here, and asking for one throws NotImplementedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevEnv
{
	public static class CodeModel
	{
		public static object FileCodeModel(string szFile)
		{
			Auto fcm = new Auto(typeof(FileCodeModel));
			// The file is read from disk, so unsaved editor text is not seen, unlike Visual
			// Studio's FileCodeModel. Each call parses the file again and builds a new tree of
			// elements.
			CompilationUnitSyntax unit = CSharpSyntaxTree.ParseText(File.ReadAllText(szFile)).GetCompilationUnitRoot();
			fcm.Values["CodeElements"] = Elements(unit.Members, "", true);
			return fcm.Proxy;
		}

		static object Elements(IEnumerable<MemberDeclarationSyntax> members, string szParent, bool bTopLevel, bool bPublic = false)
		{
			List<object> list = new List<object>();
			foreach (MemberDeclarationSyntax m in members)
				list.AddRange(Element(m, szParent, bTopLevel ? vsCMAccess.vsCMAccessProject : bPublic ? vsCMAccess.vsCMAccessPublic : vsCMAccess.vsCMAccessPrivate));
			return Host.Collection(typeof(CodeElements), list);
		}

		static Auto New(vsCMElement kind, string szName, string szParent, SyntaxNode node, SyntaxTokenList mods, vsCMAccess def, params Type[] types)
		{
			Auto el = new Auto(typeof(CodeElement), types);
			el.Values["Kind"] = kind;
			el.Values["Name"] = szName;
			el.Values["FullName"] = szParent == "" ? szName : szParent + "." + szName;
			el.Values["Access"] = Access(mods, def);
			el.Values["DocComment"] = DocComment(node);
			return el;
		}

		static object TypeRef(string szType)
		{
			Auto t = new Auto(typeof(CodeTypeRef));
			t.Values["AsFullName"] = szType;
			return t.Proxy;
		}

		static object Parameters(ParameterListSyntax pars, string szParent)
		{
			List<object> list = new List<object>();
			foreach (ParameterSyntax p in pars.Parameters)
			{
				Auto el = New(vsCMElement.vsCMElementParameter, p.Identifier.Text, szParent, p, p.Modifiers, vsCMAccess.vsCMAccessPublic, typeof(CodeParameter));
				el.Values["Type"] = TypeRef(p.Type == null ? "" : p.Type.ToString());
				list.Add(el.Proxy);
			}
			return Host.Collection(typeof(CodeElements), list);
		}

		static IEnumerable<object> Element(MemberDeclarationSyntax m, string szParent, vsCMAccess def)
		{
			Auto el;
			if (m is BaseNamespaceDeclarationSyntax ns)
			{
				el = New(vsCMElement.vsCMElementNamespace, ns.Name.ToString(), szParent, ns, default(SyntaxTokenList), def, typeof(CodeNamespace));
				el.Values["Members"] = Elements(ns.Members, (string)el.Values["FullName"], true);
				yield return el.Proxy;
			}
			else if (m is TypeDeclarationSyntax td && !(m is RecordDeclarationSyntax))
			{
				vsCMElement kind = m is StructDeclarationSyntax ? vsCMElement.vsCMElementStruct : m is InterfaceDeclarationSyntax ? vsCMElement.vsCMElementInterface : vsCMElement.vsCMElementClass;
				Type type = m is StructDeclarationSyntax ? typeof(CodeStruct) : m is InterfaceDeclarationSyntax ? typeof(CodeInterface) : typeof(CodeClass);
				el = New(kind, td.Identifier.Text, szParent, td, td.Modifiers, def, type);
				List<object> bases = new List<object>();
				if (td.BaseList != null)
					foreach (BaseTypeSyntax b in td.BaseList.Types)
					{
						Auto bt = new Auto(typeof(CodeElement));
						bt.Values["Name"] = b.Type.ToString();
						bases.Add(bt.Proxy);
					}
				// Each base is a bare element with only Name set. Reading FullName or any other
				// member that Visual Studio's base CodeClass or CodeInterface objects carry throws
				// NotImplementedException here.
				el.Values["Bases"] = Host.Collection(typeof(CodeElements), bases);
				el.Values["Members"] = Elements(td.Members, (string)el.Values["FullName"], false, kind == vsCMElement.vsCMElementInterface);
				yield return el.Proxy;
			}
			else if (m is EnumDeclarationSyntax ed)
			{
				el = New(vsCMElement.vsCMElementEnum, ed.Identifier.Text, szParent, ed, ed.Modifiers, def, typeof(CodeEnum));
				string szEnum = (string)el.Values["FullName"];
				List<object> list = new List<object>();
				foreach (EnumMemberDeclarationSyntax em in ed.Members)
				{
					Auto v = New(vsCMElement.vsCMElementVariable, em.Identifier.Text, szEnum, em, em.Modifiers, vsCMAccess.vsCMAccessPublic, typeof(CodeVariable));
					v.Values["Type"] = TypeRef(szEnum);
					list.Add(v.Proxy);
				}
				el.Values["Members"] = Host.Collection(typeof(CodeElements), list);
				yield return el.Proxy;
			}
			else if (m is DelegateDeclarationSyntax dd)
			{
				el = New(vsCMElement.vsCMElementDelegate, dd.Identifier.Text, szParent, dd, dd.Modifiers, def, typeof(CodeDelegate));
				el.Values["Type"] = TypeRef(dd.ReturnType.ToString());
				el.Values["Parameters"] = Parameters(dd.ParameterList, (string)el.Values["FullName"]);
				yield return el.Proxy;
			}
			else if (m is MethodDeclarationSyntax || m is ConstructorDeclarationSyntax)
			{
				BaseMethodDeclarationSyntax md = (BaseMethodDeclarationSyntax)m;
				string szName = m is MethodDeclarationSyntax mds ? mds.Identifier.Text : ((ConstructorDeclarationSyntax)m).Identifier.Text;
				el = New(vsCMElement.vsCMElementFunction, szName, szParent, md, md.Modifiers, def, typeof(CodeFunction));
				el.Values["Type"] = TypeRef(m is MethodDeclarationSyntax mr ? mr.ReturnType.ToString() : "void");
				el.Values["Parameters"] = Parameters(md.ParameterList, (string)el.Values["FullName"]);
				yield return el.Proxy;
			}
			else if (m is BaseFieldDeclarationSyntax fd)
			{
				bool bEvent = m is EventFieldDeclarationSyntax;
				foreach (VariableDeclaratorSyntax v in fd.Declaration.Variables)
				{
					el = bEvent ? New(vsCMElement.vsCMElementEvent, v.Identifier.Text, szParent, fd, fd.Modifiers, def, typeof(CodeVariable))
						: New(vsCMElement.vsCMElementVariable, v.Identifier.Text, szParent, fd, fd.Modifiers, def, typeof(CodeVariable));
					el.Values["Type"] = TypeRef(fd.Declaration.Type.ToString());
					yield return el.Proxy;
				}
			}
			else if (m is EventDeclarationSyntax evd)
			{
				el = New(vsCMElement.vsCMElementEvent, evd.Identifier.Text, szParent, evd, evd.Modifiers, def, typeof(CodeVariable));
				el.Values["Type"] = TypeRef(evd.Type.ToString());
				yield return el.Proxy;
			}
			else if (m is PropertyDeclarationSyntax pd)
			{
				el = New(vsCMElement.vsCMElementProperty, pd.Identifier.Text, szParent, pd, pd.Modifiers, def, typeof(CodeProperty));
				el.Values["Type"] = TypeRef(pd.Type.ToString());
				bool bGet = pd.ExpressionBody != null, bSet = false;
				if (pd.AccessorList != null)
					foreach (AccessorDeclarationSyntax acc in pd.AccessorList.Accessors)
					{
						bGet |= acc.Keyword.IsKind(SyntaxKind.GetKeyword);
						bSet |= acc.Keyword.IsKind(SyntaxKind.SetKeyword) || acc.Keyword.IsKind(SyntaxKind.InitKeyword);
					}
				// Getter and Setter are empty proxies, so any member read on them throws, unlike
				// Visual Studio, which gives a full CodeFunction.
				el.Values["Getter"] = bGet ? new Auto(typeof(CodeFunction)).Proxy : null;
				el.Values["Setter"] = bSet ? new Auto(typeof(CodeFunction)).Proxy : null;
				yield return el.Proxy;
			}
		}

		static vsCMAccess Access(SyntaxTokenList mods, vsCMAccess def)
		{
			bool bProt = mods.Any(SyntaxKind.ProtectedKeyword), bInt = mods.Any(SyntaxKind.InternalKeyword);
			if (mods.Any(SyntaxKind.PublicKeyword)) return vsCMAccess.vsCMAccessPublic;
			if (bProt && bInt) return vsCMAccess.vsCMAccessProjectOrProtected;
			if (bProt) return vsCMAccess.vsCMAccessProtected;
			if (bInt) return vsCMAccess.vsCMAccessProject;
			if (mods.Any(SyntaxKind.PrivateKeyword)) return vsCMAccess.vsCMAccessPrivate;
			return def;
		}

		/// <summary>The /// text without its slashes inside &lt;doc&gt;, as Visual Studio gives it; "" where there is none.</summary>
		static string DocComment(SyntaxNode node)
		{
			string szText = "";
			foreach (SyntaxTrivia tr in node.GetLeadingTrivia())
			{
				if (!tr.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia)) continue;
				foreach (string szLine in tr.ToFullString().Split('\n'))
				{
					string sz = szLine.Trim();
					if (sz.StartsWith("///")) szText += sz.Substring(3).Trim() + "\r\n";
				}
			}
			return szText == "" ? "" : "<doc>\r\n" + szText + "</doc>";
		}
	}
}
