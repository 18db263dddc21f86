/*
 * Holds one property row for a properties panel: its type, text and value, read from attributes
 * with defaults, and an optional HelpObject from the first Object child. It also keeps the image
 * folder it was given.
 */
namespace LordaNo.Help
{
    using PeldeLia;
    using PeldeLia.Xml;
    using System;

    internal class HelpProperty
    {
        /// <summary>
        /// These defaults apply when the attributes are missing: type "Button", text "Button1" and
        /// an empty value.
        /// </summary>
        private string MyType = "Button";
        private string MyText = "Button1";
        private string MyValue = string.Empty;
        private HelpObject MyObject;
        private string MyImageFolder;

        public HelpProperty(XmlNode N, string NewImageFolder)
        {
            this.MyImageFolder = NewImageFolder;
            if (N["type"] != null)
            {
                this.MyType = N["type"].Value;
            }
            if (N["text"] != null)
            {
                this.MyText = N["text"].Value;
            }
            if (N["value"] != null)
            {
                this.MyValue = N["value"].Value;
            }
            // The constructor returns as soon as it has read the first Object child, so later
            // children are not visited and Object stays null when there is no Object child.
            for (XmlNode node = N.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.Name == "Object")
                {
                    this.MyObject = new HelpObject(node);
                    return;
                }
            }
        }

        public string ImageFolder =>
            this.MyImageFolder;

        public HelpObject Object =>
            this.MyObject;

        public string Text =>
            this.MyText;

        public string Type =>
            this.MyType;

        public string Value =>
            this.MyValue;
    }
}
