using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VsStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoxygenBrowser.Tests
{
    /// <summary>
    /// Each command run as Visual Studio runs it: the stand-in host loads Connect through the
    /// .AddIn file and asks it for QueryStatus and Exec.
    /// </summary>
    public class StandInTests : IDisposable
    {
        /// <summary>
        /// Commands are registered under this prefix plus a short name, and the first test strips
        /// it with Substring to compare the short names.
        /// </summary>
        const string PREFIX = "DoxygenBrowserAddin.Connect.";
        /// <summary>
        /// The "// inside" marker sits within the body of Shape.Area, while "// between" lies
        /// inside the namespace but outside the class; the navigation test puts the caret on each.
        /// </summary>
        const string SOURCE = "namespace Lib\n{\n    public class Shape\n    {\n        public double Area(double dSide)\n        {\n            return dSide * dSide; // inside\n        }\n    }\n    // between\n}\n";

        string _strSolutionDir;
        VsHost _host;

        public StandInTests()
        {
            _strSolutionDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(_strSolutionDir, "html"));
            // An empty file is enough, because the host opens the solution only by its path.
            File.WriteAllText(Path.Combine(_strSolutionDir, "App.sln"), "");
            File.WriteAllText(Path.Combine(_strSolutionDir, "Shape.cs"), SOURCE);
            File.WriteAllText(Path.Combine(_strSolutionDir, "html", "main.html"), "<html></html>");
            // The single token documents function Area in scope Lib::Shape, so only code within
            // Shape.Area has a target.
            File.WriteAllText(Path.Combine(_strSolutionDir, "html", "tokens.xml"), "<Tokens>\n<Token>\n<TokenIdentifier>\n<Name>Area</Name>\n<Type>func</Type>\n<Scope>Lib::Shape</Scope>\n</TokenIdentifier>\n<Path>class_shape.html</Path>\n<Anchor>area</Anchor>\n</Token>\n</Tokens>");
            // The host is created only after every file exists, loading the add-in through its
            // .AddIn description.
            _host = new VsHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DoxygenBrowserAddin.AddIn"));
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        void openConfigured()
        {
            // DoxHtmlPath is relative ("html") and points at the folder created in the
            // constructor.
            File.WriteAllText(Path.Combine(_strSolutionDir, "App.doxproj"), "<DoxygenConfig><DoxHtmlPath>html</DoxHtmlPath></DoxygenConfig>");
            _host.OpenSolution(Path.Combine(_strSolutionDir, "App.sln"));
        }

        /// <summary>
        /// Answers the dialogs that open next, one action each, from a WinForms timer.
        /// </summary>
        static Timer answerDialogs(params Action<Form>[] answers)
        {
            // Answers are used in the order given, one per dialog; dialogs that appear after the
            // queue is empty are left alone.
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            // Remembers handled forms, so a dialog that is still visible while closing is not
            // answered twice.
            List<Form> answered = new List<Form>();
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // Takes the first visible form that is neither the host window nor already
                // answered.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && !(form is VsHost) && !answered.Contains(form));
                if (dialog != null && queue.Count > 0)
                {
                    answered.Add(dialog);
                    queue.Dequeue()(dialog);
                }
            };
            timer.Start();
            // The caller wraps the timer in using, and disposing a WinForms timer stops the
            // polling.
            return timer;
        }

        static void click(Control parent, string strText)
        {
            Control[] all = parent.Controls.Cast<Control>().ToArray();
            // Looks only at the direct children of parent and strips "&" mnemonic markers, so
            // "&Yes" matches "Yes"; First throws if no button matches.
            all.OfType<Button>().First(button => button.Text.Replace("&", "") == strText).PerformClick();
        }

        [Fact]
        public void StartRegistersCommandsEnabledBySolution()
        {
            // Exactly three commands are expected, compared in sorted order.
            Assert.Equal(new[] { "DoxygenConfig", "DoxygenWindow", "NavigateFromHere" }, _host.Dte.Commands.Registered.Keys.Select(key => key.Substring(PREFIX.Length)).OrderBy(key => key));
            // Ctrl+Q in the editor is expected to be bound to NavigateFromHere.
            Assert.Equal(PREFIX + "NavigateFromHere", _host.EditorBindings[Keys.Control | Keys.Q]);

            openConfigured();
            Assert.True(_host.IsCommandEnabled(PREFIX + "DoxygenWindow"));
            Assert.True(_host.IsCommandEnabled(PREFIX + "NavigateFromHere"));

            _host.CloseSolution();
            // Once the solution is closed, no registered command may report itself enabled.
            Assert.DoesNotContain(_host.Dte.Commands.Registered.Keys, _host.IsCommandEnabled);
        }

        [Fact]
        public void NavigateFromHereActivatesToolWindowOnlyForDocumentedCode()
        {
            openConfigured();
            _host.OpenFile(Path.Combine(_strSolutionDir, "Shape.cs"));

            // With the caret outside any documented member, the tool window must not be activated.
            _host.Editor.SelectionStart = SOURCE.IndexOf("// between");
            _host.RunCommand(PREFIX + "NavigateFromHere");
            Assert.Equal(0, _host.Dte.Windows.ToolWindow.ActivateCount);

            // Inside Area the caret maps to the Lib::Shape Area token, so the window is activated
            // once.
            _host.Editor.SelectionStart = SOURCE.IndexOf("// inside");
            _host.RunCommand(PREFIX + "NavigateFromHere");
            Assert.Equal(1, _host.Dte.Windows.ToolWindow.ActivateCount);
        }

        [Fact]
        public void ConfigureDoxygenCreatesSettingsOnYes()
        {
            // No App.doxproj exists yet, so the solution opens unconfigured.
            _host.OpenSolution(Path.Combine(_strSolutionDir, "App.sln"));
            // The first dialog is a Yes/No prompt; the second holds a single TextBox, which gets
            // the html folder name before OK is clicked.
            using (answerDialogs(box => click(box, "Yes"), form =>
                {
                    form.Controls.OfType<TextBox>().Single().Text = "html";
                    click(form, "OK");
                }))
            {
                // The command runs inside the using block so the timer stays alive while its
                // dialogs are shown.
                _host.RunCommand(PREFIX + "DoxygenConfig");
            }

            Assert.Contains("<DoxHtmlPath>html</DoxHtmlPath>", File.ReadAllText(Path.Combine(_strSolutionDir, "App.doxproj")));
            Assert.True(_host.IsCommandEnabled(PREFIX + "DoxygenWindow"));
        }

        [Fact]
        public void ConfigureDoxygenWritesNothingOnNo()
        {
            _host.OpenSolution(Path.Combine(_strSolutionDir, "App.sln"));
            // Answering No closes the prompt, and no settings form is expected afterwards.
            using (answerDialogs(box => click(box, "No")))
            {
                _host.RunCommand(PREFIX + "DoxygenConfig");
            }

            Assert.False(File.Exists(Path.Combine(_strSolutionDir, "App.doxproj")));
        }

        [Fact]
        public void DoxygenBrowserShowsToolWindow()
        {
            openConfigured();
            // Hiding the window first makes the final assert show that the command made it
            // visible.
            _host.Dte.Windows.ToolWindow.Visible = false;

            _host.RunCommand(PREFIX + "DoxygenWindow");

            Assert.True(_host.Dte.Windows.ToolWindow.Visible);
        }
    }
}
