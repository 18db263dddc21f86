/*
 * Holds the label of one menu bar button. The label comes from the "text" attribute and defaults
 * to "~File".
 */
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace LordaNo.Help
{
    class HelpMenuButton
    {
        string MyText = "~File";
        public HelpMenuButton(XmlNode N)
        {
            if (N["text"] != null) MyText = N["text"].Value;
        }

        public string Text { get { return MyText; } }
    }
}
