/*
 * Base type for the add-in's commands, holding each command's short name, button text, tooltip,
 * icon number and hot key, plus the controller that subclasses reach the IDE through. Subclasses
 * call the short constructor, then overwrite the protected fields and override Execute and
 * QueryStatus. The defaults here report the command as supported and enabled, and treat execution
 * as handled.
 */
namespace DoxygenBrowserAddin.Controller
{
    using EnvDTE;

    public class AddInCommand
    {
        protected DoxAddinController _controller;

        protected string _strShortName;
        
        protected string _strButtonText;

        protected string _strToolTipText;

        protected int _iIconID;
        
        protected string _strHotKey;

        /// <summary>
        /// Button text defaults to the short name, with an empty tooltip and hot key and icon 0, so
        /// a subclass must set any other values after this runs.
        /// </summary>
        public AddInCommand(string strShortName, DoxAddinController controller)
        {
            _strShortName = strShortName;
            _controller = controller;
            _strButtonText = strShortName;
            _strToolTipText = string.Empty;
            _iIconID = 0;
            _strHotKey = string.Empty;
        }

        public AddInCommand(string strShortName, string strButtonText, string strToolTipText, int iIconID, string strHotKey, DoxAddinController controller)
        {
            _strShortName = strShortName;
            _strButtonText = strButtonText;
            _strToolTipText = strToolTipText;
            _iIconID = iIconID;
            _controller = controller;
            _strHotKey = strHotKey;
        }

        #region Properties
        public string HotKey
        {
            get { return _strHotKey; }
            set { _strHotKey = value; }
        }

        public string ShortName
        {
            get { return _strShortName; }
        }

        /// <summary>
        /// Fully qualified name, built as the add-in's ProgID, a dot, then the short name (ProgID P
        /// and short name Q give "P.Q"); needs the controller's AddInInstance to be set.
        /// </summary>
        public string CommandName
        {
            get { return _controller.AddInInstance.ProgID + "." + _strShortName; }
        }

        public string ButtonText
        {
            get { return _strButtonText; }
        }

        public string ToolTipText
        {
            get { return _strToolTipText; }
        }

        public int IconID
        {
            get { return _iIconID; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Returning true reports the command as handled.
        /// </summary>
        public virtual bool Execute(vsCommandExecOption executeOption, ref object varIn, ref object varOut)
        {
            return true;
        }
        /// <summary>
        /// Overwrites rather than combines the incoming status, so overrides that call this first
        /// start from supported plus enabled.
        /// </summary>
        public virtual void QueryStatus(vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
        }
        #endregion Methods
    }
}
