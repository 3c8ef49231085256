using System;

namespace DoxygenBrowser.Common.Model
{
    /// <summary>
    ///  Represents a location on disk either a file or a file and anchor.
    /// </summary>
    public class FileLocation
    {
        /// <summary>
        /// File path
        /// </summary>
        String _path;
        /// <summary>
        /// anchor
        /// </summary>
        String _anchor;

        /// <summary>
        /// Initializes a new instance of the FileLocation class.
        /// </summary>
        public FileLocation()
        {
            // Empty strings rather than null give callers a string to read, and HasAnchor is false
            // for a default location.
            Path = String.Empty;
            Anchor = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the FileLocation class.
        /// </summary>
        /// <param name="strPath">The file path.</param>
        /// <param name="strAnchor">The anchor, may be empty or null.</param>
        public FileLocation(String strPath, String strAnchor)
        {
            // Values are kept as given. A null anchor is allowed and counts as no anchor.
            Path = strPath;
            Anchor = strAnchor;
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        public String Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Gets the anchor.
        /// </summary>
        /// <value>
        /// The anchor.
        /// </value>
        public String Anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        /// <summary>
        /// Gets a value indicating whether an anchor is in use.
        /// </summary>
        public Boolean HasAnchor
        {
            // Null and empty both mean no anchor, so test this rather than comparing Anchor
            // directly.
            get { return !String.IsNullOrEmpty(Anchor); }
        }
    }
}
