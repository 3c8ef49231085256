/*
 * Command that lets the user view and edit the solution's Doxygen settings. QueryStatus enables it
 * only while a solution is open. Execute uses the controller's DoxygenConfig or, if there is none,
 * asks the user and has the controller create one beside the solution file. It then shows
 * FrmDoxygenConfig on the controller's DoxygenConfig. On OK it saves to the controller's config
 * path and notifies the controller of the change.
 */
using System.Windows.Forms;
using EnvDTE;
using DoxygenBrowserAddin.Data;
using DoxygenBrowserAddin.Controller;
using System.IO;
using DoxygenBrowserAddin.Views;

namespace DoxygenBrowserAddin.Controller
{
    public class CmdDoxygenConfig: AddInCommand
    {
        public CmdDoxygenConfig(string strShortName, DoxAddinController controller)
            :base(strShortName, controller)
        {
            _strButtonText = "Configure Doxygen";
            _strToolTipText = "Executes the command for DoxygenAddin";
            _iIconID = 59;
        }

        public override void QueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            base.QueryStatus(neededText, ref status, ref commandText);

            Solution solution = _controller.Application.Solution;
            // Clears the enabled bit set by the base so the command is greyed out with no open
            // solution; the supported bit stays set.
            status &= ~vsCommandStatus.vsCommandStatusEnabled;
            if ((solution != null) && solution.IsOpen)
            {
                status |= vsCommandStatus.vsCommandStatusEnabled;
            }
        }

        public override bool Execute(vsCommandExecOption executeOption, ref object varIn, ref object varOut)
        {
            DoxygenConfig doxygenConfig = _controller.DoxygenConfig;

            // Null means the solution has no Doxygen settings yet; if the user declines creating
            // them it stays null and no form is shown.
            if (doxygenConfig == null)
            {
                doxygenConfig = checkCreateDoxygenConfig();
            }

            if (doxygenConfig != null)
            {
                FrmDoxygenConfig frm = new FrmDoxygenConfig(_controller);
                frm.SolutionPath = System.IO.Path.GetDirectoryName( _controller.Application.Solution.FullName);

                // Saving and the change notification happen only on OK, so cancelling leaves the
                // file and controller state untouched.
                if (frm.ShowDialog(_controller.DoxygenConfig) == DialogResult.OK)
                {
                    _controller.DoxygenConfig.Save(_controller.DoxygenConfigPath);
                    _controller.OnDoxygenConfigChanged();
                } 
            }

            return true;
        }

        /// <summary>
        /// Returns null when the user answers No, otherwise whatever the controller's
        /// CreateDoxConfig returns.
        /// </summary>
        private DoxygenConfig checkCreateDoxygenConfig()
        {
            DoxygenConfig doxygenConfig = null;
            DialogResult result = MessageBox.Show("Do you want to add Doxygen Configuration to this solution?", "Doxygen Configuration", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                string strSolutionPath = System.IO.Path.GetDirectoryName( _controller.Application.Solution.FullName);
                string strSolutionFile = System.IO.Path.GetFileNameWithoutExtension(_controller.Application.Solution.FileName);

                // Config file sits beside the solution with the solution's base name; a solution
                // at C:\src\App.sln gives C:\src\App followed by DOXDOC_EXTENSION.
                string strDoxConfigPath = System.IO.Path.Combine(strSolutionPath, strSolutionFile + DoxAddinController.DOXDOC_EXTENSION);

                doxygenConfig = _controller.CreateDoxConfig(strDoxConfigPath);
            }

            return doxygenConfig;
        }
    }
}
