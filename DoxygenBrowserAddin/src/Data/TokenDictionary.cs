/*
 * Maps Doxygen scope keys in "::" form to FileLocations in the HTML docs, and resolves an editor
 * CodeLocation to one of them. Entries come in one at a time through AddTokenEntry. Find builds a
 * key from the location's namespace, class and one member name, each normalized by Scope. It then
 * looks that key up exactly.
 */
using System.Collections.Generic;
using DoxygenBrowser.Common.Model;
using DoxygenBrowserAddin.Utils;
using EnvDTE;
using System.Windows.Forms;

namespace DoxygenBrowserAddin.Data
{
    public class TokenDictionary
    {
        const string CONST_CLASS_MEMBER = "clm";
        const string CONST_CLASS = "cl";
        const string CONST_FILE = "file";
        /// <summary>
        /// Key to location; when keys repeat, the first added entry wins.
        /// </summary>
        Dictionary<string, FileLocation> _dictionaryFileLoc;
        /// <summary>
        /// Counts every AddTokenEntry call, including skipped empty and duplicate keys, so it can
        /// exceed the number of stored entries.
        /// </summary>
        int _iNumEntries = 0;

        public TokenDictionary()
        {
            _dictionaryFileLoc = new Dictionary<string, FileLocation>();
        }

        public int NumEntries
        {
            get { return _iNumEntries; }
        }

        public void AddTokenEntry(string strTokenKey, FileLocation fileLocation)
        {
            // Empty keys and repeats are dropped silently rather than throwing as Dictionary.Add
            // would on a duplicate.
            if (!string.IsNullOrEmpty(strTokenKey) && !_dictionaryFileLoc.ContainsKey(strTokenKey))
            {
                _dictionaryFileLoc.Add(strTokenKey, fileLocation);
            }

            ++_iNumEntries;
        }

        public FileLocation Find(CodeLocation codeLocation)
        {
            FileLocation fileLocation = null;

            string strScope = getScope(codeLocation);

            string strKeyWord = string.Empty;
            string strInnerScope = string.Empty;

            // Member kinds in priority order; the first one present in the location supplies the
            // innermost name.
            vsCMElement[] scopePriority = 
            {
                vsCMElement.vsCMElementFunction, 
                vsCMElement.vsCMElementEvent, 
                vsCMElement.vsCMElementVariable
            };

            foreach (vsCMElement element in scopePriority)
            {
                if (codeLocation.CodeScope.ContainsKey(element))
                {
                    strInnerScope = codeLocation.CodeScope[element];
                    strInnerScope = Data.Scope.Normalizate(strInnerScope);
                    break;
                }
			}

            // Namespace N.M, class C and function F give "N::M::C::F"; with no member kind found
            // the key is just "N::M::C".
            strKeyWord = Scope.Combine(strScope, strInnerScope);
            // Exact, case-sensitive lookup; any mismatch in scope yields null.
            if (_dictionaryFileLoc.ContainsKey(strKeyWord))
            {
                fileLocation = _dictionaryFileLoc[strKeyWord];
            }

            return fileLocation;
        }

        /// <summary>
        /// Builds the outer scope from the namespace and class names only, either of which may be
        /// absent; neither present gives an empty string.
        /// </summary>
        string getScope(CodeLocation codeLocation)
        {
            string strTempScope = string.Empty;
            string strOuterScope = string.Empty;
            if (codeLocation.CodeScope.ContainsKey(vsCMElement.vsCMElementNamespace))
            {
                strOuterScope = codeLocation.CodeScope[vsCMElement.vsCMElementNamespace];
                strOuterScope = Data.Scope.Normalizate(strOuterScope);
            }

            if (codeLocation.CodeScope.ContainsKey(vsCMElement.vsCMElementClass))
            {
                strTempScope = codeLocation.CodeScope[vsCMElement.vsCMElementClass];
                strTempScope = Data.Scope.Normalizate(strTempScope);
            }

            return Scope.Combine(strOuterScope, strTempScope);
        }
    }
}
