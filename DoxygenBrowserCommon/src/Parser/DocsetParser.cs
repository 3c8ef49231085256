/*
 * Reads a docset token XML stream and raises an event for each Token element it finds, together
 * with progress events as the stream is consumed. Parse scans the top-level reader and hands each
 * Token subtree to ParserToken. ParserToken collects Path and Anchor itself and passes the
 * TokenIdentifier child to ParserTokenIdentifier, then reports the result through OnAddData. After
 * each token, the stream position divided by its length gives the percent passed to
 * updatePosition. Parse resets the shared _position and _length fields on every call.
 */
using System;
using System.IO;
using System.Xml;
using DoxygenBrowser.Common.Model;
using System.ComponentModel;

namespace DoxygenBrowser.Common.Parser
{
    public class DocsetParser
    {
        /// <summary>
        /// Raised synchronously inside Parse, once per Token element, even when the token lacks
        /// some of its fields.
        /// </summary>
        public event EventHandler<TokenAddedEventArgs> TokenAddedEvent;
        /// <summary>
        /// Carries the percent of the stream consumed and a null user state.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChangedEvent;

        // Elements
        private const string TOKEN_ELEMENT = "Token";
        private const string TOKENS_ELEMENT = "Tokens";
        private const string TOKENIDENTIFIER_ELEMENT = "TokenIdentifier";
        private const string NAME_ELEMENT = "Name";
        private const string APILANGUAGE_ELEMENT = "APILanguage";
        private const string TYPE_ELEMENT = "Type";
        private const string SCOPE_ELEMENT = "Scope";
        private const string PATH_ELEMENT = "Path";
        private const string ANCHOR_ELEMENT = "Anchor";

        /// <summary>
        /// Last reported stream position and the total stream length, both set by Parse and read by
        /// updatePosition.
        /// </summary>
        private long _position = 0;
        private long _length = 0;

        public DocsetParser()
        {

        }

        public void Parse(Stream stream)
        {
            using (XmlTextReader reader = new XmlTextReader(stream))
            {
                // A null resolver keeps the reader from fetching external DTDs or entities.
                reader.XmlResolver = null;
                _position = 0;
                // Length requires a seekable stream; a non-seekable stream throws
                // NotSupportedException here.
                _length = stream.Length;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == TOKEN_ELEMENT)
                            {
                                // ParserToken reads the subtree to its end, so the outer loop
                                // resumes after this Token.
                                ParserToken(reader.ReadSubtree());
                                updatePosition(stream.Position);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

      
        /// <summary>
        /// Reports progress only when the position has moved, so repeated positions raise no event.
        /// For example, position 2500 of length 10000 gives 2500*100/10000 = 25; multiplying before
        /// dividing keeps whole percents. A zero length reports 0 instead of dividing by zero.
        /// </summary>
        void updatePosition(long position)
        {
            if (_position != position)
            {
                _position = position;
                int PercentProgress = 0;

                if (_length != 0)
                {
                    PercentProgress = (int) (_position * 100 / _length);
                }

                onProgressEvent( PercentProgress );
            }
        }

        private void onProgressEvent(int progressPercent)
        {
            if (ProgressChangedEvent != null)
            {
                ProgressChangedEvent(this, new ProgressChangedEventArgs(progressPercent, null));
            }
        }

        private XmlReader createXmlReader(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;

            XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings());
            return reader;
        }

        /// <summary>
        /// If a child appears more than once, the last value wins. If there is no TokenIdentifier,
        /// null is passed on. OnAddData runs once per Token regardless.
        /// </summary>
        private void ParserToken(XmlReader reader)
        {
            TokenIdentifier tokenIdentifier = null;
            FileLocation fileLocation = new FileLocation();

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case TOKENIDENTIFIER_ELEMENT:
                            tokenIdentifier = ParserTokenIdentifier(reader.ReadSubtree());
                            break;
                        case PATH_ELEMENT:
                            {
                                // ReadElementString already moves onto the next node, so the
                                // loop goes on without reading again.
                                fileLocation.Path = reader.ReadElementString();
                                continue;
                            }
                        case ANCHOR_ELEMENT:
                            {
                                fileLocation.Anchor = reader.ReadElementString();
                                continue;
                            }
                    }
                }
                // Steps over the Token start tag itself, text, whitespace and end tags.
                reader.Read();
            }

            OnAddData(tokenIdentifier, fileLocation);
        }

        private TokenIdentifier ParserTokenIdentifier(XmlReader reader)
        {
            TokenIdentifier tokenIdentifier = new TokenIdentifier();

            // Consumes the TokenIdentifier start tag so the loop starts on its children.
            reader.ReadStartElement();
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Every child, known or not, must hold text only; a child with nested elements
                    // makes ReadElementContentAsString throw XmlException. It reads an empty child
                    // too and moves onto the node after the child, so the loop reads no further.
                    switch (reader.Name)
                    {
                        case NAME_ELEMENT:
                            tokenIdentifier.Name = reader.ReadElementContentAsString();
                            break;
                        case APILANGUAGE_ELEMENT:
                            tokenIdentifier.APILanguage = reader.ReadElementContentAsString();
                            break;
                        case TYPE_ELEMENT:
                            tokenIdentifier.Type = reader.ReadElementContentAsString();
                            break;
                        case SCOPE_ELEMENT:
                            {
                                tokenIdentifier.Scope = reader.ReadElementContentAsString();
                                break;
                            }
                        // Unknown children are read and discarded, and matching properties keep
                        // their defaults.
                        default:
                            reader.ReadElementContentAsString();
                            break;
                    }
                    continue;
                }
                reader.Read();
            }

            return tokenIdentifier;
        }

        /// <summary>
        /// Virtual so a subclass can take each token directly. The base version raises
        /// TokenAddedEvent only when it has subscribers.
        /// </summary>
        public virtual void OnAddData(TokenIdentifier tokenIdentifier, FileLocation fileLocation)
        {
            if (TokenAddedEvent != null)
            {
                TokenAddedEvent(this, new TokenAddedEventArgs(tokenIdentifier, fileLocation));
            }
        }
    }
}
