/*
 * Command that jumps from the caret in the active editor to the matching page of the Doxygen HTML
 * docs. It asks the active file's code model which element of each vsCMElement kind encloses the
 * caret, and records each found name by kind in a CodeLocation. The controller's TokenDictionary
 * turns that into a FileLocation, which the controller then navigates to within the HTML doc path.
 * QueryStatus enables the command only with an open solution and a loaded dictionary.
 */
using System;
using EnvDTE;
using EnvDTE80;
using DoxygenBrowserAddin.Controller;
using DoxygenBrowser.Common.Model;
using System.Windows.Forms;
using DoxygenBrowserAddin.Utils;

namespace DoxygenBrowserAddin.Controller
{
    public class CmdNavigateFromHere : AddInCommand
    {
        public CmdNavigateFromHere(string strShortName, DoxAddinController controller)
            : base(strShortName, controller)
        {
            _strButtonText = "Navigate From Here";
            _strToolTipText = "Executes the command for DoxygenAddin";
            _iIconID = 59;
            // A binding string of scope and keys; it is applied by VSAddinHelper.AddToolbarCommand
            // only when the command is first created.
            _strHotKey = "Text Editor::CTRL+Q";
        }

        public override bool Execute(vsCommandExecOption executeOption, ref object varIn, ref object varOut)
        {
            CodeLocation codeLocation = codeElementFromPoint(_controller.Application);
            if (_controller.IsDictionaryLoaded)
            {                
                // Null when no dictionary key matches the caret's scope, in which case the command
                // does nothing visible.
                FileLocation fileLocation = _controller.TokenDictionary.Find(codeLocation);

                if (fileLocation != null)
                {
                    _controller.NavigateTo(_controller.GetHtmlDocFullPath(), fileLocation);
                }
            }

            return base.Execute(executeOption, ref varIn, ref varOut);

		}

        public override void QueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            base.QueryStatus(neededText, ref status, ref commandText);


            Solution solution = _controller.Application.Solution;
            // Re-enabled below only when both a solution is open and the token dictionary is
            // loaded.
            status &= ~vsCommandStatus.vsCommandStatusEnabled;
            if ((solution != null) && solution.IsOpen && _controller.IsDictionaryLoaded)
            {                
                status |= vsCommandStatus.vsCommandStatusEnabled;
            }
        }

        /// <summary>
        /// Returns an empty CodeLocation when there is no active document, and also after showing
        /// the message of any error.
        /// </summary>
        private CodeLocation codeElementFromPoint(DTE2 dte)
        {
            CodeLocation codeLocation = new CodeLocation();

            try
            {
                if (dte.ActiveDocument != null)
                {

                    // ActivePoint is the end of the selection where the caret sits, not
                    // necessarily the selection's start.
                    TextSelection selection = (TextSelection)dte.ActiveDocument.Selection;                    
                    TextPoint selectionStartPoint = selection.ActivePoint;                    
                    // A file without a code model yields null here; each lookup below then throws
                    // and is swallowed, leaving the location empty.
                    FileCodeModel fileCodeModel = dte.ActiveDocument.ProjectItem.FileCodeModel;
                    // Every element kind is tried; CodeElementFromPoint throws when no element of
                    // that kind encloses the point, so the empty catch just skips that kind.
                    foreach (vsCMElement element in Enum.GetValues(typeof(vsCMElement)))
                    {
                        CodeElement codeElement = null;
                        try
                        {
                            codeElement = fileCodeModel.CodeElementFromPoint(selectionStartPoint, element);
                        }
                        catch (Exception)
                        {
                        }

                        if (codeElement != null)
                        {
                            // Stores the element's own name by kind; with the caret inside
                            // function F of class C in namespace N, the entries are roughly
                            // namespace N, class C and function F.
                            codeLocation.CodeScope.Add(element, codeElement.Name);
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return codeLocation;
        }
    }
}
