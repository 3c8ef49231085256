using System;

namespace DoxygenBrowser.Common.InOut
{
    /// <summary>
    /// Called by TDictionaryFile.AcceptVisitor once per entry, in insertion order. The key is never
    /// null or empty, but path and anchor may be null.
    /// </summary>
    public interface ITDictionaryFileVisitor
    {
        /// <summary>
        /// Visits the entry.
        /// </summary>
        /// <param name="strKey">The KEY.</param>
        /// <param name="strPath">The path.</param>
        /// <param name="strAnchor">The anchor.</param>
        void VisitEntry(String strKey, String strPath, String strAnchor);
    }
}
