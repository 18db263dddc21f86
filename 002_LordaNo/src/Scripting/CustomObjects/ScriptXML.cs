/*
 * Loads XML from a URL or a string into a ScriptNode tree, whose root scripts read through
 * documentElement. Open validates the URL, downloads the text and parses it, running each stage
 * only while status is still 200; Parse only parses. Both return null on success or the caught
 * exception's message. Failures are recorded in status: 1 for a malformed URL, 400 when the
 * download throws, 2 when parsing fails, and otherwise whatever code the download reports.
 */
using Core = PeldeLia;
using System;
using LordaNo.Scripting.Objects;
using PeldeLia;

namespace LordaNo.Scripting.CustomObjects
{
    internal class ScriptXML : Objects.IDeclaredName
    {
        private ScriptNode MyRoot;
        private FunctionObject MyFunction;
        /// <summary>
        /// Starts at 200, the value that every stage of Open checks before running.
        /// </summary>
        private int MyStatus = 200;

		#region Constructor

        public ScriptXML()
        {
        }

		#endregion
		#region Properties


        #region IDeclaredName Members

        public string Name
        {
            get { return "XML"; }
        }


		#endregion

        public FunctionObject Function
        {
            get { return MyFunction; }
            set { MyFunction = value; }
        }


        public string Open(string NewUrl)
        {
            string Result = null;
            Core.Xml.XmlDocument Doc = new Core.Xml.XmlDocument();
            string Text = null;
            try
            {
                // The Uri is built only to validate the address; a malformed one sets status 1,
                // and Open then returns null without a message.
                Uri X = new Uri(NewUrl);
            }
            catch
            {
                MyStatus = 1;
            }
            if (MyStatus == 200)
            {
                try
                {
                    // The download sets status through its out parameter, so the next check sees
                    // its result.
                    Text = Core.Tools.DownloadText(NewUrl, "GET", null, out MyStatus);
                }
                catch (Exception ex)
                {
                    Result = ex.Message;
                    MyStatus = 400;
                }
            }
            if (MyStatus == 200)
            {
                try
                {
                    Doc.LoadXml(Text);
                    // A document without a root element leaves the previous root in place.
                    if (Doc.DocumentElement != null)
                    {
                        MyRoot = new ScriptNode(Doc.DocumentElement, null);
                    }
                }
                catch (Exception ex)
                {
                    Result = ex.Message;
                    MyStatus = 2;
                }
            }
            return Result;
        }
        public string Parse(string NewXml)
        {
            string Result = null;
            try
            {
                Core.Xml.XmlDocument Doc = new Core.Xml.XmlDocument();
                Doc.LoadXml(NewXml);
                if (Doc.DocumentElement != null)
                {
                    MyRoot = new ScriptNode(Doc.DocumentElement, null);
                }
            }
            catch (Exception ex)
            {
                Result = ex.Message;
                MyStatus = 2;
            }
            return Result;
        }

        /// <summary>
        /// The setter lets scripts replace the root with any node, or with null.
        /// </summary>
        [Declared(Foreign = true)]
        public ScriptNode documentElement { get { return MyRoot; } set { MyRoot = value; } }

        [Declared(Foreign = true)]
        public int status { get { return MyStatus; } }

		#endregion
    }
}
