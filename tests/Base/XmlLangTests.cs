using System;
using System.Collections.Generic;
using System.IO;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Xml;
using Xunit;

namespace Tests.Base
{
    public class XmlLangTests
    {
        // Job: an SVG-like document read, written with ToXML and read again keeps names, nesting and values.
        [Fact]
        public void Xml_ReadWriteRead_KeepsTree()
        {
            var Doc = new XmlDocument();
            Doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n<svg width=\"10\">\r\n\t<!-- note -->\r\n\t<g id=\"a-b\">\r\n" +
                "\t\t<path stroke-width=\"2.5\" d=\"M0 0 L1 1\" title=\"x &amp; &quot;y&quot; &lt;z&gt;\" />\r\n\t\t<text-box>1 &lt; 2 &amp; &#169;</text-box>\r\n\t</g>\r\n</svg>");
            for (int Pass = 0; Pass < 2; Pass++)
            {
                var Path = Doc.GetElementsByTagName("path")[0];
                Assert.Equal("2.5", Path["stroke-width"].Value);
                Assert.Equal("x & \"y\" <z>", Path["TITLE"].Value);
                Assert.Equal("g", Path.ParentNode.Name);
                Assert.Equal("a-b", Path.ParentNode["id"].Value);
                Assert.Equal("svg", Path.ParentNode.ParentNode.Name);
                Assert.Equal("1 < 2 & \u00a9", Doc.GetElementsByTagName("text-box")[0].InnerText);
                Assert.Equal("10", Doc.DocumentElement["width"].Value);
                var Again = new XmlDocument();
                Again.LoadXml(Doc.ToXML());
                Doc = Again;
            }
        }

        // Reader rules: entities, CDATA, bare/unquoted and single-quoted attributes, self-closing tags, and the first-character check.
        [Theory]
        [InlineData("<a v=\"&#65;&apos;&gt;\" />", "v", "A'>")]
        [InlineData("<a v=\"&bogus; x &amp y\" />", "v", "&bogus; x &amp y")]
        [InlineData("<a v=\"p=q/r?s\" />", "v", "p=q/r?s")]
        [InlineData("<a><![CDATA[<b>&amp;</b>]]></a>", null, "<b>&amp;</b>")]
        [InlineData("<a v='x \"y\"'>t</a>", "v", "x \"y\"")]
        public void Xml_ReaderRules(string Source, string Attribute, string Expected)
        {
            var Doc = new XmlDocument();
            Doc.LoadXml(Source);
            var A = Doc.GetElementsByTagName("a")[0];
            Assert.Equal(Expected, Attribute == null ? A.InnerText : A[Attribute].Value);
        }

        // A bare attribute (as ToXML writes a null value) or an unquoted value: the tag must still end at '>'.
        [Fact]
        public void Xml_BareAndUnquotedAttributes_EndTheTag()
        {
            foreach (var Source in new[] { "<r><a checked>t</a><b/></r>", "<r><a w=3>t</a><b/></r>" })
            {
                var Doc = new XmlDocument();
                Doc.LoadXml(Source);
                var A = Doc.DocumentElement.FirstChild;
                Assert.Equal("t", A.InnerText);
                Assert.Single(A.GetAttributes());
                Assert.Equal("b", A.NextSibling.Name);
            }
        }

        [Fact]
        public void Xml_TextBeforeFirstTag_Throws()
        {
            Assert.Throws<FormatException>(() => new XmlDocument().LoadXml(" <a/>"));
        }

        const string Words = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n<Language name=\"USEnglish\">\r\n" +
            "\t<Word name=\"BaseTGreet\">Hello {0}, {1} &amp; {~BaseTName}</Word>\r\n\t<Word name=\"BaseTName\">Tom</Word>\r\n" +
            "\t<Word name=\"BaseTLines\">One {x} {~BaseTNone}\r\n    Two  </Word>\r\n</Language>";

        // Job: words loaded from XML through Lang.Add, then looked up and formatted with Lang.Get.
        [Fact]
        public void Lang_AddThenGet_FormatsPlaceholders()
        {
            Lang.Add(Words);
            Lang.Refresh();
            Assert.Equal("Hello Ann, 3 & 'Tom'", Lang.Get("BaseTGreet", "Ann", 3));
            Assert.Equal("!BaseTMissing", Lang.Get("BaseTMissing"));
        }

        // Lookup rules: '~' arguments, too few arguments, Parse, load-time text fixing, top-up without override.
        [Fact]
        public void Lang_LookupRules()
        {
            Lang.Add(Words);
            Lang.Add(Words.Replace(">Tom<", ">Other<"));
            Lang.Refresh();
            Assert.Equal("Tom", Lang.Get("BaseTName"));
            Assert.Equal("Hello Tom, 1 & 'Tom'", Lang.Get("BaseTGreet", "~BaseTName", 1));
            Assert.Equal("!Bad Language Value BaseTGreet", Lang.Get("BaseTGreet", "only"));
            Assert.Equal("!BaseTMissing", Lang.Get("BaseTMissing", 1));
            Assert.Equal("", Lang.GetWords("BaseTMissing"));
            Assert.Equal("Hello a, b & 'Tom'", Lang.Parse("~BaseTGreet,a,b"));
            Assert.Equal("Tom", Lang.Parse("~BaseTName"));
            Assert.Equal("plain", Lang.Parse("plain"));
            Assert.Equal("One x ~BaseTNone\r\nTwo", Lang.Get("BaseTLines"));
        }

        // Job: with a language chosen that didn't ship (Maltese), an edit in the Language Editor (Lang.SetWords) is that
        // language's: Lang.SaveTempAndSend, run as the program ends, writes it where Lang.Load reads it at the next start.
        [Fact]
        public void LanguageEditorEdit_OfALanguageThatDidNotShip_IsSavedAsThatLanguage() => TestHelpers.InTempHome(() =>
        {
            Lang.Add(Words);
            var Old = DrarevexSettings.Language;
            DrarevexSettings.Language = LanguageNames.Maltese;
            try
            {
                Assert.Equal("Tom", Lang.Get("BaseTName"));
                Lang.SetWords("BaseTName", "Gorg");
                Lang.SaveTempAndSend();
                string Saved = HCIO.Load(SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + Path.DirectorySeparatorChar + "Maltese.xml");
                Assert.Contains("<Word name=\"BaseTName\">Gorg</Word>", Saved);
                Assert.Equal("Tom", Lang.GetWords("BaseTName", LanguageNames.USEnglish));
            }
            finally { DrarevexSettings.Language = Old; }
        });

        // Job: a language saved by LanguageWords.Save reads back through Lang.Add with its text intact.
        [Fact]
        public void LanguageWords_SaveThenAdd_KeepsText()
        {
            var File = Path.Combine(Path.GetTempPath(), "BaseTLang" + Guid.NewGuid() + ".xml");
            try
            {
                new LanguageWords(LanguageNames.Welsh, new Dictionary<string, string> { { "BaseTSaved", "a < b & \"c\" 'd' {0}\r\nz" } }).Save(File);
                Lang.Add(HCIO.Load(File));
                Assert.Equal("a < b & \"c\" 'd' {0}\r\nz", Lang.GetWords("BaseTSaved", LanguageNames.Welsh));
            }
            finally
            {
                System.IO.File.Delete(File);
            }
        }
    }
}
