using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;

namespace LordaNo.CustomValues
{
	/// <summary>
	/// Holds a list of images that are suggested for display with an object
	/// </summary>
	public class ImageList
	{
		/// <summary>
		/// Creates an empty list
		/// </summary>
		public ImageList()
		{
		}

		/// <summary>
		/// Stores the given list itself, not a copy, so later changes to it show up in this object.
		/// </summary>
		public ImageList(List<ImageListItem> NewValue)
		{
			MyValue = NewValue;
		}

		public ImageList(XmlNode M)
		{
			for (XmlNode N = M.FirstChild; N != null; N = N.NextSibling)
				switch (N.Name)
				{
					case "Value":
						// Only Value children are read. Items come back with a null Url, because
						// ToXml never writes Url.
						MyValue.Add(new ImageListItem(N.InnerText, null));
						break;
				}
		}

		public bool Contains(string Image)
		{
			for (int a = 0; a < MyValue.Count; a++)
				if (MyValue[a].Name == Image)
					return true;
			return false;
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not skip the item that follows each removal.
		/// </summary>
		public void ClearUrls()
		{
			for (int a = MyValue.Count - 1; a >= 0; a--)
				if (!string.IsNullOrEmpty(MyValue[a].Url))
					MyValue.RemoveAt(a);
		}

		/// <summary>
		/// Builds a new list. The items are structs, so each one is copied.
		/// </summary>
		public ImageList Duplicate()
		{
			ImageList ret = new ImageList();
			for (int a = 0; a < MyValue.Count; a++)
				ret.Value.Add(MyValue[a]);
			return ret;
		}

		/// <summary>
		/// Reverse the order of all of the images
		/// </summary>
		public void Reverse()
		{
			MyValue.Reverse();
		}

		/// <summary>
		/// Remove an image at a specific index
		/// </summary>
		/// <param name="Index">Where to remove the image</param>
		public void Remove(int Index)
		{
			MyValue.RemoveAt(Index);
		}

		/// <summary>
		/// Move a specific image to the top of the list
		/// </summary>
		/// <param name="Index">Where is the image currently located</param>
		public void MoveToTop(int Index)
		{
			ImageListItem Temp = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(0, Temp);
		}

		/// <summary>
		/// Move a specific image to the end of the list
		/// </summary>
		/// <param name="Index">Where is the image currently located</param>
		public void MoveToEnd(int Index)
		{
			ImageListItem Temp = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Add(Temp);
		}

		/// <summary>
		/// Move an image up (earlier) one spot in the list
		/// </summary>
		/// <param name="Index">Where is the image currently located</param>
		public void MoveUp(int Index)
		{
			// Index 0 throws because the insert position would be -1. MoveDown on the last index
			// throws in the same way.
			ImageListItem Temp = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(Index - 1, Temp);
		}

		/// <summary>
		/// Move an image down (back) one spot in the list
		/// </summary>
		/// <param name="Index">Where is the image currently located</param>
		public void MoveDown(int Index)
		{
			ImageListItem Temp = MyValue[Index];
			MyValue.RemoveAt(Index);
			MyValue.Insert(Index + 1, Temp);
		}

		/// <summary>
		/// Move any image to any index
		/// </summary>
		/// <param name="FromIndex">Where is the image currently located</param>
		/// <param name="ToIndex">Where should the image go</param>
		public void Move(int FromIndex, int ToIndex)
		{
			// ToIndex refers to positions after the removal.
			ImageListItem Temp = MyValue[FromIndex];
			MyValue.RemoveAt(FromIndex);
			MyValue.Insert(ToIndex, Temp);
		}

		/// <summary>
		/// How many images are defined
		/// </summary>
		public int Count
		{
			get
			{
				return MyValue.Count;
			}
		}

		/// <summary>
		/// Get or Set an image at any index
		/// </summary>
		public ImageListItem this[int Index]
		{
			get { return MyValue[Index]; }
			set { MyValue[Index] = value; }
		}

		private List<ImageListItem> MyValue = new List<ImageListItem>();
		/// <summary>
		/// A list of images that should be suggested for display
		/// </summary>
		public List<ImageListItem> Value
		{
			get { return MyValue; }
			set { MyValue = value; }
		}

		public override int GetHashCode()
		{
			return MyValue.GetHashCode();
		}

		/// <summary>
		/// Equals compares list references, but == compares the item names in order, so the two can
		/// disagree.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			return (obj is ImageList && ((ImageList)(obj)).Value == MyValue);
		}

		public static bool operator == (ImageList x, ImageList y)
		{
			// These checks are done on casts to object, which avoids calling this operator again.
			if ((object)x == null && (object)y != null)
				return false;
			if ((object)y == null && (object)x != null)
				return false;
			if ((object)x == null && (object)y == null)
				return true;
			if (x.Value.Count != y.Value.Count)
				return false;
			for (int a = 0; a < x.Value.Count; a++)
			{
				ImageListItem xv = x.Value[a];
				if (xv.Name != y.Value[a].Name)
					return false;
			}
			return true; ;
		}

		public static bool operator != (ImageList x, ImageList y)
		{
			return !(x == y);
		}

		public override string ToString()
		{
			return "ImageList [" + MyValue.Count + " Images]";
		}

		public string ToXml()
		{
			return ToXml("ImageList");
		}

		public string ToXml(string Name)
		{
			HCStringBuilder ret = new HCStringBuilder();
			ret.Append("\t\t\t<" + Name + ">\r\n");
			for (int a = 0; a < MyValue.Count; a++)
				ret.Append("\t\t\t\t<Value>" + Tools.XmlEncode(MyValue[a].Name) + "</Value>\r\n");
			ret.Append("\t\t\t</" + Name + ">\r\n");
			return ret.ToString();
		}
	}

	/// <summary>
	/// Name is what gets saved; a non-empty Url marks items that ClearUrls removes.
	/// </summary>
	public struct ImageListItem
	{
		public string Name;
		public string Url;

		public ImageListItem(string NewName, String NewUrl)
		{
			Name = NewName;
			Url = NewUrl;
		}
	}
}
