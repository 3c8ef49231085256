using System;
using System.Windows.Forms;
using DoxygenBrowserAddin.Controller;
using DoxygenBrowserAddin.Properties;

namespace DoxygenBrowserAddin.Views
{
    /// <summary>
    /// The tool window's control: a web browser under a tool strip with Back, Forward and Home.
    /// Visual Studio creates it by its type name, so it keeps a public parameterless constructor.
    /// </summary>
    public class DoxygenBrowser : UserControl
    {
        private DoxAddinController _controller;
        private string _strHomePath;
        private WebBrowser _webBrowser;

        public DoxygenBrowser()
        {
            _webBrowser = new WebBrowser();
            _webBrowser.Dock = DockStyle.Fill;

            ToolStrip toolStrip = new ToolStrip();
            toolStrip.Items.Add("Back", Resources.Back, delegate { _webBrowser.GoBack(); });
            toolStrip.Items.Add("Forward", Resources.Forward, delegate { _webBrowser.GoForward(); });
            toolStrip.Items.Add("Home", Resources.Home, delegate { NavigateHome(); });

            Controls.Add(_webBrowser);
            Controls.Add(toolStrip);
        }

        #region Properties
        /// <summary>
        /// The documentation's HTML folder; empty when no solution is configured.
        /// </summary>
        public string HomePath
        {
            get { return _strHomePath; }
            set { _strHomePath = value; }
        }
        #endregion Properties

        public void SetController(DoxAddinController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Opens the home page of the HTML folder, or a blank page when there is no folder.
        /// </summary>
        public void NavigateHome()
        {
            if (String.IsNullOrEmpty(_strHomePath))
            {
                Navigate("about:blank");
            }
            else
            {
                Navigate(_strHomePath + DoxAddinController.DOXDOC_HOMEPAGE);
            }
        }

        public void Navigate(string strLocation)
        {
            _webBrowser.Navigate(strLocation);
        }
    }
}
