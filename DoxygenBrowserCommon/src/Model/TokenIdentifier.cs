using System;

namespace DoxygenBrowser.Common.Model
{
    /// <summary>
    /// Represents the information about each dictionary entry.
    /// </summary>
    public class TokenIdentifier
    {        
        /// <summary>
        /// Codes are compared with the Type text read from the token file. CONST_CL and CONST_CLASS
        /// share "cl", and CONST_CLM and CONST_CLASS_MEMBER share "clm", so either name matches the
        /// same tokens. A switch may list only one name from each pair, because duplicate case
        /// values do not compile.
        /// </summary>
        public const String CONST_CL        = "cl";
        public const String CONST_CLASS     = "cl";
        public const String CONST_CLASS_MEMBER = "clm";
        public const String CONST_CLM       = "clm";
        public const String CONST_DATA      = "data";
        public const String CONST_ECONST    = "econst";
        public const String CONST_EVENT     = "event";
        public const String CONST_FFUNC     = "ffunc";
        public const String CONST_FILE      = "file";
        public const String CONST_FUNC      = "func";
        public const String CONST_INTF      = "intf";
        public const String CONST_INTFM     = "intfm";
        public const String CONST_MACRO     = "macro";
        public const String CONST_PROPERTY  = "property";
        public const String CONST_TDEF      = "tdef";
        public const String CONST_TMPLT     = "tmplt";

        /// <summary>
        /// Contains the name of the token
        /// </summary>
        private String _name;

        /// <summary>
        /// Contains the language the token was found in.
        /// </summary>
        private String _apiLanguage;

        /// <summary>
        /// Contains the type of item we found.
        /// </summary>
        private String _type;

        /// <summary>
        /// Contains the scope of the found item.
        /// </summary>
        private String _scope;

        /// <summary>
        /// Gets or sets the virtualized name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the Api language
        /// </summary>
        /// <value>
        /// The Api language.
        /// </value>
        public String APILanguage
        {
            get {return _apiLanguage;}
            set{_apiLanguage = value;}
        }

        /// <summary>
        /// Gets or sets the Type of this token.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public String Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        public String Scope
        {
            get { return _scope; }
            set { _scope = value; }
        }

        /// <summary>
        /// Constructs the norm name.
        /// </summary>
        /// <returns>
        /// the normal name for the parser.
        /// </returns>
        public String GetNormName()
        {
            // Starts empty, so file, macro, tdef and tmplt tokens and any unlisted Type give an
            // empty string.
            String normName= String.Empty;

            // A null Type matches no case and leaves the result empty instead of throwing.
            switch (Type)
            {
                case CONST_CLM:
                case CONST_PROPERTY:
                case CONST_FUNC:
                case CONST_DATA:
                case CONST_EVENT:
                case CONST_ECONST:
                case CONST_FFUNC:
                case CONST_INTF:
                case CONST_INTFM:
                    // Scope "Foo" and Name "Bar" give "Foo::Bar". A null Scope joins as empty,
                    // giving "::Bar".
                    normName = Scope + "::" + Name;
                    break;
                case CONST_CL:
                    // Class tokens use the bare name with no scope prefix.
                    normName = Name;
                    break;
                case CONST_FILE:
                    break;
                case CONST_MACRO:
                    break;
                case CONST_TDEF:
                    break;
                case CONST_TMPLT:
                    break;
            }

            return normName;
        }
    }
}
