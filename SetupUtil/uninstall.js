// Run by SetupUtil /u through Windows Script Host: removes from Visual Studio the named commands
// that the add-in adds, through Visual Studio's automation object.
var names = ["CmdEditProps", "CmdLineCnt", "CmdBuildCnt", "CmdDocGen", "CmdVerHist",
	"CmdReminder", "CmdVerHistS", "CmdSummary", "CmdWeb"];
var dte = new ActiveXObject("VisualStudio.DTE");
for (var i = 0; i < names.length; i++)
{
	try
	{
		dte.Commands.Item("TormeVia.Tools.Connect." + names[i], -1).Delete();
	}
	catch (e)
	{
		// the command was never added, or is already gone
	}
}
dte.Quit();
