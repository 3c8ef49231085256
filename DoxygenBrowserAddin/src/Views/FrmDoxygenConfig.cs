/*
 * A fixed-size dialog that edits one DoxygenConfig's HTML folder. ShowDialog(config) fills the
 * text box from the config and shows the form modally. It writes the text back only on OK, so
 * Cancel or closing the window leaves the config unchanged. The browse button opens a folder
 * picker that starts at SolutionPath. It stores the chosen folder relative to SolutionPath, or as
 * chosen when no relative path can be made. SolutionPath is read only when browsing, as both the
 * picker's start and the base of the relative path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DoxygenBrowserAddin.Controller;
using DoxygenBrowserAddin.Data;
using DoxygenBrowserAddin.Utils;

namespace DoxygenBrowserAddin.Views
{
    /// <summary>
    /// Edits the HTML folder of a DoxygenConfig; OK writes the text box into the config.
    /// </summary>
    public class FrmDoxygenConfig : Form
    {
        private DoxAddinController _controller;
        private string _strSolutionPath;
        private TextBox _txtDoxHtmlPath;

        public FrmDoxygenConfig(DoxAddinController controller)
        {
            _controller = controller;

            Text = "Doxygen Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(400, 80);

            Label lblDoxHtmlPath = new Label();
            lblDoxHtmlPath.Text = "HTML folder:";
            lblDoxHtmlPath.SetBounds(12, 15, 75, 20);

            _txtDoxHtmlPath = new TextBox();
            _txtDoxHtmlPath.SetBounds(90, 12, 260, 20);

            Button btnBrowse = new Button();
            btnBrowse.Text = "...";
            btnBrowse.SetBounds(356, 10, 32, 23);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(232, 45, 75, 23);

            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(313, 45, 75, 23);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblDoxHtmlPath, _txtDoxHtmlPath, btnBrowse, btnOK, btnCancel });
        }

        #region Properties
        /// <summary>
        /// The solution's folder, which a chosen HTML folder is stored relative to.
        /// </summary>
        public string SolutionPath
        {
            get { return _strSolutionPath; }
            set { _strSolutionPath = value; }
        }
        #endregion Properties

        public DialogResult ShowDialog(DoxygenConfig doxygenConfig)
        {
            _txtDoxHtmlPath.Text = doxygenConfig.DoxHtmlPath;

            // The inherited parameterless ShowDialog runs the modal loop. OK comes from btnOK's
            // DialogResult or from Enter through AcceptButton; Cancel comes from btnCancel or from
            // Esc through CancelButton.
            DialogResult result = ShowDialog();
            if (result == DialogResult.OK)
            {
                // The text is stored exactly as typed, with no check that the folder exists.
                doxygenConfig.DoxHtmlPath = _txtDoxHtmlPath.Text;
            }

            return result;
        }

        void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = SolutionPath;
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    _txtDoxHtmlPath.Text = ExPath.GetRelativePath(SolutionPath, folderBrowserDialog.SelectedPath);
                }
                catch (ArgumentException)
                {
                    // No common base: the folder is kept as chosen.
                    _txtDoxHtmlPath.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }
    }
}
