/*
 * Displays a block of text in a WebFont, either scrollable with a vertical ScrollPlus or fixed,
 * with optional wrapping, zoom, rotation and opacity. Changing Content resets the scroll,
 * re-measures through OnResize and repaints, marshalling both onto the control's thread when
 * needed. OnResize sets the text area Box and the scroll range. OnRender draws into Box, shifted
 * up by the scroll value.
 */
using PeldeLia;
using PeldeLia.Utilities;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	public class TextBoxViewer : HCControl
	{
		/// <summary>
		/// The setter stores a copy, and a scrollable viewer forces top alignment so the text
		/// starts at the scroll origin.
		/// </summary>
		public WebFont WebFont
		{
			get { return MyFont; }
			set
			{
				if (value.VerticalAlign != VAligns.Top && CanScroll)
				{
					MyFont = new WebFont(value);
					MyFont.VerticalAlign = VAligns.Top;
				}
				else
				{
					MyFont = new WebFont(value);
				}
			}
		}

		/// <summary>
		/// Reads 0 and ignores writes when the viewer was built without scaling.
		/// </summary>
		public int FontSize
		{
			get
			{
				if (!CanScale)
				{
					return 0;
				}
				return MyFont.FontSize;
			}
			set
			{
				if (CanScale)
				{
					if (MyFont.FontSize != value)
					{
						MyFont.FontSize = value;
						Invalidate();
					}
				}
			}
		}

		public double ZoomY
		{
			get { return MyZoomY; }
			// Without scaling, the zoom is pinned at 1 whatever is assigned.
			set
			{
				if (!CanScale)
				{
					MyZoomY = 1;
				}
				else
				{
					MyZoomY = value;
				}
			}
		}

		public double Opacity
		{
			get { return MyOpacity; }
			set
			{
				MyOpacity = value;
			}
		}

		public double Angle
		{
			get { return MyAngle; }
			set { MyAngle = value; }
		}

		private void MyScroll_OnValueChanged(object Value)
		{
			Invalidate();
		}

		public string ScriptId
		{ get { return MyScriptId; } set { MyScriptId = value; } }

		public string Content
		{
			get { return MyText; }
			set
			{
				if (MyText != value)
				{
					MyText = value;

					if (MyScroll != null)
					{
						MyScroll.Value = 0;
					}
					if (InvokeRequired)
					{
						Invoke(new VEmpty(OnResize));
					}
					else
					{
						OnResize();
					}

					if (InvokeRequired)
					{
						Invoke(new VEmpty(Invalidate));
					}
					else
					{
						Invalidate();
					}
				}
			}
		}

		protected override void OnResize()
		{
			if (Width > 0 && Height > 0)
			{
				int swidth = Tools.VScrollWidth;

				if (CanScroll)
				{
					if (MyScroll != null)
					{
						MyScroll.Bounds = new HCRectangle(Width - swidth - 1, 0, swidth, Height);
					}
					// The scrollbar takes a right strip of Tools.VScrollWidth plus one pixel, and
					// the text area gets the rest.
					Box = new HCRectangle(0, 0, Width - swidth - 1, Height - 1);
				}
				else
				{
					Box = new HCRectangle(0, 0, Width - 1, Height - 1);
				}

				HCGraphics g = CreateGraphics();
				HCSizeD size;
				// Wrapped text is measured against the box width, and unwrapped text against a
				// 10000 pixel width so long lines stay unbroken.
				if (AllowWrap)
				{
					size = MyFont.Measure(g, MyText, new HCSize(Box.Width, 10000), ZoomY, false, false);
				}
				else
				{
					size = MyFont.Measure(g, MyText, new HCSize(10000, 10000), ZoomY, false, false);
				}
				g.Dispose();

				if (MyScroll != null)
				{
					if (CanScroll && size.Height > Box.Height)
					{
						// The range is how far the content overflows: text 350 high in a box 199
						// high gives Maximum 151.
						MyScroll.Maximum = (int)(size.Height) - Box.Height;
						MyScroll.Visible = true;
					}
					else
					{
						MyScroll.Maximum = 0;
						MyScroll.Visible = false;
					}
				}
			}
		}

		public override void OnRender(HCEvent e)
		{
			base.OnRender(e);
			if (Width > 0 && Height > 0)
			{
				e.Graphics.SaveState();
				e.Graphics.ClipRectangle(new HCRectangle(0, 0, Box.Width, Height), GraphicsClipTypes.Intersect);

				// Opacity runs on a 0 to 100 scale, and the factor 2.55 maps the default 100 to
				// 255.
				HCBrush brush = new HCBrush(new HCColor(Tools.GetArgbPart(Opacity, 2.55), ForeColor));

				if (CanScroll)
				{
					MyFont.Render(e.Graphics, MyText, brush, new HCRectangle(Box.Left, Box.Top - MyScroll.Value, Box.Width, Box.Height), ZoomY, false, false, false, AllowWrap, null, 0, 0);
				}
				else
				{
					// Rotation applies only in the fixed layout, about the control's centre,
					// inside its own saved graphics state.
					if (MyAngle != 0)
					{
						e.Graphics.SaveState();
						e.Graphics.RotateTransformAt((float)MyAngle, Width / 2, Height / 2);
					}
					MyFont.Render(e.Graphics, MyText, brush, new HCRectangle(0, 0, Width - 1, Height - 1), ZoomY, false, false, false, AllowWrap, null, 0, 0);
					if (MyAngle != 0)
					{
						e.Graphics.RestoreState();
					}
				}
				brush.Dispose();

				e.Graphics.RestoreState();
			}
		}

		#region Variables

		private string MyScriptId;

		HCRectangle Box = new HCRectangle();
		private string MyText;
		private WebFont MyFont = new WebFont(string.Empty, FontBase.Normal);
		private double MyZoomY = 1;
		private double MyAngle;
		private double MyOpacity = 100;
		private ScrollPlus MyScroll;
		private bool CanScroll;
		private bool CanScale = true;
		private bool AllowWrap = true;

		#endregion

		public TextBoxViewer(string NewText, bool NewScroll, bool NewScale, bool NewWrap)
		{
			CanScroll = NewScroll;
			CanScale = NewScale;
			AllowWrap = NewWrap;

			MyFont.VerticalAlign = VAligns.Top;

			if (CanScroll)
			{
				MyScroll = new ScrollPlus();
				Controls.Add(MyScroll);
				MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
			}
			else
			{
				// A viewer without a scrollbar is marked disabled.
				Enabled = false;
			}
			// Set directly, so no measuring happens until OnResize runs or Content changes.
			MyText = NewText;
		}
	}
}
