/*
 * A clickable tile that shows one clip-art search result: a thumbnail, a small file-type icon and
 * a title, with a tooltip. One constructor reads a JSON result element and the other walks the
 * child nodes of an XML feed item; both fill the same image, title and URL fields. The tile tracks
 * hover and pressed state, redraws on each change, and raises Click after a mouse release inside
 * its bounds or after the Return key is released.
 */
using System;
using LordaNo;
using LordaNo.CustomValues;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using PeldeLia.Xml;




namespace DalraNia.Controls
{
	public class ClipArtButton : HCControl
	{
		public ClipArtButton(JElement N)
		{ try{
			MyUrl=N.GetString("url");
			MyTitle=N.GetString("titleNoFormatting");
			MyImage=N.GetString("tbUrl");
			// The thumbnail is rewritten only when its last ':' lies after index 6, so a colon
			// inside a leading scheme such as "https:" (index 5) does not trigger it; the text
			// after that colon is appended to a fixed thumbnail prefix.
			int i = MyImage.LastIndexOf(':');
			if (i > 6)
				MyImage="https://encrypted-tbn0.gstatic.com/images?q=tbn:" + MyImage.Substring(i + 1);
			// Any exception while reading the element ends the constructor quietly, keeping
			// whatever fields were already assigned.
			Tip = new HCTooltip(new LangText(N.GetString("width") + " x " + N.GetString("height")), new LangText(N.GetString("originalContextUrl")));
		}catch{}}
		public ClipArtButton(XmlNode N)
		{
			Selectable = true;
			Cursor = HCCursor.Hand;
			XmlNode C = N.FirstChild;
			string Creator = null;
			string Description = null;
			while (C != null)
			{
				switch (C.Name)
				{
					case "media:thumbnail":
						if (C["url"] != null)
							MyImage = C["url"].Value;
						break;
					case "title":
						MyTitle = C.InnerText;
						break;
					case "enclosure":
						if (C["url"] != null)
							MyUrl = C["url"].Value;
						break;
					case "description":
						Description = C.InnerText;
						break;
					case "dc:creator":
						Creator = C.InnerText;
						break;
				}
				C = C.NextSibling;
			}
			// A tooltip is created only if at least one of creator or description has text.
			if (!string.IsNullOrEmpty(Creator) || !string.IsNullOrEmpty(Description))
			{
				Tip = new HCTooltip(new LangText(Creator), new LangText(Description));
			}
		}
		public event VObject Click;
		private string MyImage;
		public string Image
		{
			get
			{
				return MyImage;
			}
		}
		private string MyTitle;
		public string Title
		{
			get
			{
				return MyTitle;
			}
		}
		private string MyUrl;
		public string Url
		{
			get
			{
				return MyUrl;
			}
		}
		protected override void OnGotFocus()
		{
			Invalidate();
		}
		protected override void OnLostFocus()
		{
			Invalidate();
		}
		public override void OnMouseEnter()
		{
			MyOver = true;
			Invalidate();
		}
		public override void OnMouseLeave()
		{
			MyOver = false;
			Invalidate();
		}
		public override void OnMouseDown(HCMouseEvent e)
		{
			Pressed = true;
			Invalidate();
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			Pressed = false;
			Invalidate();
			HCRectangle R = new HCRectangle(0, 0, Width, Height);
			// Click fires only when the release point is still inside the tile, so dragging off
			// before releasing cancels the click.
			if (R.Contains(e.Location))
			{
				if (Click != null)
				{
					Click(this);
				}
			}
		}
		private bool MyPressed;
		private bool Pressed
		{
			get
			{
				return MyPressed;
			}
			set
			{
				MyPressed = value;
			}
		}
		private bool MyOver;
		public override void OnKeyDown(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
			{
				Pressed = true;
				Invalidate();
			}
			base.OnKeyDown(e);
		}
		public override void OnKeyUp(HCKeyEvent e)
		{
			if (e.Key.IsReturn)
			{
				Pressed = false;
				if (Click != null)
				{
					Click(this);
				}
				Invalidate();
			}
		}
		public override void OnRender(HCEvent e)
		{
			var G = e.Graphics;
			HCRectangle R = new HCRectangle(0, 0, Width, Height);
			// Content area is inset 2 pixels and leaves room for the button's shadow.
			HCRectangleD CTR = new HCRectangleD(2, 2, Width - 4 - Art.ShadowOffset, Height - 4 - Art.ShadowOffset);
			// When the tile is disabled, or neither pressed, focused nor hovered, no button
			// background is drawn.
			if (Enabled)
			{
				if (Pressed)
				{
					Art.DrawButton(G, R, PushButtonState.Pressed);
				}
				else if (Focused)
				{
					Art.DrawButton(G, R, PushButtonState.Normal);
				}
				else if (MyOver)
				{
					Art.DrawButton(G, R, PushButtonState.Normal);
				}
			}
			// The lower 15% holds the caption strip and the upper 85% the thumbnail; for a content
			// height of 100 the image gets 85 pixels and the strip 15.
			HCRectangle CR = new HCRectangle((int)CTR.Left, (int)CTR.Top + (int)(CTR.Height * 0.85), (int)CTR.Width, (int)(CTR.Height * 0.15));
			HCRectangle IR = new HCRectangle((int)CTR.Left, (int)CTR.Top, (int)CTR.Width, (int)(CTR.Height * 0.85));
			if (!string.IsNullOrEmpty(MyImage))
			{
				HCImage I = GetClipArtImage(Image);
				if (I != null)
				{
					Art.DrawImageInCentre(G, I, IR);
				}
			}
			if (!string.IsNullOrEmpty(Url))
			{
				int i = Url.LastIndexOf('.');
				if (i > -1)
				{
					// An "svg" extension gets the drawing icon; any other extension gets the image
					// icon; a URL with no '.' gets no icon. The icon is a square as tall as the
					// strip.
					switch (Tools.StringToLower(Url.Substring(i + 1)))
					{
						case "svg":
							Art.DrawImageInCentre(G, ImageManager.Get("Drawing"), new HCRectangle(CR.Left, CR.Top, CR.Height, CR.Height));
							break;
						default:
							Art.DrawImageInCentre(G, ImageManager.Get("Image"), new HCRectangle(CR.Left, CR.Top, CR.Height, CR.Height));
							break;
					}
				}
			}
			if (!string.IsNullOrEmpty(Title))
			{
				// The title fills the strip to the right of the square icon.
				Art.DrawTextInCenter(G, Title, Art.TextHeight, ArtColors.GetTextBrush(MyOver || Focused, Pressed, !Enabled), new HCRectangle(CR.Left + CR.Height, CR.Top, CR.Width - CR.Height, CR.Height));
			}
		}
		private static HCImage GetClipArtImage(string ClipArtImage)
		{
			return ImageCache.GetImage(ClipArtImage, CacheTypes.Forever);
		}
	}
}
