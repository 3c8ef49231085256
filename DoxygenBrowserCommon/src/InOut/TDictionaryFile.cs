/*
 * Holds a flat list of key, file path and anchor entries that can be filled, saved through .NET
 * serialization and then walked by a visitor. Entries go in through AddEntry. GetObjectData writes
 * a version number plus the whole entry list, and the serialization constructor rebuilds the
 * object by reading the same field names. AcceptVisitor hands each stored entry to the visitor in
 * the order it was added.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace DoxygenBrowser.Common.InOut
{
    [Serializable]
    public class TDictionaryFile : ISerializable
    {
        const Int32 VERSION = 1;
        List<TDictionaryEntry> _lstTokens;

        string VERSION_FNAME = "Version";
        string ENTRIES_FNAME = "Entries";

        public TDictionaryFile()
        {
            _lstTokens = new List<TDictionaryEntry>();
        }
                
        /// <summary>
        /// Deserialization constructor; it reads the version and the list under the names
        /// GetObjectData wrote, so renaming either name string breaks loading of data saved
        /// earlier.
        /// </summary>
        public TDictionaryFile(SerializationInfo info, StreamingContext context)
        {
            Int32 iVersion = info.GetInt32(VERSION_FNAME);

            _lstTokens = (List<TDictionaryEntry>)info.GetValue(ENTRIES_FNAME, typeof(List<TDictionaryEntry>));
        }
        
        /// <summary>
        /// Null or empty keys are dropped silently; duplicate keys are kept as separate entries,
        /// and path or anchor may be null.
        /// </summary>
        public void AddEntry(String strKey, String strFilePath, String strAnchor)
        {            
            if(!String.IsNullOrEmpty(strKey))
                _lstTokens.Add(new TDictionaryEntry(strKey,strFilePath,strAnchor));
        }
        
        #region ISerializable Members
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(VERSION_FNAME, VERSION);
            info.AddValue(ENTRIES_FNAME, _lstTokens);
        }
        
        #endregion

        [Serializable]
        public class TDictionaryEntry : ISerializable
        {
            const Int32 VERSION = 1;
            
            public String Key;
            public String FilePath;
            public String Anchor;

            string VERSION_FNAME = "Version";
            string KEY_FNAME = "Key";
            string FILEPATH_FNAME = "FilePath";
            string ANCHOR_FNAME = "Anchor";

            public TDictionaryEntry(String key, String filePath, String anchor)
            {
                Key = key;
                FilePath = filePath;
                Anchor = anchor;
            }

            public TDictionaryEntry()
            {
            }

            /// <summary>
            /// Reads each field by the same name GetObjectData stores it under.
            /// </summary>
            public TDictionaryEntry(SerializationInfo info, StreamingContext context)
            {
                Int32 iVersion = info.GetInt32(VERSION_FNAME);

                Key = info.GetString(KEY_FNAME);
                FilePath = info.GetString(FILEPATH_FNAME);
                Anchor = info.GetString(ANCHOR_FNAME);
            }

            #region ISerializable Members

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue(VERSION_FNAME,VERSION);
                info.AddValue(KEY_FNAME, Key);
                info.AddValue(FILEPATH_FNAME, FilePath);
                info.AddValue(ANCHOR_FNAME, Anchor);
            }

            #endregion
        }

        /// <summary>
        /// Calls the visitor once per entry, in insertion order; with no entries the visitor is
        /// never called.
        /// </summary>
        public void AcceptVisitor(ITDictionaryFileVisitor visitor)
        {
            foreach (TDictionaryEntry item in _lstTokens)
            {
                visitor.VisitEntry(item.Key, item.FilePath, item.Anchor);
            }
        }
    }    
}
