using System.Collections.Generic;
using System.IO;
using PeldeLia.Xml;
using Xunit;

namespace Tests.Editor
{
    /// <summary>
    /// HelpTab/HelpData read the help from Assembly.GetEntryAssembly() and have no public entry point taking a
    /// stream or assembly (everything under HelpTab is internal), so under the test runner only the shipped help
    /// itself can be checked as a whole: that DalraNia carries it under the name AnimatorForm asks for and that it
    /// reads as HelpData reads it. The search page is built from a page read here.
    /// </summary>
    public class HelpTests
    {
        // Job: Help tab - the help AnimatorForm opens ("Hippo." + SoftwareName + ".Help.xml") is in DalraNia and holds pages.
        [Fact]
        public void ShippedHelpIsEmbeddedAndReadsIntoPages()
        {
            var Asm = typeof(DalraNia.Controls.TimelineMoviePlayer).Assembly;
            string Xml;
            using (var S = Asm.GetManifestResourceStream("Hippo." + "Animator" + ".Help.xml"))
            {
                Assert.NotNull(S);
                Xml = new StreamReader(S).ReadToEnd();
            }
            var Doc = new XmlDocument();
            Doc.LoadXml(Xml);
            var Names = new HashSet<string>();
            void Walk(XmlNode N)
            {
                for (var C = N.FirstChild; C != null; C = C.NextSibling)
                {
                    if (C.Name == "Folder") Walk(C);
                    else if (C.Name == "Page")
                    {
                        Assert.True(Names.Add(C["name"].Value), "page names are unique: " + C["name"].Value);
                        Assert.Equal("Title", C.FirstChild.Name);
                    }
                }
            }
            Walk(Doc.DocumentElement);
            Assert.True(Names.Count >= 2);
        }

        // Job: Help search - a hit on a single video of a page (not a video list) lands in the search page's video list.
        [Fact]
        public void SearchHitOnSingleVideoGoesToVideoList()
        {
            var Doc = new XmlDocument();
            Doc.LoadXml("<Page name=\"Clips\"><Title>Clips</Title><Video youtube=\"abc\" duration=\"1:00\">Drawing stars</Video></Page>");
            var Page = new LordaNo.Help.HelpPageData(null, Doc.DocumentElement, null);
            var Hit = new LordaNo.Help.HelpSearchResult(Page, 1);
            Assert.True(Hit.IsVideo);
            var Found = new LordaNo.Help.HelpSearchPage(new List<LordaNo.Help.HelpSearchResult> { Hit }, new List<string> { "stars" });
            Assert.Equal(1, Assert.IsType<LordaNo.Help.HelpVideoListData>(Found[1]).Count);
        }
    }
}
