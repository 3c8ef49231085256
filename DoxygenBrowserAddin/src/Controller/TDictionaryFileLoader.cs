/*
 * Loads the binary file named at construction into a TokenDictionary. Load deserializes a
 * TDictionaryFile with BinaryFormatter and has it walk its entries through VisitEntry, which adds
 * each key with a FileLocation of path and anchor. It raises TokenDictionaryLoaded after the file
 * is closed. The dictionary is created with the loader and never replaced, so calling Load again
 * adds to the same one.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DoxygenBrowser.Common.InOut;
using DoxygenBrowser.Common.Model;
using DoxygenBrowserAddin.Data;

namespace DoxygenBrowserAddin.Controller
{
    /// <summary>
    /// Fills a TokenDictionary from a binary TDictionaryFile, then raises TokenDictionaryLoaded.
    /// </summary>
    public class TDictionaryFileLoader : ITDictionaryFileVisitor
    {
        string _strTDictionaryPath;
        TokenDictionary _tokenDictionary;

        public event EventHandler TokenDictionaryLoaded;

        public TDictionaryFileLoader(string strTDictionaryPath)
        {
            _strTDictionaryPath = strTDictionaryPath;
            _tokenDictionary = new TokenDictionary();
        }

        public TokenDictionary TokenDictionary
        {
            get { return _tokenDictionary; }
        }

        public void Load()
        {
            // A missing file, or a stream that does not hold a TDictionaryFile, throws out of Load
            // before the event is raised.
            using (FileStream stream = File.OpenRead(_strTDictionaryPath))
            {
                TDictionaryFile tDictionaryFile = (TDictionaryFile)new BinaryFormatter().Deserialize(stream);
                tDictionaryFile.AcceptVisitor(this);
            }

            if (TokenDictionaryLoaded != null)
            {
                TokenDictionaryLoaded(this, EventArgs.Empty);
            }
        }

        #region ITDictionaryFileVisitor Members
        public void VisitEntry(String strKey, String strPath, String strAnchor)
        {
            _tokenDictionary.AddTokenEntry(strKey, new FileLocation(strPath, strAnchor));
        }
        #endregion
    }
}
