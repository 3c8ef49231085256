// A stand-in for Visual Studio: the plain classes behind its automation interfaces, each with
// only the members the add-in calls. VsDispatcher forwards the interface calls to them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;

namespace VsStandIn
{
    public class DTE2
    {
        private VsHost _host;

        public DTE2(VsHost host)
        {
            _host = host;
            Solution = new Solution();
            Events = new Events2();
            Commands = new Commands2(host);
            Windows = new Windows2(host);
            CommandBars = new CommandBars(new CommandBar(host.MainMenu.Items));
        }

        public Solution Solution { get; private set; }
        public Events2 Events { get; private set; }
        public Commands2 Commands { get; private set; }
        public Windows2 Windows { get; private set; }
        public CommandBars CommandBars { get; private set; }

        /// <summary>
        /// The file in the editor; null while none is open.
        /// </summary>
        public Document ActiveDocument
        {
            get { return _host.FilePath == null ? null : new Document(_host.Editor); }
        }
    }

    public class Solution
    {
        public string FullName { get; set; }
        public string FileName { get { return FullName; } }
        public bool IsOpen { get; set; }
    }

    public class Events2
    {
        public Events2()
        {
            SolutionEvents = new SolutionEvents();
        }

        public SolutionEvents SolutionEvents { get; private set; }
    }

    public class SolutionEvents
    {
        public event _dispSolutionEvents_OpenedEventHandler Opened;
        public event _dispSolutionEvents_AfterClosingEventHandler AfterClosing;

        internal void RaiseOpened()
        {
            if (Opened != null) Opened();
        }

        internal void RaiseAfterClosing()
        {
            if (AfterClosing != null) AfterClosing();
        }
    }

    public class AddIn
    {
        public string ProgID { get; set; }
    }

    public class Commands2
    {
        private VsHost _host;

        public Commands2(VsHost host)
        {
            _host = host;
            Registered = new Dictionary<string, Command>();
        }

        public Dictionary<string, Command> Registered { get; private set; }

        /// <summary>
        /// Here index must be a command name, and id is ignored. In Visual Studio, a GUID string
        /// together with id also finds a command.
        /// </summary>
        public Command Item(object index, int id)
        {
            Command command;
            if (!Registered.TryGetValue((string)index, out command))
            {
                throw new ArgumentException("Command \"" + index + "\" not found");
            }
            return command;
        }

        public Command AddNamedCommand2(AddIn addIn, string name, string buttonText, string tooltip, bool msoButton, object bitmap, ref object[] contextUIGUIDs, int status, int styleFlags, EnvDTE80.vsCommandControlType controlType)
        {
            // The tooltip, bitmap, status, style flags and control type are ignored here, whereas
            // Visual Studio uses them for the command's button and its state.
            Command command = new Command(_host, addIn.ProgID + "." + name, buttonText);
            Registered.Add(command.Name, command);
            return command;
        }

        /// <summary>
        /// Adds a menu to the parent bar; its items are enabled by QueryStatus each time it opens.
        /// </summary>
        public object AddCommandBar(string name, vsCommandBarType type, object commandBarParent, int position)
        {
            // The type argument is ignored, so even vsCommandBarTypeToolbar gives a drop-down menu
            // here, where Visual Studio would create a toolbar.
            ToolStripMenuItem menu = new ToolStripMenuItem(name);
            ToolStripItemCollection items = ((CommandBar)commandBarParent).Items;
            items.Insert(Math.Min(position - 1, items.Count), menu);
            menu.DropDownOpening += delegate
            {
                foreach (ToolStripItem item in menu.DropDownItems)
                {
                    item.Enabled = _host.IsCommandEnabled((string)item.Tag);
                }
            };
            return new CommandBar(menu.DropDownItems);
        }
    }

    public class Command
    {
        private VsHost _host;
        private object _bindings;

        public Command(VsHost host, string name, string buttonText)
        {
            _host = host;
            Name = name;
            ButtonText = buttonText;
        }

        public string Name { get; private set; }
        public string ButtonText { get; private set; }

        /// <summary>
        /// "Text Editor::CTRL+Q" binds Ctrl+Q in the editor; a malformed binding throws.
        /// </summary>
        public object Bindings
        {
            get { return _bindings; }
            set
            {
                // Only a single string in the Text Editor scope is accepted. An object[] of
                // bindings, which Visual Studio also accepts, fails the string cast here, and
                // other scopes such as Global throw. The getter returns that string, where Visual
                // Studio returns an object[].
                string[] parts = ((string)value).Split(new string[] { "::" }, StringSplitOptions.None);
                if (parts.Length != 2 || parts[0] != "Text Editor")
                {
                    throw new ArgumentException("Unknown binding scope: " + value);
                }
                Keys keys = Keys.None;
                foreach (string key in parts[1].Split('+'))
                {
                    keys |= key == "CTRL" ? Keys.Control : key == "SHIFT" ? Keys.Shift : key == "ALT" ? Keys.Alt : (Keys)Enum.Parse(typeof(Keys), key, true);
                }
                _host.EditorBindings[keys] = Name;
                _bindings = value;
            }
        }

        public object AddControl(object owner, int position)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(ButtonText);
            item.Tag = Name;
            item.Click += delegate { _host.RunCommand(Name); };
            ToolStripItemCollection items = ((CommandBar)owner).Items;
            items.Insert(Math.Min(position - 1, items.Count), item);
            // Null is returned here, where Visual Studio returns the new CommandBarControl.
            return null;
        }
    }

    public class CommandBars
    {
        private CommandBar _menuBar;

        public CommandBars(CommandBar menuBar)
        {
            _menuBar = menuBar;
        }

        public CommandBar this[object index]
        {
            get
            {
                // Only the main menu bar exists here; any other name throws.
                if ((string)index != "MenuBar")
                {
                    throw new ArgumentException("Command bar \"" + index + "\" not found");
                }
                return _menuBar;
            }
        }
    }

    public class CommandBar
    {
        public CommandBar(ToolStripItemCollection items)
        {
            Items = items;
        }

        internal ToolStripItemCollection Items { get; private set; }

        public CommandBarControls Controls
        {
            get { return new CommandBarControls(Items); }
        }
    }

    public class CommandBarControls
    {
        private ToolStripItemCollection _items;

        public CommandBarControls(ToolStripItemCollection items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }
    }

    public class Windows2
    {
        private VsHost _host;

        public Windows2(VsHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Creates the control by its type name from the assembly and docks it in the main window.
        /// </summary>
        public Window CreateToolWindow2(AddIn addIn, string assembly, string className, string caption, string guidPosition, ref object controlObject)
        {
            // The caption, guidPosition and add-in are ignored. The control fills the main
            // window's single right-hand panel instead of a dockable tool window.
            Control control = (Control)Assembly.LoadFrom(assembly).CreateInstance(className);
            controlObject = control;
            ToolWindow = new Window(_host, control);
            return ToolWindow;
        }

        public Window ToolWindow { get; private set; }
    }

    public class Window
    {
        private VsHost _host;

        public Window(VsHost host, Control control)
        {
            _host = host;
            Object = control;
            control.Dock = DockStyle.Fill;
            host.Split.Panel2.Controls.Add(control);
        }

        public object Object { get; private set; }
        public bool IsFloating { get; set; }
        public vsWindowState WindowState { get; set; }
        public int ActivateCount { get; private set; }

        public bool Visible
        {
            get { return !_host.Split.Panel2Collapsed; }
            set { _host.Split.Panel2Collapsed = !value; }
        }

        public void Activate()
        {
            Visible = true;
            ((Control)Object).Focus();
            ActivateCount++;
        }
    }

    public class Document
    {
        public Document(TextBox editor)
        {
            Selection = new TextSelection(editor);
            ProjectItem = new ProjectItem(editor);
        }

        public object Selection { get; private set; }
        public ProjectItem ProjectItem { get; private set; }
    }

    public class TextSelection
    {
        private TextBox _editor;

        public TextSelection(TextBox editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// The caret's line and column, both counted from 1.
        /// </summary>
        public TextPoint ActivePoint
        {
            get
            {
                string text = _editor.Text.Substring(0, _editor.SelectionStart);
                return new TextPoint(text.Split('\n').Length, text.Length - text.LastIndexOf('\n'));
            }
        }
    }

    public class TextPoint
    {
        public TextPoint(int line, int lineCharOffset)
        {
            Line = line;
            LineCharOffset = lineCharOffset;
        }

        public int Line { get; private set; }
        public int LineCharOffset { get; private set; }
    }

    public class ProjectItem
    {
        public ProjectItem(TextBox editor)
        {
            FileCodeModel = new FileCodeModel(editor);
        }

        public FileCodeModel FileCodeModel { get; private set; }
    }

    public class FileCodeModel
    {
        private static readonly string[] KEYWORDS = { "if", "for", "foreach", "while", "switch", "catch", "using", "lock", "fixed", "base", "this" };
        private TextBox _editor;

        public FileCodeModel(TextBox editor)
        {
            _editor = editor;
        }

        /// <summary>
        /// The innermost element of the kind around the point, found by counting the braces before
        /// it; kinds other than namespace, class, struct and function throw, as in Visual Studio.
        /// </summary>
        public CodeElement CodeElementFromPoint(TextPoint point, vsCMElement scope)
        {
            string text = _editor.Text;
            string[] lines = text.Split('\n');
            int caret = point.LineCharOffset - 1;
            for (int i = 0; i < point.Line - 1; i++)
            {
                caret += lines[i].Length + 1;
            }

            Stack<KeyValuePair<vsCMElement, string>> blocks = new Stack<KeyValuePair<vsCMElement, string>>();
            int headerStart = 0;
            // Braces are counted as plain characters. Braces inside strings, character literals or
            // comments therefore also open or close blocks here, unlike in Visual Studio's parser.
            for (int i = 0; i < caret; i++)
            {
                if (text[i] == '{')
                {
                    blocks.Push(classify(text.Substring(headerStart, i - headerStart)));
                }
                else if (text[i] == '}' && blocks.Count > 0)
                {
                    blocks.Pop();
                }
                if (text[i] == '{' || text[i] == '}' || text[i] == ';')
                {
                    headerStart = i + 1;
                }
            }

            foreach (KeyValuePair<vsCMElement, string> block in blocks)
            {
                if (block.Key == scope && block.Value != null)
                {
                    return new CodeElement(block.Value);
                }
            }
            throw new COMException("No " + scope + " at this point");
        }

        private static KeyValuePair<vsCMElement, string> classify(string header)
        {
            header = Regex.Replace(header, @"//[^\n]*|\[[^\]]*\]", " ");
            Match match = Regex.Match(header, @"\b(namespace|class|struct)\s+([\w.]+)");
            if (match.Success)
            {
                vsCMElement kind = match.Groups[1].Value == "namespace" ? vsCMElement.vsCMElementNamespace : match.Groups[1].Value == "class" ? vsCMElement.vsCMElementClass : vsCMElement.vsCMElementStruct;
                return new KeyValuePair<vsCMElement, string>(kind, match.Groups[2].Value);
            }
            match = Regex.Match(header, @"(\w+)\s*(<[^>]*>)?\s*\([^)]*\)\s*$");
            if (match.Success && Array.IndexOf(KEYWORDS, match.Groups[1].Value) < 0)
            {
                return new KeyValuePair<vsCMElement, string>(vsCMElement.vsCMElementFunction, match.Groups[1].Value);
            }
            return new KeyValuePair<vsCMElement, string>(vsCMElement.vsCMElementOther, null);
        }
    }

    public class CodeElement
    {
        public CodeElement(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
