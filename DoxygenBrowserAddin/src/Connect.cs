/*
 * Connects the add-in to Visual Studio. OnConnection builds a DoxAddinController and adds a
 * "Doxygen" bar to the main menu bar, with one button per command the controller lists. The
 * controller checks the solution once start-up is done. QueryStatus and Exec look up the named
 * command in the controller and pass the call on. For a name the controller does not know,
 * QueryStatus leaves the status untouched and Exec reports handled as false. The controller field
 * is set only in OnConnection, so every other callback depends on that having run first.
 */
using System;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using DoxygenBrowserAddin.Controller;

namespace DoxygenBrowserAddin
{
    /// <summary>
    /// The add-in's start: Visual Studio creates it by the FullClassName of the .AddIn file, and
    /// hands each command of the "Doxygen" bar to it.
    /// </summary>
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        private DoxAddinController _controller;

        #region IDTExtensibility2 Members
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            DTE2 applicationObject = (DTE2)application;
            AddIn addInInstance = (AddIn)addInInst;

            _controller = new DoxAddinController();
            _controller.Initialize(applicationObject, addInInstance);

            VSAddinHelper addinHelper = new VSAddinHelper(applicationObject, addInInstance);
            CommandBar menuBar = ((CommandBars)applicationObject.CommandBars)["MenuBar"];
            // Command bar positions count from 1, so Count + 1 is one past the last item, which
            // places the Doxygen bar at the end of the menu bar.
            CommandBar doxygenBar = addinHelper.AddCommandBar("Doxygen", menuBar, menuBar.Controls.Count + 1);
            foreach (AddInCommand command in _controller.Commands)
            {
                addinHelper.AddToolbarCommand(doxygenBar, command.ShortName, command.ButtonText, command.ToolTipText, command.IconID, command.HotKey);
            }

            // Loaded after start-up, no OnStartupComplete follows, so an open solution is read now.
            if (connectMode == ext_ConnectMode.ext_cm_AfterStartup)
            {
                _controller.CheckSolution();
            }
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
            _controller.CheckSolution();
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
        #endregion

        #region IDTCommandTarget Members
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            AddInCommand command = _controller.GetCommand(commandName);
            if (command != null)
            {
                command.QueryStatus(neededText, ref status, ref commandText);
            }
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            AddInCommand command = _controller.GetCommand(commandName);
            if (command != null)
            {
                // Execute's result becomes handled, so a command that returns false leaves Visual
                // Studio treating the command as not handled.
                handled = command.Execute(executeOption, ref varIn, ref varOut);
            }
        }
        #endregion
    }
}
