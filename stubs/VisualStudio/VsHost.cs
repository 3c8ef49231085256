// A stand-in for Visual Studio: its main window. It loads the add-in named by a .AddIn file,
// opens and closes solutions, shows a source file in an editor and runs the add-in's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using Extensibility;

namespace VsStandIn
{
    public class VsHost : Form
    {
        private IDTExtensibility2 _addIn;
        private IDTCommandTarget _commandTarget;

        public VsHost(string addInFile)
        {
            Text = "Visual Studio stand-in";
            Width = 1000;
            Height = 700;
            EditorBindings = new Dictionary<Keys, string>();

            Editor = new TextBox();
            Editor.Multiline = true;
            Editor.ScrollBars = ScrollBars.Both;
            Editor.Dock = DockStyle.Fill;
            Editor.KeyDown += new KeyEventHandler(Editor_KeyDown);
            Split = new SplitContainer();
            Split.Dock = DockStyle.Fill;
            Split.Panel1.Controls.Add(Editor);
            Split.Panel2Collapsed = true;

            MainMenu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add("Open Solution...", null, delegate { openWithDialog("Solutions|*.sln", OpenSolution); });
            fileMenu.DropDownItems.Add("Open File...", null, delegate { openWithDialog("All files|*.*", OpenFile); });
            fileMenu.DropDownItems.Add("Close Solution", null, delegate { CloseSolution(); });
            fileMenu.DropDownItems.Add("Exit", null, delegate { Close(); });
            MainMenu.Items.Add(fileMenu);
            Controls.Add(Split);
            Controls.Add(MainMenu);
            MainMenuStrip = MainMenu;

            Dte = new DTE2(this);
            loadAddIn(addInFile);
        }

        public DTE2 Dte { get; private set; }
        public MenuStrip MainMenu { get; private set; }
        public SplitContainer Split { get; private set; }
        public TextBox Editor { get; private set; }
        public string FilePath { get; private set; }
        public Dictionary<Keys, string> EditorBindings { get; private set; }

        /// <summary>
        /// Creates the FullClassName of the .AddIn file from its Assembly, as Visual Studio does.
        /// </summary>
        private void loadAddIn(string addInFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(addInFile);
            XmlNamespaceManager ns = new XmlNamespaceManager(xmlDoc.NameTable);
            ns.AddNamespace("e", "http://schemas.microsoft.com/AutomationExtensibility");
            string strAssembly = xmlDoc.SelectSingleNode("/e:Extensibility/e:Addin/e:Assembly", ns).InnerText;
            string strClass = xmlDoc.SelectSingleNode("/e:Extensibility/e:Addin/e:FullClassName", ns).InnerText;

            // Like Visual Studio, the add-in's own references are looked for beside it.
            string strAddInDir = Path.GetDirectoryName(Path.GetFullPath(addInFile));
            AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs e)
            {
                string strPath = Path.Combine(strAddInDir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(strPath) ? Assembly.LoadFrom(strPath) : null;
            };
            string strAssemblyPath = Path.Combine(strAddInDir, strAssembly);
            object addIn = Assembly.LoadFrom(strAssemblyPath).CreateInstance(strClass);
            _addIn = (IDTExtensibility2)addIn;
            _commandTarget = (IDTCommandTarget)addIn;

            AddIn addInInstance = new AddIn();
            addInInstance.ProgID = strClass;
            Array custom = new object[0];
            // Every load passes ext_cm_Startup, with OnStartupComplete called right after, so the
            // add-in never sees ext_cm_AfterStartup here. Visual Studio passes that mode to an
            // add-in loaded after start-up.
            _addIn.OnConnection(VsDispatcher.Wrap(Dte), ext_ConnectMode.ext_cm_Startup, VsDispatcher.Wrap(addInInstance), ref custom);
            _addIn.OnStartupComplete(ref custom);
        }

        public void OpenSolution(string strPath)
        {
            CloseSolution();
            Dte.Solution.FullName = Path.GetFullPath(strPath);
            Dte.Solution.IsOpen = true;
            Dte.Events.SolutionEvents.RaiseOpened();
        }

        public void CloseSolution()
        {
            if (Dte.Solution.IsOpen)
            {
                Dte.Solution.IsOpen = false;
                Dte.Solution.FullName = string.Empty;
                // Only AfterClosing is raised here, whereas Visual Studio raises BeforeClosing
                // first.
                Dte.Events.SolutionEvents.RaiseAfterClosing();
            }
        }

        public void OpenFile(string strPath)
        {
            FilePath = Path.GetFullPath(strPath);
            Editor.Text = File.ReadAllText(FilePath).Replace("\r\n", "\n");
        }

        /// <summary>
        /// Asks the add-in whether the command is enabled now.
        /// </summary>
        public bool IsCommandEnabled(string strCommandName)
        {
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object commandText = null;
            _commandTarget.QueryStatus(strCommandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
            return (status & vsCommandStatus.vsCommandStatusEnabled) != 0;
        }

        /// <summary>
        /// Runs the command when QueryStatus reports it enabled; returns whether it was handled.
        /// </summary>
        public bool RunCommand(string strCommandName)
        {
            bool handled = false;
            if (IsCommandEnabled(strCommandName))
            {
                object varIn = null;
                object varOut = null;
                _commandTarget.Exec(strCommandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
            }
            return handled;
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            string strCommandName;
            if (EditorBindings.TryGetValue(e.KeyData, out strCommandName))
            {
                e.SuppressKeyPress = true;
                RunCommand(strCommandName);
            }
        }

        private void openWithDialog(string strFilter, Action<string> open)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = strFilter;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                open(dialog.FileName);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            CloseSolution();
            Array custom = new object[0];
            _addIn.OnBeginShutdown(ref custom);
            _addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            base.OnFormClosed(e);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            VsHost host = new VsHost(args[0]);
            if (args.Length > 1)
            {
                host.OpenSolution(args[1]);
            }
            if (args.Length > 2)
            {
                host.OpenFile(args[2]);
            }
            Application.Run(host);
        }
    }
}
