/*
 * Central controller of the add-in. Initialize stores the Visual Studio application and add-in
 * objects, then builds the three commands, the tray icon, the browser tool window and the solution
 * event hooks, in that order. When a solution opens, the ".doxproj" file beside it is loaded.
 * Setting that config recomputes the browser home path and runs the show-browser command if it
 * reports itself enabled. The token dictionary is then built from "tokens.xml" in the HTML folder.
 * Closing the solution clears the config, the dictionary and the path, and the commands call back
 * here for the application, the config, the dictionary and navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using DoxygenBrowser.Common.Parser;
using System.Drawing.Drawing2D;
using DoxygenBrowserAddin;
using System.Runtime.CompilerServices;
using DoxygenBrowserAddin.Data;
using DoxygenBrowser.Common.Model;
using DoxygenBrowserAddin.Properties;
using System.Diagnostics;
using EnvDTE80;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;
using DoxygenBrowserAddin.Views;



namespace DoxygenBrowserAddin.Controller
{
    public partial class DoxAddinController
    {
        //MACROS
        public const string DOXDOC_EXTENSION = ".doxproj";
        
        //Commands
        private const string CMD_NAVIGATEFROMHERE = "NavigateFromHere";
        private const string CMD_DOXYGENWINDOW = "DoxygenWindow";
        private const string CMD_DOXYGENCONFIG = "DoxygenConfig";
        public const string DOXDOC_HOMEPAGE = "\\main.html";


        /// <summary>
        /// Set only by Initialize; the properties, commands and handlers below all assume
        /// Initialize has already run.
        /// </summary>
        private DTE2 _applicationObject;
        private AddIn _addInInstance;

        /// <summary>
        /// The tool window and its hosted control are assigned only in createMainView.
        /// </summary>
        private Window _toolWindow;

        private DoxygenBrowserAddin.Views.DoxygenBrowser _toolWindowControl;

        /// <summary>
        /// Null means the open solution has no settings loaded; DoxygenConfig reads this field.
        /// </summary>
        private DoxygenConfig _doxConfig;

        private CmdShowDoxBrowser _cmdShowDoxBrowser;
        private CmdNavigateFromHere _cmdNavigateFromHere;
        private CmdDoxygenConfig _cmdDoxygenConfig;

        /// <summary>
        /// Filled in registration order by Initialize; GetCommand returns the first command whose
        /// full name matches.
        /// </summary>
        private List<AddInCommand> _lstCommands;

        /// <summary>
        /// Raised by OnDoxygenConfigChanged after the browser home path has been updated.
        /// </summary>
        public event EventHandler DoxygenConfigChanged;

        private NotifyIcon _notifyIcon;

        /// <summary>
        /// Null means no dictionary; IsDictionaryLoaded tests only this, so an empty dictionary
        /// still counts as loaded.
        /// </summary>
        private TokenDictionary _tokenDictionary;

        private SolutionEvents _solutionEvents;
        private Events2 _events;
        /// <summary>
        /// Full path of the ".doxproj" file; clearProject resets it to an empty string, not null.
        /// </summary>
        private string _strDoxygenConfigPath;

        #region Properties
        public DTE2 Application
        {
            get { return _applicationObject; }
        }

        public AddIn AddInInstance
        {
            get { return _addInInstance; }
        }

        public ReadOnlyCollection<AddInCommand> Commands
        {
            // Wraps the live list in a new read-only view on each call, so callers cannot add or
            // remove commands but do see the current contents.
            get { return new ReadOnlyCollection<AddInCommand>(_lstCommands); }
        }

        public TokenDictionary TokenDictionary
        {
            get { return _tokenDictionary; }
            set { _tokenDictionary = value; }
        }

        public bool IsDictionaryLoaded
        {
            get { return (_tokenDictionary!=null); }
        }
        #endregion 

        /// <summary>
        /// The event handlers are hooked last because OnSolutionOpened sets the config, which
        /// reaches the tool window control and the show-browser command, so both must exist first.
        /// </summary>
        public void Initialize(DTE2 applicationObject, AddIn addInInstance)
        {
            _applicationObject = applicationObject;
            _addInInstance = addInInstance;

            //Initialize the list of commands
            _lstCommands = new List<AddInCommand>();

            _cmdNavigateFromHere = new CmdNavigateFromHere(CMD_NAVIGATEFROMHERE, this);
            _lstCommands.Add(_cmdNavigateFromHere);

            _cmdShowDoxBrowser = new CmdShowDoxBrowser(CMD_DOXYGENWINDOW, this);
            _lstCommands.Add(_cmdShowDoxBrowser);

            _cmdDoxygenConfig = new CmdDoxygenConfig(CMD_DOXYGENCONFIG, this);
            _lstCommands.Add(_cmdDoxygenConfig);

            // The tray icon is visible from startup, before any solution is open.
            InitializeNotifyIcon();
            
            createMainView();

            createHandlers();
        }

        void InitializeNotifyIcon()
        {
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Visible = true;

            _notifyIcon.Icon = DoxygenBrowserAddin.Properties.Resources.DoxygenIcon;
            _notifyIcon.MouseDoubleClick += new MouseEventHandler(_notifyIcon_MouseDoubleClick);            
        }

        void _notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon shows the browser only when that command reports
            // itself enabled.
            this.Execute(_cmdShowDoxBrowser);
        }



        /// <summary>
        /// The status starts with only the enabled bit, and the command runs only if that bit is
        /// still set after QueryStatus.
        /// </summary>
        private void Execute(AddInCommand addinCommand)
        {
            vsCommandStatus status = vsCommandStatus.vsCommandStatusEnabled;
            object objOut = null;

            // Always queries and runs the show-browser command, whatever command is passed in.
            _cmdShowDoxBrowser.QueryStatus(vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref objOut);
            if ((status & vsCommandStatus.vsCommandStatusEnabled) == vsCommandStatus.vsCommandStatusEnabled)
            {
                object varIn = null;
                object varOut = null;
                _cmdShowDoxBrowser.Execute(EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut);
            }
        }

        public void ShowTip(string strTipText)
        {
            // The balloon is requested for 3000 milliseconds.
            _notifyIcon.ShowBalloonTip(3000, "Doxygen Browser", strTipText, ToolTipIcon.Info);                
        }

        void createMainView()
        {
            try
            {
                object programmableObject = null;
                string strToolWindowGUID = "{9FFC9D9B-1F39-4763-A2AF-66AED06C799A}";
                Windows2 toolWindows = (Windows2)_applicationObject.Windows;
                

                // The assembly's file location tells Visual Studio where to load the browser
                // control type from.
                Assembly asm = Assembly.GetExecutingAssembly();               

                // Hosts the browser control in a tool window; the GUID identifies this window to
                // Visual Studio across sessions.
                _toolWindow = toolWindows.CreateToolWindow2(_addInInstance, asm.Location, typeof(DoxygenBrowserAddin.Views.DoxygenBrowser).FullName, "Doxygen", strToolWindowGUID, ref programmableObject);
                _toolWindow.Visible = true;

                // The controller must be attached before any navigation reaches the control.
                _toolWindowControl = (DoxygenBrowserAddin.Views.DoxygenBrowser)_toolWindow.Object;
                _toolWindowControl.SetController(this);
                // Docks the window instead of leaving it floating, in its normal state.
                _toolWindow.IsFloating = false;
                _toolWindow.WindowState = vsWindowState.vsWindowStateNormal;

            }
            catch (Exception ex)
            {
                // On failure the message and stack trace are shown, and the window fields stay as
                // they were.
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Compares against each command's full name, e.g. with ProgID "P" the string
        /// "P.DoxygenConfig" returns the config command; returns null when nothing matches.
        /// </summary>
        public AddInCommand GetCommand(string strCommandName)
        {
            foreach (AddInCommand command in _lstCommands)
            {
                if (command.CommandName == strCommandName)
                {
                    return command;
                }
            }

            return null;
        }

        public void OnShowDoxBrowser()
        {
            // Navigates the browser to its home path before making the window visible.
            _toolWindowControl.NavigateHome();
            _toolWindow.Visible = true;
        }

        public string DoxygenConfigPath
        {
            get { return _strDoxygenConfigPath; }
            set { _strDoxygenConfigPath = value; }
        }

        /// <summary>
        /// Setting the config, including to null, immediately updates the browser home path and
        /// raises DoxygenConfigChanged.
        /// </summary>
        public DoxygenConfig DoxygenConfig
        {
            get { return _doxConfig; }
            set
            {
                _doxConfig = value;

                OnDoxygenConfigChanged();
            }
        }

        /// <summary>
        /// Updates the home path first so the show-browser command and any event subscribers see
        /// the new location. CmdDoxygenConfig also calls this directly after saving an edited
        /// config.
        /// </summary>
        public void OnDoxygenConfigChanged()
        {
            _toolWindowControl.HomePath = GetHtmlDocFullPath();
            Execute(_cmdShowDoxBrowser);

            // Skips raising the event when it has no subscribers.
            if (this.DoxygenConfigChanged != null)
            {
                DoxygenConfigChanged(this, EventArgs.Empty);
            }
        }

        #region handlers_block
        void createHandlers()
        {
            // The event objects are kept in fields so the handlers stay hooked.
            _events = (Events2)_applicationObject.Events;
            _solutionEvents = _events.SolutionEvents;
            _solutionEvents.Opened += new _dispSolutionEvents_OpenedEventHandler(OnSolutionOpened);
            _solutionEvents.AfterClosing += new _dispSolutionEvents_AfterClosingEventHandler(OnAfterClosing);
        }

        #region close_open_events
        /// <summary>
        /// Clears any previous solution's state first, then loads the ".doxproj" next to the
        /// solution and builds the dictionary from it.
        /// </summary>
        public void OnSolutionOpened()
        {
            

            // Earlier state is cleared only when a config is loaded. OnAfterClosing clears it in
            // every case.
            if (DoxygenConfig != null)
            {
                clearProject();
            }

            // When the solution has no matching ".doxproj", nothing is loaded, so the config and
            // dictionary stay null.
            string strDoxConfigPath = getDoxConfigPathFromSolution(_applicationObject.Solution.FullName);
            FileInfo doxConfigFileInfo = new FileInfo(strDoxConfigPath);
            if (doxConfigFileInfo.Exists)
            {                
                // openDoxygenConfigFile returns true whenever Load completes without throwing, so
                // the dictionary is built after every successful load.
                if (openDoxygenConfigFile(doxConfigFileInfo.FullName))
                {                    
                    createTokenDictionary();
                }
            }
        
        }

        bool openDoxygenConfigFile(string strDoxConfigPath)
        {
            DoxygenConfig doxygenConfig = new DoxygenConfig();
            doxygenConfig.Load(strDoxConfigPath);

            // The path must be set before the config, because setting the config resolves the HTML
            // folder from this path.
            DoxygenConfigPath = strDoxConfigPath;
            DoxygenConfig = doxygenConfig;

            return true;
        }

        /// <summary>
        /// Loads the alternative "tokens.tdic" format only if the file exists; the dictionary is
        /// stored by the loaded event handler, not by this method.
        /// </summary>
        void openTDictionary()
        {
            string strDocPath = GetHtmlDocFullPath();
            strDocPath = Path.Combine(strDocPath, "tokens.tdic");

            FileInfo fileInfo = new FileInfo(strDocPath);
            if (fileInfo.Exists)
            { 
                TDictionaryFileLoader tDictionaryFileLoader = new TDictionaryFileLoader(strDocPath);
                tDictionaryFileLoader.TokenDictionaryLoaded += new EventHandler(tDictionaryFileLoader_TokenDictionaryLoaded);                
                
                tDictionaryFileLoader.Load();
            }
        }

        void tDictionaryFileLoader_TokenDictionaryLoaded(object sender, EventArgs e)
        {
            // Takes the dictionary from the loader that raised the event.
            TDictionaryFileLoader tDictionaryFileLoader = sender as TDictionaryFileLoader;
            TokenDictionary = tDictionaryFileLoader.TokenDictionary;
        }


        /// <summary>
        /// "C:\\S\\App.sln" gives "C:\\S\\App.doxproj".
        /// </summary>
        string getDoxConfigPathFromSolution(string strSolutionFullPath)
        {
            // Uses the solution file's own folder, so the settings file always sits beside the
            // ".sln".
            FileInfo fileInfo = new FileInfo(strSolutionFullPath);
            string strDirectoryPath = fileInfo.Directory.FullName;
            string strFileName = Path.GetFileNameWithoutExtension(strSolutionFullPath) + DOXDOC_EXTENSION;

            string strDirectoryConfigPath = Path.Combine(strDirectoryPath, strFileName);

            return strDirectoryConfigPath;
        }
        #endregion close_open_events

        /// <summary>
        /// Clearing the config first fires the change handling while the old path is still set, but
        /// GetHtmlDocFullPath returns empty whenever the config is null. Nulling the dictionary
        /// then disables Navigate From Here.
        /// </summary>
        void clearProject()
        {
            // Setting the config to null recomputes the home path to empty, so the browser is sent
            // back to its empty home.
            DoxygenConfig = null;
            TokenDictionary = null;
            DoxygenConfigPath = string.Empty;
        }

        #region close_open_events
        public void OnAfterClosing()
        {
            clearProject();
        }
        #endregion close_open_events
        #endregion handlers_block

        /// <summary>
        /// Joins base folder, relative page and optional anchor, e.g. "D", "a.html", "x" gives
        /// "D\\a.html#x"; an empty base leaves the page path relative.
        /// </summary>
        public void NavigateTo(string strBasePath, FileLocation fileLocation)
        {
            string strLocation = strBasePath;

            if (!String.IsNullOrEmpty(strLocation))
            {
                strLocation += "\\";
            }
            strLocation += fileLocation.Path;

            if (fileLocation.HasAnchor)
            {
                strLocation += "#";
                strLocation += fileLocation.Anchor;
            }

            // Activate brings the tool window forward after the browser has been pointed at the
            // page.
            _toolWindowControl.Navigate(strLocation);
            _toolWindow.Activate();
        }

        public void createTokenDictionary()
        {
            // Reads "tokens.xml" in the documentation folder; the whole file is parsed
            // synchronously before this returns.
            string strTokenDictionaryDirPath = GetHtmlDocFullPath();
            string strTokenDictionaryPath = Path.Combine(strTokenDictionaryDirPath, "tokens.xml");

            TokenDictionaryLoader tokenDictionaryLoader = new TokenDictionaryLoader(strTokenDictionaryPath);
            tokenDictionaryLoader.Process();
            // Replaces any previously loaded dictionary with the newly parsed one.
            TokenDictionary = tokenDictionaryLoader.TokenDictionary;
        }

        /// <summary>
        /// The HTML folder is resolved relative to the settings file's folder; empty when no config
        /// or no path is set.
        /// </summary>
        public string GetHtmlDocFullPath()
        {
            string strDirectoryPath = DoxygenConfigPath;
            string strHtmlDoc = String.Empty;
            if (DoxygenConfig != null)
            {
                // For example, a settings path "C:\\S\\App.doxproj" and a DoxHtmlPath of
                // "doc\\html" give "C:\\S\\doc\\html". An absolute DoxHtmlPath is returned
                // unchanged by Path.Combine.
                strDirectoryPath = Path.GetDirectoryName(DoxygenConfigPath);

                if (DoxygenConfig.HasDoxHtmlPath)
                {
                    strHtmlDoc = Path.Combine(strDirectoryPath, DoxygenConfig.DoxHtmlPath);
                }
            }
  
            return strHtmlDoc;
        }

        public DoxygenConfig CreateDoxConfig(string strDoxConfigPath)
        {
            // The path is set before the config for the same reason as when opening.
            DoxygenConfigPath = strDoxConfigPath;

            DoxygenConfig doxygenConfig = new DoxygenConfig();
            // Writes the new, empty settings to disk before assigning the config, so the file
            // exists when change handling runs.
            doxygenConfig.Save(strDoxConfigPath);

            DoxygenConfig = doxygenConfig;

            return doxygenConfig;
        }

        /// <summary>
        /// Runs the same loading as the Opened event for a solution that is already open when this
        /// is called.
        /// </summary>
        public void CheckSolution()
        {
            if (( _applicationObject.Solution != null)&&( _applicationObject.Solution.IsOpen))
            {
                OnSolutionOpened();
            }
        }
    }
}
