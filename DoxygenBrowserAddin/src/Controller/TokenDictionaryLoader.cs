/*
 * Reads a token file synchronously. Process opens the file as ASCII and hands it to a
 * TokenFileParser. Each token the parser reports is added, under its normalized name and with its
 * file location, to the dictionary created in the constructor. The caller reads TokenDictionary
 * after Process returns.
 */
using System;
using DoxygenBrowser.Common.Parser;
using DoxygenBrowserAddin.Data;
using System.IO;
using System.Text;

namespace DoxygenBrowserAddin.Controller
{
    /// <summary>
    /// Fills a TokenDictionary from a token file, keyed by each token's normalized name.
    /// </summary>
    public class TokenDictionaryLoader
    {
        string _strTokenFilePath;
        TokenDictionary _tokenDictionary;

        public TokenDictionary TokenDictionary
        {
            get { return _tokenDictionary; }
        }

        private void WorkerThreadFunction()
        {
        }

        public TokenDictionaryLoader(string strTokenFilePath)
        {
            _strTokenFilePath = strTokenFilePath;
            // The dictionary exists from construction, so TokenDictionary is never null, even
            // before Process runs.
            _tokenDictionary = new TokenDictionary();
        }

        public bool IsLoading
        {
            // Reports false because Process does all its work before returning.
            get { return false; }
        }
        
        public void Process()
        {            
            TokenFileParser parser = new TokenFileParser();
            // The token file is read as ASCII.
            using (StreamReader streamReader = new StreamReader(_strTokenFilePath, Encoding.ASCII))
            {
                // The handler is attached before parsing starts, so every token the parser reports
                // reaches the dictionary.
                parser.TokenAddedEvent += new EventHandler<TokenAddedEventArgs>(HandleTokenAdded);
                parser.Parser(streamReader);                        
            }
        }

        public void Stop()
        {
        }


        public void HandleTokenAdded(object sender, TokenAddedEventArgs e)
        {
            _tokenDictionary.AddTokenEntry(e.TokenIdentifier.GetNormName(), e.FileLocation);
        }

        public void OnUpdateWorkStatus()
        {
        }

        public void OnCompletedWork()
        {
        }
    }
}
