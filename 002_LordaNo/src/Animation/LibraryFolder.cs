/*
 * Holds a library folder's name and open flag, read from an XML node's attributes and written back
 * by ToXml as a self-closing Folder element, so both must use the attribute names name and open.
 */
using System;
using System.Xml;
using PeldeLia;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
	public class LibraryFolder
	{
		#region Private Properties ===========================================

		private string MyName;
		private bool MyOpen = true;

		#endregion

		#region Constructors =================================================

		public LibraryFolder( string NewName )
		{
			MyName = NewName;
		}

		public LibraryFolder( PeldeLia.Xml.XmlNode N )
		{
			if ( N["name"] != null )
			{
				MyName = N["name"].Value;
			}
			if ( N["open"] != null )
			{
				MyOpen = System.Convert.ToBoolean( N["open"].Value );
			}
		}

		#endregion

		#region Public Properties ============================================

		public string Name
		{
			get { return MyName; }
			set { MyName = value; }
		}

		public bool Open
		{
			get { return MyOpen; }
			set { MyOpen = value; }
		}

		#endregion

		#region Public Methods ===============================================

		public string ToXml()
		{
			// Open is written with bool's ToString, giving True or False, which Convert.ToBoolean
			// in the XML constructor reads back.
			return "\t\t<Folder name=\"" + Name.AttEncode() + "\" open=\"" + Open + "\" />\r\n";
		}

		#endregion
	}
}
