/*
 * Defines the "Doxygen Browser" command: running it asks the controller to show the browser, and
 * its status check enables it only while a solution is open and a Doxygen configuration is loaded.
 * The constructor fills the caption, tooltip and icon fields kept by the base command class.
 */
namespace DoxygenBrowserAddin.Controller
{
    using EnvDTE;

    public class CmdShowDoxBrowser : AddInCommand
    {
        public CmdShowDoxBrowser(string strShortName, DoxAddinController controller) : base(strShortName, controller)
        {
            _strButtonText = "Doxygen Browser";
            _strToolTipText = "Executes the command for DoxygenAddin";
            _iIconID = 59;
        }


        ////////////////////////////////////
        // Command callbacks
        ////////////////////////////////////

        public override bool Execute(vsCommandExecOption executeOption, ref System.Object varIn, ref System.Object varOut)
        {
            // The controller does the work of showing the browser, so this class only forwards the
            // request.
            _controller.OnShowDoxBrowser();
            return true;
        }

        public override void QueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            // The base sets the status flags first, so this override only adjusts the enabled bit
            // on top of them.
            base.QueryStatus(neededText, ref status, ref commandText);

            // Command only enabled when a solution is open and a Doxygen configuration exists
            Solution solution = _controller.Application.Solution;
            // Clears just the enabled bit and keeps every other flag, so the command stays
            // disabled unless the check below passes.
            status = ~vsCommandStatus.vsCommandStatusEnabled & status;
            if (solution != null && solution.IsOpen && _controller.DoxygenConfig != null)
            {
                status |= vsCommandStatus.vsCommandStatusEnabled;
            }
        }
    }
}
