using System;
using System.Runtime.InteropServices;

namespace TormeVia.Tools
{
	/// <summary>
	/// The mouse state that FlatIcoButton paints.
	/// </summary>
	[ComVisible(false)]
	public enum ButtonState
	{
		None,
		MouseOver,
		MouseDown
	}
}
