/*
 * Wraps the IDE's command and command-bar objects to register the add-in's named commands and
 * place them on menus and toolbars. Each method works through the DTE2 object's Commands2
 * collection and the AddIn given to the constructor. Commands are named as the ProgID, a dot and
 * the short name, which is the form Find looks up. ArgumentExceptions from the IDE are ignored or
 * shown in a message box, so the methods can return null and callers must check results.
 */
using System;
using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio.CommandBars;

namespace DoxygenBrowserAddin
{
    using System.Windows.Forms;

    /// <summary>
    /// Utility functions to simplify management of add-in buttons
    /// </summary>
    public class VSAddinHelper
    {
        private DTE2 _applicationObject;

        private AddIn _addInInstance;

        public VSAddinHelper(DTE2 applicationObject, AddIn addInInstance)
        {
            _applicationObject = applicationObject;
            _addInInstance = addInInstance;
        }

        /// <summary>
        /// Creates a menu-type command bar under the parent at the given position; on
        /// ArgumentException the message is shown and null is returned.
        /// </summary>
        public CommandBar AddCommandBar(string name, CommandBar commandBarParent, int iPosition)
        {
            Commands2 commands = (Commands2)_applicationObject.Commands;

            CommandBar commandBar = null;
            try
            {
                commandBar = (CommandBar)commands.AddCommandBar(name, vsCommandBarType.vsCommandBarTypeMenu, commandBarParent, iPosition);
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message);
            }

            return commandBar;
        }

        /// <summary>
        /// Adds a popup command bar; if Add throws ArgumentException the bar is looked up by name
        /// instead. Any other failure, including that lookup, returns null.
        /// </summary>
        public CommandBar AddCommandMenu(string name, CommandBars commandBars)
        {
            CommandBar popup = null;

            try
            {
                try
                {
                    popup = commandBars.Add(name, MsoBarPosition.msoBarPopup, false, false);
                }
                catch (ArgumentException)
                {
                    popup = commandBars[name];
                }
            }
            catch
            {
            }

            return popup;
        }

        /// <summary>
        /// Registers the command without looking for an existing one and puts a picture-and-text
        /// button at the top of the popup's bar; an ArgumentException leaves nothing added.
        /// </summary>
        public void AddPopupCommand(CommandBarPopup popup, string name, string label, string ttip, int iconIdx)
        {
            if (popup == null) return;

            Commands2 commands = (Commands2)_applicationObject.Commands;
            object[] contextUIGuids = new object[] { };
            try
            {
                // MSOButton false takes the icon index from the add-in's own resources rather than
                // the built-in Office icons.
                Command command = commands.AddNamedCommand2(_addInInstance, name, label, ttip, false, iconIdx,
                    ref contextUIGuids,
                    (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                    (int)vsCommandStyle.vsCommandStylePictAndText,
                    vsCommandControlType.vsCommandControlTypeButton);
                if ((command != null) && popup != null)
                {
                    command.AddControl(popup.CommandBar, 1);
                }
            }
            catch (System.ArgumentException)
            {
            }
        }

        /// <summary>
        /// Reuses an already registered command or creates it, then adds a picture-only button at
        /// the top of the bar on every call. The hot key is bound only when the command is created,
        /// so a command registered earlier keeps its old binding.
        /// </summary>
        public Command AddToolbarCommand(CommandBar bar, string strName, string strButtonText, string ttip, int iconIdx, string strHotKey)
        {
            if (bar == null) return null;

            Command command = null;
            Commands2 commands = (Commands2)_applicationObject.Commands;
            object[] contextUIGuids = new object[] { };
            try
            {
                command = this.Find(commands, strName);
                if (command == null)
                {
                    // MSOButton true takes iconIdx from the built-in Office icon set, unlike
                    // AddPopupCommand.
                    command = commands.AddNamedCommand2(_addInInstance, strName, strButtonText, ttip, true, iconIdx,
                        ref contextUIGuids,
                        (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                        (int)vsCommandStyle.vsCommandStylePict,
                        vsCommandControlType.vsCommandControlTypeButton);

                    if (!string.IsNullOrEmpty(strHotKey))
                    {
                        Binding(command, strHotKey);
                    }
                }
                
                if ((command != null) && (bar != null))
                {
                    command.AddControl(bar, 1);
                }
            }
            catch (System.ArgumentException)
            {
            }

            return command;
        }

        /// <summary>
        /// Assigns a single binding string; a rejected binding is shown in a message box and the
        /// command stays usable without a hot key.
        /// </summary>
        private void Binding(Command command, string strHotKey)
        {
            try
            {
                command.Bindings = strHotKey;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Returns the Command with the name passed (as registered with the .AddIn regsitration key).
        /// </summary>
        /// <param name="commands"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private Command Find(Commands2 commands, string name)
        {
            Command command = null;

            try
            {
                // The lookup name has the same form as AddInCommand.CommandName, so commands
                // created here can be found again on later runs.
                command = commands.Item(_addInInstance.ProgID + "." + name, -1);
            }
            catch (System.ArgumentException)
            {
                // If we are here, then the exception is probably because a command with that name
                // was not found.
                command = null;
            }
            return command;
        }
    }
}
