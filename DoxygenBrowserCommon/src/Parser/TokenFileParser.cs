using System;
using System.IO;
using System.Xml;
using DoxygenBrowser.Common.Model;

namespace DoxygenBrowser.Common.Parser
{
    /// <summary>
    /// Parse a Doxygen Tokens.xml file.
    /// </summary>
    public class TokenFileParser
    {                
        const String TOKEN_ELEMENT              = "Token";
        const String TOKENS_ELEMENT             = "Tokens";
        const String TOKENIDENTIFIER_ELEMENT    = "TokenIdentifier";
        const String NAME_ELEMENT               = "Name";
        const String APILANGUAGE_ELEMENT        = "APILanguage";
        const String TYPE_ELEMENT               = "Type";
        const String SCOPE_ELEMENT              = "Scope";
        const String PATH_ELEMENT               = "Path";
        const String ANCHOR_ELEMENT             = "Anchor";

        /// <summary>
        /// Occurs when [token added event].
        /// </summary>
        public event EventHandler<TokenAddedEventArgs> TokenAddedEvent;

        /// <summary>
        /// Initializes a new instance of the TokenFileParser class.
        /// </summary>
        public TokenFileParser()
        {
        }

        /// <summary>
        /// Parsers the specified file string path.
        /// </summary>
        /// <param name="strFilePath">The file string path.</param>
        /// <param name="data">The data.</param>
        public void Parser(String strFilePath, object data)
        {
            using (StreamReader streamReader = new StreamReader(strFilePath))
            {
                Parser(streamReader);
            }
        }

        /// <summary>
        /// Parsers the specified stream reader.
        /// </summary>
        /// <param name="streamReader">The stream reader.</param>
        public void Parser(StreamReader streamReader)
        {
            XmlTextReader reader = new XmlTextReader(streamReader);
            // With no resolver, DTDs and entities that the file refers to outside itself are not
            // loaded.
            reader.XmlResolver = null;

            mainParser(reader);
        }

        /// <summary>
        /// Parsers the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void Parser(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;

            mainParser(reader);
        }

        /// <summary>
        /// The main parser engine.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private void mainParser(XmlReader reader)
        {
            // Scans the whole document and handles only Token elements at any depth. Other
            // elements, including Tokens, are passed over.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == TOKEN_ELEMENT)
                    {
                        // ReadSubtree limits ParserToken to this one Token element, so each Token
                        // raises exactly one event.
                        ParserToken(reader.ReadSubtree());
                    }
                }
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
        /// Parsers the token.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private void ParserToken(XmlReader reader)
        {
            // Stays null when a Token has no TokenIdentifier child, and the event is still raised
            // with null. Path and Anchor default to empty strings.
            TokenIdentifier tokenId = null;
            FileLocation fileLocation = new FileLocation();            

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case TOKENIDENTIFIER_ELEMENT:
                            tokenId = ParserTokenIdentifier(reader.ReadSubtree());
                            break;
                        case PATH_ELEMENT:
                            // ReadElementString needs a text-only element and throws XmlException
                            // if Path holds child elements. It moves onto the node after the end
                            // tag, so the loop goes on without reading again.
                            fileLocation.Path = reader.ReadElementString();
                            continue;
                        case ANCHOR_ELEMENT:
                            fileLocation.Anchor = reader.ReadElementString();
                            continue;
                        default:
                            break;
                    }
                   
                }
                reader.Read();
            }

            // Raised only after the whole Token has been read. If Path or Anchor appears twice,
            // the later value wins.
            OnAddData(tokenId, fileLocation);
        }

        private TokenIdentifier ParserTokenIdentifier(XmlReader reader)
        {
            TokenIdentifier tokenId = new TokenIdentifier();

            // Moves onto and past the TokenIdentifier start tag, so the loop works on its
            // children.
            reader.ReadStartElement();

            while(!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case NAME_ELEMENT:
                            tokenId.Name = reader.ReadElementContentAsString();
                            break;

                        case APILANGUAGE_ELEMENT:
                            tokenId.APILanguage = reader.ReadElementContentAsString();
                            break;

                        case TYPE_ELEMENT:
                            tokenId.Type = reader.ReadElementContentAsString();
                            break;

                        case SCOPE_ELEMENT:
                            tokenId.Scope = reader.ReadElementContentAsString();
                            break;

                        default:
                            reader.ReadElementContentAsString();
                            break;
                    }
                    // Each child, listed or not, must hold only text, or ReadElementContentAsString
                    // throws XmlException; an empty one reads as empty. It moves onto the node after
                    // the child, so the loop goes on without reading again.
                    continue;
                }
                reader.Read();
            }

            // Fields missing from the file stay null, and GetNormName then treats the token as
            // having no known type.
            return tokenId;
        }

        /// <summary>
        /// Called when [add data].
        /// </summary>
        public virtual void OnAddData(TokenIdentifier tokenIdentifier, FileLocation fileLocation)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler<TokenAddedEventArgs> handle = TokenAddedEvent;

            // Event will be null if there are no subscribers
            if (handle != null)
            {
                // Use the () operator to raise the event.
                handle(this, new TokenAddedEventArgs(tokenIdentifier, fileLocation));
            }
        }
    }

    /// <summary>
    /// Carries one parsed token to TokenAddedEvent subscribers. TokenIdentifier may be null when
    /// the Token had no TokenIdentifier element.
    /// </summary>
    public class TokenAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Token identifier.
        /// </summary>
        private TokenIdentifier _tokenIdentifier;

        /// <summary>
        /// File location.
        /// </summary>
        private FileLocation _fileLocation;
        
        /// <summary>
        /// Initializes a new instance of the TokenAddedEventArgs class.
        /// </summary>
        public TokenAddedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TokenAddedEventArgs class.
        /// </summary>
        /// <param name="tokenId">The token id.</param>
        public TokenAddedEventArgs(TokenIdentifier tokenId, FileLocation fileLoc)
        {
            // References are stored as passed, so later changes to either object show through
            // these properties.
            TokenIdentifier = tokenId;
            FileLocation = fileLoc;
        }

        /// <summary>
        /// Gets or sets the token identifier.
        /// </summary>
        /// <value>
        /// The token identifier.
        /// </value>
        public TokenIdentifier TokenIdentifier
        {
            get { return _tokenIdentifier; }
            set { _tokenIdentifier = value; }
        }

        /// <summary>
        /// Gets or sets the file location.
        /// </summary>
        /// <value>
        /// The file location.
        /// </value>
        public FileLocation FileLocation
        {
            get { return _fileLocation; }
            set { _fileLocation = value; }
        }
    }
}
