/*
 * Builds a compiled help file from a solution XML document. Generate creates a fresh temp folder,
 * opens the contents file, runs XSLT stylesheets to produce HTML pages, copies images, writes the
 * help project file, runs the external compiler on it and copies the result to the output folder.
 * The report type selects the pages: summary produces every section, and any other matching type
 * produces only its own. The transform helpers depend on folder fields that Generate sets first,
 * and the TOC helper writes into the contents writer that Generate holds open.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Diagnostics;

namespace TormeVia.Tools
{
  public class ChmStyle
  {
    /// <summary>
    /// These are set at the start of Generate and read by both transform helpers, so those helpers
    /// work only during a Generate call.
    /// </summary>
    string szTemp, szAppDir;

    public ChmStyle()
    {
    }

    /// <summary>
    /// Loads the stylesheet as a document so that, when szVar is given, the first variable directly
    /// under the stylesheet root gets szVar as its text before compiling. This lets one lines or
    /// structure stylesheet render either the whole solution or one named project. The output
    /// writer is closed even when the transform throws.
    /// </summary>
    void DoXslTransform(XmlDocument docIn, string szOut, string szXslt, string szVar)
    {
      XslTransform xsl = new XslTransform();
      XmlDocument docXslt = new XmlDocument();
      docXslt.Load(szXslt);
      if (szVar != null)
      {
        docXslt.SelectSingleNode("//*[local-name()='stylesheet']/*[local-name()='variable']").InnerText = szVar;
      }
      xsl.Load(docXslt);
      XmlTextWriter xw = new XmlTextWriter(szOut, System.Text.Encoding.UTF8);
      try
      {
        xsl.Transform(docIn, null, xw);
      }
      finally
      {
        xw.Close();
      }
    }
    
    /// <summary>
    /// Appends one section's list entries to the contents writer. The writer is left open because
    /// Generate adds more sections and the closing tags after it.
    /// </summary>
    void DoXslTocTransform(XmlDocument docIn, string szType, StreamWriter swOut)
    {
      XslTransform xsl = new XslTransform();
      xsl.Load(szAppDir + @"\Styles\unv_DefaultChm\data\" + szType + "_toc.xslt");
      xsl.Transform(docIn, null, swOut);
    }

    public string Generate(XmlDocument docSln, string szOut, string szType, XmlDocument docStg)
    {
      StreamWriter sw = null;
      try
      {
        // This is the base folder for every stylesheet and image path below.
        szAppDir = docStg.SelectSingleNode("//estools/@appdir").Value;
        szTemp = Path.Combine(Path.GetTempPath(), "$chm_addin_temp$");
        int i = 0;
        // Picks the first numbered folder that does not yet exist; for example, if folders ending
        // in 0 and 1 exist, i ends at 2.
        for (; Directory.Exists(szTemp + i.ToString()); i++) { }
        szTemp += i.ToString();
        string szHtml = szType + "Solution.html";
        if (Directory.Exists(szTemp)) Directory.Delete(szTemp, true);
        Directory.CreateDirectory(szTemp);

      // create toc
      sw = new StreamWriter(szTemp + @"\toc.hhc");
      sw.WriteLine("<!DOCTYPE HTML PUBLIC \"-//IETF//DTD HTML//EN\">");
      sw.WriteLine("<HTML>\n<HEAD>");
      sw.WriteLine("<meta name=\"GENERATOR\" content=\"Microsoft&reg; HTML Help Workshop 4.1\">");
      sw.WriteLine("<!-- Sitemap 1.0 -->\n</HEAD><BODY>");
      sw.WriteLine("<OBJECT type=\"text/site properties\">");
      sw.WriteLine("  <param name=\"ImageType\" value=\"Folder\">");
      sw.WriteLine("</OBJECT>\n<UL>\n");

      // The order of these blocks sets the order of sections in the contents file. With summary,
      // all five run, and summary comes first.
      if (szType == "summary")
      {
        DoXslTransform(docSln, szTemp + @"\summarySolution.html", szAppDir + @"\Styles\unv_DefaultChm\data\summary.xslt", null);
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\summary.gif", szTemp + @"\summary.gif");
        DoXslTransform(docSln, szTemp + @"\commentsSolution.html", szAppDir + @"\Styles\unv_DefaultChm\data\comments.xslt", null);
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\comments.gif", szTemp + @"\comments.gif");
        DoXslTocTransform(docSln, "summary", sw);
      }

      if (szType == "history" || szType == "summary")
      {
        DoXslTransform(docSln, szTemp + @"\historySolution.html", szAppDir + @"\Styles\unv_DefaultChm\data\history.xslt", null);
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\history.gif", szTemp + @"\history.gif");
        DoXslTocTransform(docSln, "history", sw);
      }

      if (szType == "build" || szType == "summary")
      {
        DoXslTransform(docSln, szTemp + @"\buildSolution.html", szAppDir + @"\Styles\unv_DefaultChm\data\build.xslt", null);
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\build.gif", szTemp + @"\build.gif");
        DoXslTocTransform(docSln, "build", sw);
      }

      if (szType == "lines" || szType == "summary")
      {
        DoXslTransform(docSln, szTemp + @"\linesSolution.html", szAppDir + @"\Styles\unv_DefaultChm\data\lines.xslt", "Solution");
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\lines.gif", szTemp + @"\lines.gif");
        // One page per project name, named lines plus the name, so two projects with the same name
        // write to the same file and the last one written wins.
        foreach (XmlNode nd in docSln.SelectNodes("//lines/project/@name"))
        {
          DoXslTransform(docSln, szTemp + @"\lines" + nd.Value + ".html", szAppDir + @"\Styles\unv_DefaultChm\data\lines.xslt", nd.Value);
        }
        DoXslTocTransform(docSln, "lines", sw);
      }

      if (szType == "structure" || szType == "summary")
      {
        DoXslTransform(docSln, szTemp + @"\structureSolution.html", szAppDir + @"\Styles\unv_DefaultChm\data\structure_sln.xslt", null);
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\structure.gif", szTemp + @"\structure.gif");
        File.Copy(szAppDir + @"\Styles\unv_DefaultChm\data\redirect.html", szTemp + @"\redirect.html");
        foreach (XmlNode nd in docSln.SelectNodes("//structure/project/@name"))
        {
          DoXslTransform(docSln, szTemp + @"\structure" + nd.Value + ".html", szAppDir + @"\Styles\unv_DefaultChm\data\structure.xslt", nd.Value);
        }
        DoXslTocTransform(docSln, "structure", sw);
      }

        sw.WriteLine("</UL>\n</BODY></HTML>");
        sw.Close();

      // create project
      sw = new StreamWriter(szTemp + @"\" + szType + ".hhp");
      sw.WriteLine("[OPTIONS]");
      sw.WriteLine("Compatibility=1.1 or later");
      sw.WriteLine("Compiled file={0}.chm", szType);
      sw.WriteLine("Contents file=toc.hhc");
      sw.WriteLine("Default Window=main");
      // The opening page is the type's own Solution page; for example, build gives
      // buildSolution.html, which the matching transform above writes.
      sw.WriteLine("Default topic={0}", szHtml);
      sw.WriteLine("Display compile progress=No");
      sw.WriteLine("Full-text search=Yes");
      sw.WriteLine("Language=0x409 English (United States)");
      sw.WriteLine("");
      sw.WriteLine("[WINDOWS]");
      XmlNode ndName = docSln.SelectSingleNode("//solution/@name");
      // The window title is the solution's name, or an empty string when that attribute is
      // missing.
      sw.WriteLine("main=\"{0}\",\"toc.hhc\",,\"{1}\",,,,,,0x42520,,0x302c,[0,0,1600,1200],0x1000000,,,,,,0\n", ndName != null ? ndName.Value : "", szHtml, "");
      sw.WriteLine("[FILES]");

        // do files
        foreach(string sz in Directory.GetFiles(szTemp))
        {
          // Lists every file in the temp folder except the project file itself, which covers the
          // contents file, HTML pages and images.
          if (Path.GetExtension(sz) == ".hhp") continue;
          sw.WriteLine(Path.GetFileName(sz));
        }
        sw.WriteLine("");
        sw.WriteLine("[INFOTYPES]");
        sw.Close();

        // compile in help workshop
        Process prHHC = new Process();
        // The compiler path comes from the hhc attribute in the add-in's user data inside the
        // settings document. A missing node makes Value throw, and the catch below reports it.
        prHHC.StartInfo.FileName = docStg.SelectSingleNode("//estools/userdata/TormeVia.Tools.Styles.ChmAddin/@hhc").Value;
        prHHC.StartInfo.CreateNoWindow = true;
        prHHC.StartInfo.UseShellExecute = false;
        prHHC.StartInfo.Arguments = "\"" + szTemp + "\\" + szType + ".hhp\"";
        prHHC.StartInfo.RedirectStandardError = true;
        prHHC.StartInfo.RedirectStandardInput = true;
        prHHC.StartInfo.RedirectStandardOutput = true;
        // Lets the window handle pending messages before waiting on the compiler blocks this
        // thread.
        Application.DoEvents();
        prHHC.Start();
        // Both redirected streams are drained before waiting, standard error in the background
        // while standard output is read to the end, so the compiler cannot block on a full pipe.
        prHHC.BeginErrorReadLine();
        prHHC.StandardOutput.ReadToEnd();
        prHHC.WaitForExit();

        // move it to where we want
        File.Copy(szTemp + @"\" + szType + ".chm", szOut + @"\" + szType + ".chm", true);
        Directory.Delete(szTemp, true);
        if (MessageBox.Show("Would you like to open generated documentation ?", "TormeVia Tools", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
        {
          Process.Start(szOut + @"\" + szType + ".chm");
        }
      }
      catch (Exception ee)
      {
        // The writer still open and the temp folder go with the failed run.
        if (sw != null) sw.Close();
        if (Directory.Exists(szTemp)) Directory.Delete(szTemp, true);
        MessageBox.Show("Generating of chm failed:\n" + ee.ToString(), "TormeVia Tools", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      // Results and failures are reported only through message boxes, and the return value is
      // always null.
      return null;
    }

    /// <summary>
    /// Wraps the given settings node in a new settings panel that is already filled from it.
    /// </summary>
    public UserControl GetSettings(XmlNode ndStg)
    {
      ChmSettings set = new ChmSettings();
      set.NodeData = ndStg;
      set.LoadSettings();
      return set;
    }
  }
}
