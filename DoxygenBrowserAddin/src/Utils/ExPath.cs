/*
 * Builds a backslash-separated path leading from absolutePath to relativeTo by finding their
 * shared leading segments and replacing the rest of absolutePath with ".." steps.
 */
namespace DoxygenBrowserAddin.Utils
{
    using System;
    using System.Text;

    public static class ExPath
    {
        public static String GetRelativePath(String absolutePath, String relativeTo)
        {
            var absolutes = absolutePath.Split('\\');
            var relatives = relativeTo.Split('\\');
            var len = absolutes.Length < relatives.Length ? absolutes.Length : relatives.Length;
            var lastCommonRoot = -1;
            int index;
            
            // find common root
            for (index = 0; index < len; index++)
                if (absolutes[index] == relatives[index])
                    lastCommonRoot = index;
                else
                    break;
            
            // Paths whose first segments differ, such as ones on different drives, have no shared
            // start and are rejected.
            if (lastCommonRoot == -1)
                throw new ArgumentException("Paths do not have a common base");

            var relativePath = new StringBuilder();

            // add on .. for each directory in absolutePath after the common root
            for (index = lastCommonRoot + 1; index < absolutes.Length; index++)
                if (absolutes[index].Length > 0)
                    relativePath.Append("..\\");

            // add on folders to reach relativeTo from common root
            for (index = lastCommonRoot + 1; index < relatives.Length - 1; index++)
                relativePath.Append(relatives[index] + "\\");

            // Example: "C:\a\b" to "C:\a\c\d.txt" shares up to "a", adds "..\" for "b", then "c\"
            // and "d.txt", giving "..\c\d.txt".
            relativePath.Append(relatives[relatives.Length - 1]);

            return relativePath.ToString();
        }
    }
}
