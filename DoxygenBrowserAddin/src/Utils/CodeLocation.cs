using System.Collections.Generic;
using EnvDTE;

namespace DoxygenBrowserAddin.Utils
{
    /// <summary>
    /// The names of the code elements around a point, keyed by the kind of each element.
    /// </summary>
    public class CodeLocation
    {
        private Dictionary<vsCMElement, string> _dicCodeScope;

        public CodeLocation()
        {
            _dicCodeScope = new Dictionary<vsCMElement, string>();
        }

        #region Properties
        public Dictionary<vsCMElement, string> CodeScope
        {
            get { return _dicCodeScope; }
        }
        #endregion Properties
    }
}
