/*
 * Walks every project of the open solution through the automation model and writes line statistics
 * for each file into an XML document. Run must come first: it stores the target document and the
 * file-type table that the private methods read, clears the lines element and adds a project
 * element per project. Each project's items are visited recursively. A file whose name ends with a
 * configured extension gets a file element, and the counter picked by the entry's kind reads it
 * line by line to fill six attributes: source, blank, comment, total, mixed and size.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using EnvDTE;

namespace TormeVia.Tools {
  /// <summary>
  /// Counts file lines of projects.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LineCounter {

    /// <summary>
    /// Classifies each line of a C-style source file as blank, source, comment or mixed, where
    /// mixed means code and comment share the line. It tracks string literals so comment markers
    /// inside them are ignored, and carries an open block comment across lines in bSec. The loop
    /// stops one character early so every check may read szLine[i+1], and the final character is
    /// checked after the loop. Example: "x = 1; // set" sets bMix at 'x', then meets "//" with bMix
    /// true, so the line counts as mixed and adds one to both source and comment.
    /// </summary>
    private void CountCppLines(string szFile, XmlAttribute aSiz, XmlAttribute aSrc,
      XmlAttribute aBlk, XmlAttribute aCom, XmlAttribute aTot, XmlAttribute aMix) {

      // Total and blank both start at 1 and each line read adds one to total, so a file read as 3
      // lines reports a total of 4.
      int nTot = 1, nSrc = 0, nCom = 0, nMix = 0;
      int nBlk = 1;

      // file size
      StreamReader sr = new StreamReader(szFile);
      // The size is the byte length of the underlying stream, not a count of characters.
      aSiz.Value = sr.BaseStream.Length.ToString();

      string szLine;
      // bApo is true inside a string literal, and bMix once a non-whitespace character has been
      // seen on the line. bSec is true while a block comment is open and is kept across lines.
      // bSecEnd is true when a block comment closed on this line.
      bool bApo = false, bMix = false, bSec = false, bSecEnd = false;

      while ((szLine = sr.ReadLine()) != null) {

        // no multi-line comment close sequence
        bSecEnd = false;
        bMix = false;
        bApo = false;

        for (int i = 0; i < szLine.Length-1; i++) {

          // multi-line comment
          if (bSec) {
            // The '/' of "*/" is skipped, so it is not taken for code.
            if (szLine[i] == '*' && szLine[i+1] == '/') {
              bSec = false; bSecEnd = true; i++;
            }
            continue;
          }

          // Every quote toggles bApo. The check below flips it once more at a backslash followed
          // by a quote, so the quote's own toggle on the next index restores it: in "a\"b" the
          // string stays open until the last quote.
          if (szLine[i] == '\"') bApo = !bApo;

          // escaped quote
          if (bApo && szLine[i] == '\\' && szLine[i+1] == '\"')
            bApo = !bApo;

          // check only between strings
          if (!bApo && szLine[i] == '/' && szLine[i+1] == '/') {
            // A "//" after code makes the line mixed, and with only whitespace before it the line
            // is pure comment. The rest of the line is not scanned.
            if (bMix) {
              nMix ++; goto endline;
            } else {
              nCom ++; goto endline;
            }
          }

          // check only between strings
          if (!bApo && szLine[i] == '/' && szLine[i+1] == '*') {
            // The block stays open for the following lines unless its "*/" stands later on this
            // line. The current line is classified right away and jumps to endline.
            bSec = szLine.IndexOf("*/", i+2) < 0;
            if (bMix) {
              nMix ++; goto endline;
            } else {
              nCom ++; goto endline;
            }
          }

          // is char tab or space
          if (szLine[i] != ' ' && szLine[i] != '\t')
            bMix = true;
        }

        // line ends inside a multi-line comment
        if (bSec) { nCom ++; goto endline; }

        // The last character was skipped by the loop, so a line like "}" of length 1 becomes
        // source only through this check. The '/' of a closing "*/" at the end is not code.
        if (szLine.Length != 0 && !(bSecEnd && szLine.EndsWith("*/")) &&
          szLine[szLine.Length-1] != ' ' && szLine[szLine.Length-1] != '\t')
          bMix = true;

        // comments + source
        if (bSecEnd) {
          if (bMix) { nMix ++; goto endline; }
          else { nCom ++; goto endline; }
        }

        // only source
        if (bMix) { nSrc ++; goto endline; }

        // only blank
        nBlk ++;

        // Every path reaches this label, so each line adds exactly one to total.
        endline:
        nTot ++;
      }
      sr.Close();

      // Mixed lines go into both source and comment, so source + comment + blank exceeds total by
      // exactly the mixed count.
      aSrc.Value = (nSrc + nMix).ToString();
      aTot.Value = nTot.ToString();
      aBlk.Value = nBlk.ToString();
      aCom.Value = (nCom + nMix).ToString();
      aMix.Value = nMix.ToString();
    }

    /// <summary>
    /// Counts every line holding a non-whitespace character as comment and the rest as blank, while
    /// source and mixed are always 0. Blank is raised first and taken back when a visible character
    /// is found, so "  \t" stays blank while " a" moves to comment.
    /// </summary>
    private void CountTxtLines(string szFile, XmlAttribute aSiz, XmlAttribute aSrc,
      XmlAttribute aBlk, XmlAttribute aCom, XmlAttribute aTot, XmlAttribute aMix) {

      int nTot = 1, nCom = 0;
      int nBlk = 1;

      // file size
      StreamReader sr = new StreamReader(szFile);
      aSiz.Value = sr.BaseStream.Length.ToString();

      string szLine;

      while ((szLine = sr.ReadLine()) != null) {
        nTot ++;

        // comments
        nBlk ++;
        foreach (char c in szLine) {
          if (c != ' ' && c != '\t') {
            nCom ++; nBlk--; break;
          }
        }
      }
      sr.Close();

      aSrc.Value = 0.ToString();
      aTot.Value = nTot.ToString();
      aBlk.Value = nBlk.ToString();
      aCom.Value = nCom.ToString();
      aMix.Value = 0.ToString();
    }

    /// <summary>
    /// Mirrors CountTxtLines. Only the attribute that receives the non-blank count differs, and
    /// comment and mixed are always 0.
    /// </summary>
    private void CountSrcLines(string szFile, XmlAttribute aSiz, XmlAttribute aSrc,
      XmlAttribute aBlk, XmlAttribute aCom, XmlAttribute aTot, XmlAttribute aMix) {

      // every non-blank line is counted source
      int nTot = 1, nCom = 0;
      int nBlk = 1;

      // file size
      StreamReader sr = new StreamReader(szFile);
      aSiz.Value = sr.BaseStream.Length.ToString();

      string szLine;

      while ((szLine = sr.ReadLine()) != null) {
        nTot ++;

        nBlk ++;
        foreach (char c in szLine) {
          if (c != ' ' && c != '\t') {
            nCom ++; nBlk--; break;
          }
        }
      }
      sr.Close();

      aSrc.Value = nCom.ToString();
      aTot.Value = nTot.ToString();
      aBlk.Value = nBlk.ToString();
      aCom.Value = 0.ToString();
      aMix.Value = 0.ToString();
    }

    /// <summary>
    /// Reports whether a Visual Basic comment starts at index: either an apostrophe, or "rem" in
    /// any letter case followed by a space or tab. When fewer than four characters remain,
    /// Substring throws and the catch leaves tmp empty, so only the apostrophe test can match.
    /// </summary>
    private bool VBComm(string sz, int index) {

      if (sz[index] == '\'')
        return true;

      string tmp = "";
      try {
        tmp = sz.Substring(index, 4);
      } catch {}

      if (tmp.ToLower() == "rem " || tmp.ToLower() == "rem\t")
        return true;

      return false;
    }

    /// <summary>
    /// Same classification as CountCppLines, but with no block comments and no escape handling. A
    /// doubled quote inside a VB string toggles bApo twice and leaves it unchanged. A comment after
    /// code makes the line mixed, and one at the start of the line makes it comment.
    /// </summary>
    private void CountVbLines(string szFile, XmlAttribute aSiz, XmlAttribute aSrc,
      XmlAttribute aBlk, XmlAttribute aCom, XmlAttribute aTot, XmlAttribute aMix) {

      int nTot = 1, nSrc = 0, nCom = 0, nMix = 0;
      int nBlk = 1;

      // file size
      StreamReader sr = new StreamReader(szFile);
      aSiz.Value = sr.BaseStream.Length.ToString();

      string szLine;
      bool bApo = false, bMix = false;

      while ((szLine = sr.ReadLine()) != null) {

        bMix = false;
        bApo = false;

        for (int i = 0; i < szLine.Length-1; i++) {

          // open or closed string
          if (szLine[i] == '\"') bApo = !bApo;

          // check only between strings
          if (!bApo && VBComm(szLine, i)) {
            if (bMix) {
              nMix ++; goto endline;
            } else {
              nCom ++; goto endline;
            }
          }

          // is char tab or space
          if (szLine[i] != ' ' && szLine[i] != '\t')
            bMix = true;
        }

        // The loop never reaches the last character, so it is checked here; a one-character line
        // such as "x" becomes source only through this test.
        if (szLine.Length != 0 &&
          szLine[szLine.Length-1] != ' ' && szLine[szLine.Length-1] != '\t')
          bMix = true;

        // only source
        if (bMix) { nSrc ++; goto endline; }

        // only blank
        nBlk ++;

        endline:
        nTot ++;
      }
      sr.Close();

      aSrc.Value = (nSrc + nMix).ToString();
      aTot.Value = nTot.ToString();
      aBlk.Value = nBlk.ToString();
      aCom.Value = (nCom + nMix).ToString();
      aMix.Value = nMix.ToString();
    }

    /// <summary>
    /// Classifies markup lines with "&lt;!--" ... "--&gt;" comments, which may span lines. Here
    /// bApo marks a mixed line and bMix marks text seen before any comment. bSecEnd marks a line
    /// that so far holds only comment, and bSec an open comment carried into the next line.
    /// Example: "&lt;!-- c --&gt; text" sets bSecEnd at "&lt;!--" and closes at "--&gt;", and then
    /// 't' turns bSecEnd into bApo, so the line is mixed.
    /// </summary>
    private void CountHtmlLines(string szFile, XmlAttribute aSiz, XmlAttribute aSrc,
      XmlAttribute aBlk, XmlAttribute aCom, XmlAttribute aTot, XmlAttribute aMix) {

      int nTot = 1, nSrc = 0, nCom = 0, nMix = 0;
      int nBlk = 1;

      // file size
      StreamReader sr = new StreamReader(szFile);
      aSiz.Value = sr.BaseStream.Length.ToString();

      string szLine;
      bool bApo = false, bMix = false, bSec = false, bSecEnd = false;

      while ((szLine = sr.ReadLine()) != null) {

        // no multi-line comment close sequence
        bApo = bMix = bSecEnd = false;

        // line starts inside a multi-line comment
        if (bSec) bSecEnd = true;

        // Reading i+2 and i+3 can run past the end near the last characters; the try blocks
        // swallow that IndexOutOfRangeException, so the marker simply does not match.
        for (int i = 0; i < szLine.Length-1; i++) {

          // multi-line comment
          if (bSec) {
            try {
              // The matched "-->" is skipped, so it is not taken for text.
              if (szLine[i] == '-' && szLine[i+1] == '-' && szLine[i+2] == '>') {
                bSec = false; i += 2;
              }
            } catch { }
          } else {
            try {
              if (szLine[i] == '<' && szLine[i+1] == '!' &&
                szLine[i+2] == '-' && szLine[i+3] == '-') {

                bSec = true;
                // Text before "<!--" makes the line mixed at once; otherwise the line stays
                // comment-only unless text follows the comment.
                if (bMix) bApo = true; else bSecEnd = true;
                continue;
              }
            } catch {}

            // is char tab or space
            if (szLine[i] != ' ' && szLine[i] != '\t') {
              if (bSecEnd) {
                // it was a mixer
                bSecEnd = false;
                bApo = true;
              } else {
                // it was code
                bMix = true;
              }
            }
          }
        }

        // This also fires for a closing "-->", but bMix is only consulted after the mixed and
        // comment checks, so "<!-- c -->" still counts as comment.
        if (szLine.Length != 0 &&
          szLine[szLine.Length-1] != ' ' && szLine[szLine.Length-1] != '\t')
          bMix = true;

        // comments + source
        if (bApo) {
          nMix ++; goto endline;
        }

        // only comments
        if (bSec || bSecEnd) {
          // A line lying inside an open comment, even an empty one, counts as comment here.
          nCom ++; goto endline;
        }

        // only source
        if (bMix) { nSrc ++; goto endline; }

        // only blank
        nBlk ++;

        endline:
        nTot ++;
      }
      sr.Close();

      aSrc.Value = (nSrc + nMix).ToString();
      aTot.Value = nTot.ToString();
      aBlk.Value = nBlk.ToString();
      aCom.Value = (nCom + nMix).ToString();
      aMix.Value = nMix.ToString();
    }

    /// <summary>
    /// Visits items depth first, handling sub-items before the item itself, so their file elements
    /// come before the parent's in the project element. Every file-type entry is tried without
    /// stopping, so the last entry whose ext ends the file name decides the kind.
    /// </summary>
    private void CountProjectLines(ProjectItems items, XmlNode ndProj) {
      foreach (ProjectItem pi in items) {

        if (pi.ProjectItems != null)
          CountProjectLines(pi.ProjectItems, ndProj);

        string type = "", name = "";
        foreach (XmlNode nd in ndFileTypes) {
          // Index 1 is the item's first file name, since this automation collection is 1-based.
          if (pi.get_FileNames(1).EndsWith(nd.Attributes["ext"].Value)) {
            type = nd.Attributes["type"].Value;
            name = nd.Attributes["name"].Value;
          }
        }

        if (type != "") {

          // The name attribute holds only the file name, without its folder.
          XmlNode nFile = docSolution.CreateElement("file");
          XmlAttribute na = docSolution.CreateAttribute("name");
          nFile.Attributes.Append(na);
          na.Value = Path.GetFileName(pi.get_FileNames(1));
          na = docSolution.CreateAttribute("type");
          nFile.Attributes.Append(na);
          // The attribute gets the entry's display name, while the local type only selects the
          // counter below.
          na.Value = name;
          ndProj.AppendChild(nFile);

          XmlAttribute aSrc = docSolution.CreateAttribute("source");
          XmlAttribute aBlk = docSolution.CreateAttribute("blank");
          XmlAttribute aMix = docSolution.CreateAttribute("mixed");
          XmlAttribute aCom = docSolution.CreateAttribute("comment");
          XmlAttribute aTot = docSolution.CreateAttribute("total");
          XmlAttribute aSiz = docSolution.CreateAttribute("size");

          // A kind not listed here leaves the six attributes with empty values, and they are still
          // appended.
          switch (type) {
            case "cpp":
              CountCppLines(pi.get_FileNames(1), aSiz,
                aSrc, aBlk, aCom, aTot, aMix); break;
            case "vb":
              CountVbLines(pi.get_FileNames(1), aSiz,
                aSrc, aBlk, aCom, aTot, aMix); break;
            case "xml":
              CountHtmlLines(pi.get_FileNames(1), aSiz,
                aSrc, aBlk, aCom, aTot, aMix); break;
            case "txt":
              CountTxtLines(pi.get_FileNames(1), aSiz,
                aSrc, aBlk, aCom, aTot, aMix); break;
            case "src":
              CountSrcLines(pi.get_FileNames(1), aSiz,
                aSrc, aBlk, aCom, aTot, aMix); break;
          }

          // Attributes are appended only after counting, in a fixed order. A counter that throws
          // leaves this file element without them and ends the project in Run's catch.
          nFile.Attributes.Append(aSrc);
          nFile.Attributes.Append(aBlk);
          nFile.Attributes.Append(aCom);
          nFile.Attributes.Append(aTot);
          nFile.Attributes.Append(aMix);
          nFile.Attributes.Append(aSiz);
        }
      }
    }

    /// <summary>
    /// Labels the project by its project-file extension, falling back to "Unknown type", and then
    /// counts its items.
    /// </summary>
    private void CountProjectLines(Project proj, XmlNode ndProj) {

      XmlAttribute a = docSolution.CreateAttribute("type");
      a.Value = "Unknown type";
      if (proj.FullName.EndsWith(".csproj")) a.Value = "C# Project";
      if (proj.FullName.EndsWith(".vbproj")) a.Value = "VB.Net Project";
      if (proj.FullName.EndsWith(".vjsproj")) a.Value = "J# Project";
      if (proj.FullName.EndsWith(".vcproj")) a.Value = "C++ Project";
      ndProj.Attributes.Append(a);

      CountProjectLines(proj.ProjectItems, ndProj);
    }

    private _DTE appMain;
    /// <summary>
    /// Target document for every created node; Run must set it before any counting method runs.
    /// </summary>
    private XmlDocument docSolution;
    /// <summary>
    /// The type elements from the settings document; each one needs ext, type and name attributes.
    /// </summary>
    private XmlNodeList ndFileTypes;
    private string szSlnPath;

    /// <summary>
    /// Rebuilds the lines element of doc for the current solution. RemoveAll drops the element's
    /// children and attributes, so earlier results do not mix with the new ones.
    /// </summary>
    public void Run(_DTE app, XmlDocument doc, XmlDocument docStg) {

      docSolution = doc;
      ndFileTypes = docStg.SelectNodes("//estools/filetypes/type");

      // if not existing, create a lines node
      XmlNode ndLines = doc.SelectSingleNode("//solution/lines");
      if (ndLines == null)
        doc.DocumentElement.AppendChild(ndLines = doc.CreateElement("lines"));

      ndLines.RemoveAll();

      appMain = app;

      szSlnPath = Path.GetDirectoryName(app.Solution.FullName);

      // go throug all project which are open in IDE
      foreach (Project proj in app.Solution) {
        Connect.Progress.ProgressAction = "LineCounter: " + proj.Name;
        try {
          // create project node
          XmlNode nProject = doc.CreateElement("project");
          ndLines.AppendChild(nProject);
          XmlAttribute na;
          na = doc.CreateAttribute("name");
          nProject.Attributes.Append(na);
          na.Value = proj.Name;

          CountProjectLines(proj, nProject);

        } catch (System.Exception ex) {
          // A failure in one project is reported and the loop goes on with the next one; that
          // project's element keeps whatever was added before the exception.
          MessageBox.Show("Exception " + ex.GetType().Name +
            "while reading\nversion of project " + proj.Name +
            "\n\n" + ex.ToString(), "TormeVia Tools",
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // Advanced once per project, also after a failure, so the value counts the projects
        // visited.
        Connect.Progress.ProgressValue ++;
      }
    }
  }
}
