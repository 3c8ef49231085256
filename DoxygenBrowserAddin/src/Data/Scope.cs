/*
 * Turns dotted code-model names into C++-style scopes and joins two scopes with "::", dropping
 * empty parts.
 */
using System;

namespace DoxygenBrowserAddin.Data
{
    static public class Scope
    {
        /// <summary>
        /// Replaces each dot with "::": "A.B.C" gives "A::B::C", a name with no dot comes back
        /// unchanged, and an empty string stays empty.
        /// </summary>
        static public string Normalizate(String strNamespace)
        {
            string strCppScope = String.Empty;

            string[] lstScopes = strNamespace.Split('.');
            for (int i = 0; i < lstScopes.Length; ++i)
            {
                strCppScope += lstScopes[i];
                if (i != (lstScopes.Length - 1))
                {
                    strCppScope += "::";
                }
            }

            return strCppScope;
        }

        /// <summary>
        /// Joins with "::" only when both parts are non-empty: ("A","B") gives "A::B", ("","B")
        /// gives "B", and two empty or null parts give an empty string.
        /// </summary>
        static public string Combine(String strScope1, String strScope2)
        {
            string strCombineScope = String.Empty;

            if ((!String.IsNullOrEmpty(strScope1)) && (!String.IsNullOrEmpty(strScope2)))
            {
                strCombineScope = strScope1 + "::" + strScope2;
            }
            else if (!String.IsNullOrEmpty(strScope1))
            {
                strCombineScope = strScope1;
            }
            else if (!String.IsNullOrEmpty(strScope2))
            {
                strCombineScope = strScope2;                
            }

            return strCombineScope;                
        }
    }
}
