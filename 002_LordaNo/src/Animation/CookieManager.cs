/*
 * Keeps named text values with expiry dates for a Movie and persists them in an XML file beside
 * the movie file. Values are read lazily: SetCookie, GetCookie and RemoveCookie first call Load,
 * which fills the dictionary only once until Clear resets the Loaded flag. Changes only mark the
 * store unsaved. Nothing reaches disk until Save, which writes the remaining values or deletes the
 * file when none are left.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using PeldeLia;

namespace LordaNo.Animation
{
    internal struct CookieValue
    {
        public string Name;
        public string Text;
        public DateTime Expires;

        public CookieValue(string NewName, string NewText, DateTime NewExpires)
        {
            Name = NewName;
            Text = NewText;
            Expires = NewExpires;
        }

        /// <summary>
        /// A node without a name gets an empty one, which Load then skips. A node without an
        /// expires attribute expires today, so it stays readable through the rest of today.
        /// </summary>
        public CookieValue(PeldeLia.Xml.XmlNode N)
        {
            Text = N.InnerText;
            if (N["name"] != null) Name = N["name"].Value;
            else Name = string.Empty;
            if (N["expires"] != null) Expires = Tools.StringToDateTime(N["expires"].Value);
            else Expires = DateTime.Today;
        }

        public string ToXML()
        {
            return "\t<Cookie name=\"" + Tools.AttEncode(Name) + "\" expires=\"" + Tools.DateToString(Expires) + "\" >" + Tools.XmlEncode(Text) + "</Cookie>\r\n";
        }
    }

    public class CookieManager
    {
        private Movie MyMovie;
        private bool MyLoaded;
        private Dictionary<string, CookieValue> MyValues = new Dictionary<string, CookieValue>();
        /// <summary>
        /// True when memory matches the file. It starts true, so a manager that never changes
        /// anything writes nothing on Save.
        /// </summary>
        private bool MySaved = true;
        public CookieManager(Movie NewMovie)
        {
            MyMovie = NewMovie;
        }

        private bool Loaded
        {
            get { return MyLoaded; }
            set { MyLoaded = value; }
        }

        /// <summary>
        /// Forgets the values without touching the file and clears Loaded, so the next access reads
        /// the file again.
        /// </summary>
        public void Clear()
        {
            MyValues.Clear();
            Loaded = false;
            MySaved = true;
        }

        private void Load()
        {
            if (!Loaded)
            {
                // Loaded is set before reading, so a missing or unreadable file is not retried. A
                // parse failure is swallowed and keeps whatever cookies were added before it.
                Loaded = true;
                MySaved = true;
                MyValues.Clear();
                string FileName = GetFilename();
                if (FileName != null && System.IO.File.Exists(FileName))
                {
                    try
                    {
                        PeldeLia.Xml.XmlDocument Doc = new PeldeLia.Xml.XmlDocument();
                        Doc.LoadXml(HCIO.Load(FileName));
                        PeldeLia.Xml.XmlNode Node;
                        DateTime Today = DateTime.Today;
                        for(Node = Doc.DocumentElement.FirstChild; Node != null; Node = Node.NextSibling)
                        {
                            CookieValue NewCookie = new CookieValue(Node);
                            // Unnamed cookies and cookies dated before today are dropped while
                            // loading.
                            if (!string.IsNullOrEmpty(NewCookie.Name) && NewCookie.Expires >= Today)
                            {
                                MyValues.Add(NewCookie.Name, NewCookie);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces everything from the last dot onward, so "Intro.movie" becomes
        /// "Intro_Cookies.xml"; a name with no dot gets the suffix appended. Returns null while the
        /// movie has no file name, in which case Load reads nothing and Save writes nothing.
        /// </summary>
        private string GetFilename()
        {
            if (!string.IsNullOrEmpty(MyMovie.Filename))
            {
                string FileName = MyMovie.Filename;
                int i = FileName.LastIndexOf('.');
                if (i == -1) i = FileName.Length;
                FileName = FileName.Substring(0, i) + "_Cookies.xml";
                return FileName;
            }
            return null;
        }

        /// <summary>
        /// Accepts only letters, digits and underscores. A null or empty name, or any other
        /// character, throws with the ~ErrorCookieName message, so the return value is always true.
        /// </summary>
        private bool TestName(string Name)
        {
            if (string.IsNullOrEmpty(Name)) throw new Exception("~ErrorCookieName");
            char Ch;
            for (int i = 0; i < Name.Length; i++)
            {
                Ch = Name[i];
                if (!char.IsLetterOrDigit(Ch) && Ch != '_') throw new Exception("~ErrorCookieName");
            }
            return true;
        }

        public void SetCookie(string Name, string Text, int Days)
        {
            if (Text == null) Text = string.Empty;
            TestName(Name);
            // The limit counts UTF-8 bytes, not characters: 4095 bytes passes, but 2048 two-byte
            // characters (4096 bytes) throw.
            int NumBytes = Encoding.UTF8.GetByteCount(Text);
            if (NumBytes > 4095) throw new Exception("~ErrorCookieToBig");
            Load();
            // At most 19 cookies are kept. Replacing an existing name is still allowed when the
            // store is full.
            if (MyValues.Count >= 19 && !MyValues.ContainsKey(Name)) throw new Exception("~ErrorCookiesFull");

            if (MyValues.ContainsKey(Name)) MyValues.Remove(Name);
            // Days of -1 or less only removes the old entry, so it acts as a delete. Days of 0
            // expires today and is still readable today; 7 set on a Monday expires the next
            // Monday.
            if (Days > -1)
            {
                DateTime Expire = DateTime.Today.AddDays(Days);
                MyValues.Add(Name, new CookieValue(Name, Text, Expire));
            }
            MySaved = false;
        }

        public string GetCookie(string Name)
        {
            TestName(Name);
            Load();
            if (MyValues.ContainsKey(Name))
            {
                CookieValue Cookie = MyValues[Name];
                // An entry whose date has passed is dropped from memory and reported as missing.
                if (Cookie.Expires < DateTime.Today)
                {
                    MyValues.Remove(Name);
                    return null;
                }
                return Cookie.Text;
            }
            return null;
        }

        public void RemoveCookie(string Name)
        {
            TestName(Name);
            Load();
            if (MyValues.ContainsKey(Name))
            {
                MyValues.Remove(Name);
                MySaved = false;
            }
        }

        /// <summary>
        /// Unlike Clear, this marks the store changed and saves at once, which deletes the file
        /// when a file name exists.
        /// </summary>
        public void DeleteAll()
        {
            MyValues.Clear();
            MySaved = false;
            Save();
        }

        /// <summary>
        /// Writes nothing unless there are unsaved changes and a file name. An empty store removes
        /// the file instead of writing an empty root. Write and delete errors are swallowed, and
        /// afterwards the store counts as saved in every case.
        /// </summary>
        public void Save()
        {
            string Filename = GetFilename();
            if (Filename != null && !MySaved)
            {
                if (MyValues.Count > 0)
                {
                    HCStringBuilder Out = new HCStringBuilder();
                    Out.Append("<Cookies>\r\n");
                    Dictionary<string, CookieValue>.Enumerator E = MyValues.GetEnumerator();
                    while (E.MoveNext()) Out.Append(E.Current.Value.ToXML());
                    Out.Append("</Cookies>\r\n");
                    try
                    {
                        HCIO.Save(Filename, Out.ToString());
                    }
                    catch
                    {
                    }
                }
                else if (File.Exists(Filename))
                {
                    try
                    {
                        File.Delete(Filename);
                    }
                    catch
                    {
                    }
                }
            }
            MySaved = true;
        }
    }
}
