/*
 * Command-line install helper. With /i, it silently registers a native DLL through regsvr32 and
 * registers a managed assembly for COM. With /u, it runs an uninstall script under wscript,
 * unregisters the assembly, then unregisters the native DLL. Both DLLs are read from the parent of
 * the executable's folder, and the script from the executable's own folder. Failures are reported
 * in message boxes, not through an exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SetupUtil
{
  public class MainCls
  {
    [STAThread]
    static void Main(string[] args)
    {
      // if no argument specified just exit
      if (args.Length == 0) return;
      // Strips the last folder name and its separator, e.g. "C:\App\bin" minus "bin" (3
      // characters) and 1 more gives "C:\App".
      string szPath = Application.StartupPath.Substring(0, Application.StartupPath.Length - Path.GetFileName(Application.StartupPath).Length - 1);
      if (args[0] == "/i")    // installation
      {
        try
        {
          Execute(
            "regsvr32.exe", // name of the command file
            String.Format("\"{0}\" /s", szPath + "\\vsusercontrolhost.dll") // specify arguments...
          );

          RegistrationServices objRegistrationServices = new RegistrationServices();
          Assembly objAssemblyToRegister = Assembly.LoadFile(szPath + "\\" + "tormevia.tools.dll");
          // SetCodeBase records the DLL's file location for COM, so clients can load it from this
          // folder.
          bool boolResult = objRegistrationServices.RegisterAssembly(objAssemblyToRegister,
            AssemblyRegistrationFlags.SetCodeBase);

          if (boolResult == false)
          {
            throw new Exception("Register Assembly failed");
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show("Error during installation:\n" +
            ex.GetType().Name + "\n" + ex.Message, "TormeVia Tools.Net",
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      else if (args[0] == "/u")     // un-installation
      {
        try
        {
          Execute(
            "wscript",
            String.Format("\"{0}\"", Application.StartupPath + "\\uninstall.js") // specify arguments...
          );

          RegistrationServices objRegistrationServices = new RegistrationServices();
          Assembly objUnRegisterAssembly = Assembly.LoadFile(szPath + "\\" + "tormevia.tools.dll");
          bool boolResult = objRegistrationServices.UnregisterAssembly(objUnRegisterAssembly);

          if (boolResult == false)
          {
            throw new Exception("Register Assembly failed");
          }

          // The native DLL is unregistered last, reversing the install order.
          Execute(
            "regsvr32.exe",
            String.Format("/u \"{0}\" /s", szPath + "\\vsusercontrolhost.dll") // specify arguments...
          );
        }
        catch (Exception ex)
        {
          MessageBox.Show("Error during uninstallation:\n" +
            ex.GetType().Name + "\n" + ex.Message, "TormeVia Tools.Net",
            MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    static void Execute(string szFile, string szArgs)
    {
      // EXECUTE SOMETHING

      Process p;
      p = new Process();

      p.StartInfo.FileName = szFile;
      p.StartInfo.CreateNoWindow = true;
      p.StartInfo.UseShellExecute = false;
      p.StartInfo.Arguments = szArgs;
      p.StartInfo.RedirectStandardError = true;
      p.StartInfo.RedirectStandardInput = true;
      p.StartInfo.RedirectStandardOutput = true;
      Application.DoEvents();
      // Output is redirected, so no console window appears and the text can be read back below.
      p.Start();

      string szTemp;
      // Any text on either stream is shown under the title "Error", including normal output.
      szTemp = p.StandardError.ReadToEnd();
      if (szTemp != "")
      {
        MessageBox.Show("File:"+szFile+"\nArgs:"+szArgs+"\n\n"+szTemp, "Error");
      }
      szTemp = p.StandardOutput.ReadToEnd();
      if (szTemp != "")
      {
        MessageBox.Show("File:" + szFile + "\nArgs:" + szArgs + "\n\n" + szTemp, "Error");

      }
      // Waits only after both streams are read to the end; the exit code is not checked.
      p.WaitForExit();
    }
  }
}
