// Stand-in for the VSUserControlHost ActiveX control, which hosts a .NET UserControl in a
// Visual Studio tool window. It is served nowhere; this assembly gives the add-in its interface
// and a plain WinForms control that the stand-in host (stubs/devenv) creates by its ProgId.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VSUserControlHostLib
{
	public interface IVSUserControlHostCtl
	{
		object HostUserControl(string Assembly, string Class);
	}

	[ProgId("VSUserControlHost.VSUserControlHostCtl")]
	public class VSUserControlHostCtl : UserControl, IVSUserControlHostCtl
	{
		/// <summary>
		/// Loads the assembly, creates the named UserControl and fills this control with it.
		/// </summary>
		public object HostUserControl(string Assembly, string Class)
		{
			Control ctrl = (Control)System.Reflection.Assembly.LoadFrom(Assembly).CreateInstance(Class);
			ctrl.Dock = DockStyle.Fill;
			Controls.Add(ctrl);
			return ctrl;
		}
	}
}
