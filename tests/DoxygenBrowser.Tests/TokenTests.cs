/*
 * Checks the data side of the browser. It reads Doxygen's tokens XML both through
 * TokenDictionaryLoader and through the event-raising DocsetParser, and it reads a
 * BinaryFormatter-stored TDictionaryFile back through its loader. It also covers saving and
 * loading the DoxygenConfig settings and relative paths from ExPath. location builds a
 * CodeLocation whose namespace is written with dots ("Outer.N"), while the tokens use
 * "Outer::N::C" scopes. The lookups therefore expect both notations to match.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Xml;
using DoxygenBrowser.Common.InOut;
using DoxygenBrowser.Common.Model;
using DoxygenBrowser.Common.Parser;
using DoxygenBrowserAddin.Controller;
using DoxygenBrowserAddin.Data;
using DoxygenBrowserAddin.Utils;
using EnvDTE;
using Xunit;

namespace DoxygenBrowser.Tests
{
    public class TokenTests
    {
        // Laid out as Doxygen writes it, each element on a line of its own, with an empty and an
        // unlisted TokenIdentifier child; COMPACT holds the same with no whitespace between elements.
        const string TOKENS = @"<Tokens>
  <Token>
    <TokenIdentifier>
      <Name>Outer::N::C</Name>
      <Type>cl</Type>
      <Scope/>
      <Unlisted>x</Unlisted>
    </TokenIdentifier>
    <Path>c.html</Path>
  </Token>
  <Token>
    <TokenIdentifier>
      <Name>V</Name>
      <Type>clm</Type>
      <Scope>Outer::N::C</Scope>
    </TokenIdentifier>
    <Path>c.html</Path>
    <Anchor>v</Anchor>
  </Token>
  <Token>
    <TokenIdentifier>
      <Name>F</Name>
      <Type>func</Type>
      <Scope>Outer::N::C</Scope>
    </TokenIdentifier>
    <Path>c.html</Path>
    <Anchor>f</Anchor>
  </Token>
  <Token>
    <TokenIdentifier>
      <Name>c.cs</Name>
      <Type>file</Type>
    </TokenIdentifier>
    <Path>c_8cs.html</Path>
  </Token>
</Tokens>";
        /// <summary>
        /// Removes whitespace only between tags, so "&gt;\n  &lt;Token&gt;" becomes
        /// "&gt;&lt;Token&gt;" and the text values stay unchanged.
        /// </summary>
        static readonly string COMPACT = Regex.Replace(TOKENS, @">\s+<", "><");

        static string write(string strText)
        {
            // Each call creates a new temporary file, so tests never share input.
            string strPath = Path.GetTempFileName();
            File.WriteAllText(strPath, strText);
            return strPath;
        }

        /// <summary>
        /// Scope entries are added from outermost to innermost: namespace, then class, then any
        /// given members.
        /// </summary>
        static CodeLocation location(string strClass, params KeyValuePair<vsCMElement, string>[] inner)
        {
            CodeLocation codeLocation = new CodeLocation();
            codeLocation.CodeScope.Add(vsCMElement.vsCMElementNamespace, "Outer.N");
            codeLocation.CodeScope.Add(vsCMElement.vsCMElementClass, strClass);
            foreach (KeyValuePair<vsCMElement, string> element in inner)
            {
                codeLocation.CodeScope.Add(element.Key, element.Value);
            }
            return codeLocation;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TokenFileIsLoadedAndFoundByCodeLocation(bool bCompact)
        {
            // Process must run before TokenDictionary is read.
            TokenDictionaryLoader loader = new TokenDictionaryLoader(write(bCompact ? COMPACT : TOKENS));
            loader.Process();
            TokenDictionary dictionary = loader.TokenDictionary;

            // The scope holds variable V and then function F; the expected anchor "f" shows the
            // function token is the one found.
            FileLocation function = dictionary.Find(location("C",
                new KeyValuePair<vsCMElement, string>(vsCMElement.vsCMElementVariable, "V"),
                new KeyValuePair<vsCMElement, string>(vsCMElement.vsCMElementFunction, "F")));
            Assert.Equal("f", function.Anchor);
            Assert.Equal("c.html", dictionary.Find(location("C")).Path);
            // An unknown class gives null rather than an exception.
            Assert.Null(dictionary.Find(location("X")));
        }

        [Fact]
        public void TokenIdentifierChildHoldingElementsThrows()
        {
            // The Name child contains an element (<b>) instead of plain text.
            string strPath = write("<Tokens>\n<Token>\n<TokenIdentifier>\n<Name><b>F</b></Name>\n</TokenIdentifier>\n</Token>\n</Tokens>");
            Assert.Throws<XmlException>(() => new TokenFileParser().Parser(strPath, null));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DocsetParserReadsTokensAndEndsAt100(bool bCompact)
        {
            List<string> names = new List<string>();
            List<int> progress = new List<int>();
            DocsetParser parser = new DocsetParser();
            // Each token is recorded as its normalized name plus "#" plus its anchor; a token
            // without Anchor contributes nothing after "#".
            parser.TokenAddedEvent += (sender, e) => names.Add(e.TokenIdentifier.GetNormName() + "#" + e.FileLocation.Anchor);
            parser.ProgressChangedEvent += (sender, e) => progress.Add(e.ProgressPercentage);

            using (FileStream stream = File.OpenRead(write(bCompact ? COMPACT : TOKENS)))
            {
                parser.Parse(stream);
            }

            // The empty Scope and the Unlisted child are expected to leave the class name as
            // "Outer::N::C", and the file token is expected to give an empty name.
            Assert.Equal(new[] { "Outer::N::C#", "Outer::N::C::V#v", "Outer::N::C::F#f", "#" }, names);
            // Whatever the intermediate values, the last reported progress must be 100.
            Assert.Equal(100, progress[progress.Count - 1]);
        }

        [Fact]
        public void TDictionaryFileIsReadBackInOrder()
        {
            TDictionaryFile file = new TDictionaryFile();
            file.AddEntry("Outer::N::C::F", "first.html", "f");
            // Four entries are added, including an empty name and a repeated name, and three
            // entries are expected after loading.
            file.AddEntry("", "empty.html", null);
            file.AddEntry("Outer::N::C::F", "second.html", null);
            file.AddEntry("Outer::N::C", "c.html", null);
            string strPath = Path.GetTempFileName();
            using (FileStream stream = File.Create(strPath))
            {
                // Written with BinaryFormatter, the same format the loader reads back.
                new BinaryFormatter().Serialize(stream, file);
            }

            TDictionaryFileLoader loader = new TDictionaryFileLoader(strPath);
            bool bLoaded = false;
            // The loaded event must fire during Load.
            loader.TokenDictionaryLoaded += (sender, e) => bLoaded = true;
            loader.Load();

            Assert.True(bLoaded);
            Assert.Equal(3, loader.TokenDictionary.NumEntries);
            FileLocation function = loader.TokenDictionary.Find(location("C", new KeyValuePair<vsCMElement, string>(vsCMElement.vsCMElementFunction, "F")));
            // For the repeated name, the first entry added (first.html with anchor "f") is the one
            // expected to be found.
            Assert.Equal("first.html", function.Path);
            Assert.Equal("f", function.Anchor);
            Assert.Equal("c.html", loader.TokenDictionary.Find(location("C")).Path);
        }

        [Fact]
        public void DoxygenConfigRoundTripsAndNeedsDoxHtmlPath()
        {
            string strPath = Path.GetTempFileName();
            DoxygenConfig config = new DoxygenConfig();
            config.DoxHtmlPath = "html";
            config.Save(strPath);

            DoxygenConfig loaded = new DoxygenConfig();
            loaded.Load(strPath);
            Assert.Equal("html", loaded.DoxHtmlPath);

            // A settings file without a DoxHtmlPath element makes Load throw
            // NullReferenceException.
            Assert.Throws<System.NullReferenceException>(() => new DoxygenConfig().Load(write("<DoxygenConfig/>")));
        }

        [Fact]
        public void RelativePathAcrossFoldersAndNoCommonBase()
        {
            // From C:\a\b to C:\a\c\d.txt the common base is C:\a, so the result is one level up,
            // then c\d.txt.
            Assert.Equal(@"..\c\d.txt", ExPath.GetRelativePath(@"C:\a\b", @"C:\a\c\d.txt"));
            // Paths on different drives share no base, which is expected to raise
            // ArgumentException.
            Assert.Throws<System.ArgumentException>(() => ExPath.GetRelativePath(@"C:\a", @"D:\a"));
        }
    }
}
