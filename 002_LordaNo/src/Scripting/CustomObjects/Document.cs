/*
 * Presents a movie to scripts as a document with title, body and location. Setting Movie copies
 * Title and Filename into this object's fields, so later script writes to title or location change
 * only these copies, not the movie.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;

namespace LordaNo.Scripting.CustomObjects
{
	class Document
	{
		Movie	MyMovie;
		string	MyTitle;
		string	MyLocation;

		public event VObjectString OnNewLocation;


		public Document()
		{
		}


		public Movie Movie
		{
			get{return MyMovie;}
			set
			{
				MyMovie=value;
				if(MyMovie!=null)
				{
					MyTitle=MyMovie.Title;
					MyLocation=MyMovie.Filename;
				}
				else
				{
					MyTitle=null;
					MyLocation=null;
				}
			}
		}

		[Declared(Foreign=true)]
		public String title
		{
			get
			{
				if(MyTitle==null)
				{
					return null;
				}
				return MyTitle;
			}
			set{MyTitle=value;}
		}

		[Declared(Foreign=true)] public Object body
		{
			get{return null;}
		}

		[Declared(Foreign=true)]
		public String location
		{
			get{return MyLocation;}
			set
			{
				// Assigning the current value again raises no OnNewLocation event.
				if(value!=MyLocation)
				{
					MyLocation=value;
					if(OnNewLocation!=null)
					{
						OnNewLocation(this,MyLocation);
					}
				}
			}
		}
	}
}
