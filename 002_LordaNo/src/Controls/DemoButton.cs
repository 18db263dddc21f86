/*
 * A tile built from an XML description that shows an image over a title and raises Click. It
 * raises Click on a mouse release inside its bounds or on releasing Return. Entries in the "pro"
 * category are disabled at construction unless Keyboard.F5 is true then. Disabled tiles ignore
 * input and are drawn faded with a professional-edition badge. Images come through ImageCache's
 * temporary cache.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Xml;
using PeldeLia.Utilities;
namespace LordaNo.Controls
{
	public class DemoButton : HCControl
	{
		public DemoButton(XmlNode N)
		{
			// Reads direct children by name and ignores unknown ones. Missing elements leave their
			// fields null, and render then skips the image or the title.
			for (XmlNode XN = N.FirstChild; XN != null; XN = XN.NextSibling)
			{
				switch (XN.Name)
				{
					case "Image":
						MyImage = XN.InnerText;
						break;
					case "Title":
						MyTitle = XN.InnerText;
						break;
					case "Reference":
						MyReference = XN.InnerText;
						break;
					case "Category":
						// The category is matched after trimming and lowercasing, so " Pro " also
						// counts. Any other category leaves MyPro false.
						if (XN.InnerText.Trim().ToLower() == "pro") MyPro = true;
						break;
				}
			}
			// Check whether this is pro and something
			if (Pro && !Keyboard.F5)
			{
				// This state is set once here and is not rechecked if Keyboard.F5 changes later.
				Enabled = false;
				Selectable = false;
				Cursor = HCCursor.None;
			}
			else
			{
				Selectable = true;
				Cursor = HCCursor.IBeam;
			}
		}
		public event VObject Click;
		private bool MyPro;
		public bool Pro
		{
			get
			{
				return MyPro;
			}
		}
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
		private string MyReference;
		public string Reference
		{
			get
			{
				return MyReference;
			}
		}
		protected override void OnGotFocus()
		{
			// Every handler below does nothing when disabled, so a disabled tile keeps a fixed
			// look.
			if (Enabled) Invalidate();
		}
		protected override void OnLostFocus()
		{
			if (Enabled) Invalidate();
		}
		private bool MyOver;
		public override void OnMouseEnter()
		{
			if (Enabled)
			{
				MyOver = true;
				Invalidate();
			}
		}
		public override void OnMouseLeave()
		{
			if (Enabled)
			{
				MyOver = false;
				Invalidate();
			}
		}
		public override void OnMouseDown(HCMouseEvent e)
		{
			if (Enabled)
			{
				Pressed = true;
				Invalidate();
			}
		}
		public override void OnMouseUp(HCMouseEvent e)
		{
			if (Enabled)
			{
				Pressed = false;
				Invalidate();
				// Now check if the mouse is within bounds
				HCRectangle R = new HCRectangle(0, 0, Width, Height);
				// The press-then-release pair acts as a click only if the release is inside the
				// tile, so dragging off before release cancels it.
				if (R.Contains(e.Location) && Click != null) Click.Invoke(this);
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
		public override void OnKeyDown(HCKeyEvent e)
		{
			if (Enabled)
			{
				// Raise for all keys, even if we don't use it
				if (e.Key.IsReturn)
				{
					Pressed = true;
					Invalidate();
				}
			}
			base.OnKeyDown(e);
		}
		public override void OnKeyUp(HCKeyEvent e)
		{
			if (Enabled)
			{
				// Raise for all keys, even if we don't use it
				if (e.Key.IsReturn)
				{
					// Pairs with the Return press in OnKeyDown. Click fires on release before the
					// repaint.
					Pressed = false;
					// Invoke the click event
					if (Click != null) Click.Invoke(this);
					Invalidate();
				}
			}
		}
		public override void OnRender(HCEvent e)
		{
			HCRectangle R = new HCRectangle(0, 0, Width, Height);
			// The content area sits 2 pixels in from each edge and is also shrunk by the shadow
			// offset on the right and bottom.
			HCRectangleD Inner = new HCRectangleD(2, 2, Width - 4 - Art.ShadowOffset, Height - 4 - Art.ShadowOffset);
			if (Enabled)
			{
				// A button face is drawn only when the tile is pressed, focused or hovered.
				// Otherwise the tile has no frame.
				if (Pressed) Art.DrawButton(e.Graphics, R, PushButtonState.Pressed);
				else if (Focused) Art.DrawButton(e.Graphics, R, PushButtonState.Normal);
				else if (MyOver) Art.DrawButton(e.Graphics, R, PushButtonState.Over);
				// Draw defaults don't matter
			}
			// The image takes the top 75% of the content area and the title the bottom 25%.
			// Example: a content height of 60 gives a 45-pixel image area and a 15-pixel text
			// strip.
			HCRectangle TextArea = new HCRectangle((int)Inner.Left, (int)Inner.Top + (int)(Inner.Height * 0.75), (int)Inner.Width, (int)(Inner.Height * 0.25));
			HCRectangle ImageArea = new HCRectangle((int)Inner.Left, (int)Inner.Top, (int)Inner.Width, (int)(Inner.Height * 0.75));
			if (!String.IsNullOrEmpty(Image))
			{
				// The Image value, prefixed with a content folder path, is URL-encoded and passed
				// as a query parameter. If no image comes back, the image area is simply left
				// empty.
				HCImage Img = GetDemoImage("http://www.imagehost.example/Image.aspx?Zoom=150px&Quality=80&Url=" + Tools.UrlEncode("Content\\Files\\" + Image));
				if (Img != null)
				{
					if (!Enabled)
					{
						// Disabled tiles show the image at 0.3 strength with a 20-pixel pro badge
						// and a localized label in the top-left corner.
						Art.DrawImageCentredDisabled(e.Graphics, Img, ImageArea, 0.3f);
						Art.DrawAddition(e.Graphics, Additions.Pro, new HCRectangle(ImageArea.Left + 2, ImageArea.Top + 2, 20, 20));
						Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("ProfessionalEdition"), Art.TextHeight * 0.75, ArtColors.TextBrush, new HCRectangle(ImageArea.Left + 24, ImageArea.Top + 2, ImageArea.Width - 26, 20));
					}
					else
					{
						Art.DrawImageInCentre(e.Graphics, Img, ImageArea);
					}
				}
			}
			if (!String.IsNullOrEmpty(Title)) Art.DrawTextInCenter(e.Graphics, Title, Art.TextHeight, ArtColors.GetTextBrush((MyOver || Focused), Pressed, !Enabled), TextArea);
		}
		/// <summary>
		/// Images go through the temporary cache, so repeated repaints do not fetch the same
		/// picture again.
		/// </summary>
		private static HCImage GetDemoImage(string DemoImage)
		{
			return ImageCache.GetImage(DemoImage, CacheTypes.Temp);
		}
	}
}
