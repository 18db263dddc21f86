/*
 * Shows a named property row that edits a PixelSize through two text boxes, one for X and one for
 * Y. Reading Value parses both boxes, clamps each coordinate to [Min, Max] and writes the clamped
 * number back into a box that held a value outside that range. Edits and focus loss in either box
 * compare the parsed value with the cached MyValue; when they differ, the cache is updated and
 * OnChanged is raised. In XY mode the boxes are hidden and OnRender draws the cached coordinates
 * as bold text instead. Language and interface-size subscriptions made in the constructor are
 * removed in Dispose.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	public class PropertyPixelSize : HCControl, IPropertyInput
	{
		PropertyName MyName = new PropertyName();
		HCTextBox MyTextX = new HCTextBox();
		HCTextBox MyTextY = new HCTextBox();
		
		public PropertyPixelSize()
		{
			Controls.Add(MyName);
			Controls.Add(MyTextX);
			Controls.Add(MyTextY);

			// Text boxes are two pixels shorter than the row, so OnResize centers them with one
			// pixel above and one below.
			Height = Art.PropertyMediumHeight;
			MyTextX.Height = Height - 2;
			MyTextY.Height = Height - 2;

			// Both boxes share the same two handlers, so an edit in either one goes through a
			// single comparison against MyValue.
			MyTextX.TextChanged += new VObject(MyTextX_TextChanged);
			MyTextX.LostFocus += new VObject(MyTextX_LostFocus);
			MyTextY.TextChanged += new VObject(MyTextX_TextChanged);
			MyTextY.LostFocus += new VObject(MyTextX_LostFocus);
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}

		public override void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
			base.Dispose();
		}

		public event VObject OnChanged;

		/// <summary>
		/// The default bounds span the whole int range, so no clamping happens until a caller
		/// narrows them.
		/// </summary>
		public int Max = Int32.MaxValue;
		public int Min = Int32.MinValue;

		PixelSize MyValue;

		public PixelSize Value
		{
			get
			{
				// When clamping changes a coordinate, that box's text is rewritten with the
				// clamped number and its caret and selection are restored. For example, with Max
				// 100, typing "150" in X yields X = 100 and the box then shows "100".
				PixelSize Result = new PixelSize(Tools.ToDouble(MyTextX.Text),Tools.ToDouble(MyTextY.Text));
				if (Result.X > Max) {Result.X = Max;}
				else if (Result.X < Min) {Result.X = Min;}

				if (Result.Y > Max) {Result.Y = Max;}
				else if (Result.Y < Min) {Result.Y = Min;}

				
				if (Result.X != Tools.ToDouble(MyTextX.Text)) 
				{
					int SelectionStart = MyTextX.SelectionStart;
					int SelectionLength = MyTextX.SelectionLength;
					MyTextX.Text = ToMoney(Result.X);
					MyTextX.SelectionStart = SelectionStart;
					MyTextX.SelectionLength = SelectionLength;
				}
				if (Result.Y != Tools.ToDouble(MyTextY.Text)) 
				{
					int SelectionStart = MyTextY.SelectionStart;
					int SelectionLength = MyTextY.SelectionLength;
					MyTextY.Text = ToMoney(Result.Y);
					MyTextY.SelectionStart = SelectionStart;
					MyTextY.SelectionLength = SelectionLength;
				}
				return Result;
			}
			set
			{
				// MyValue is stored before the texts are written, and Invalidate repaints the
				// XY-mode rendering, which reads MyValue.
				if (MyValue != value)
				{
					MyValue = value;
					MyTextX.Text = ToMoney(value.X);
					MyTextY.Text = ToMoney(value.Y);
					Invalidate();
				}
			}
		}

		bool MyXY;

		public bool XY
		{
			get {return MyXY;}
			set 
			{
				MyXY = value;
				// XY mode shrinks the row to text height and hides both boxes; OnRender then draws
				// MyValue as bold text where the boxes were.
				if (value) {Height = (int)Math.Ceiling(Art.TextHeight);}
				else {Height = Art.PropertyMediumHeight;}
				MyTextX.Visible = !value;
				MyTextY.Visible = !value;
				MyName.Enabled = !value;
			}
		}

		void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertyMediumHeight;
			MyTextX.Height = Height - 2;
			MyTextY.Height = Height - 2;
		}

		public LangText Help
		{
			get {return MyName.Help;}
			set {MyName.Help = value;}
		}

		protected override void OnEnabledChanged()
		{
			MyTextX.Enabled = Enabled;
			MyTextY.Enabled = Enabled;
		}

		public override void OnMouseDown(HCMouseEvent e)
		{
			MyTextX.Focus();					
			base.OnMouseDown(e);
		}

		void HippoSettings_OnLanguageChanged()
		{
			MyName.Refresh();
			Invalidate();
		}

		public LangText Name 
		{
			get {return MyName.Text;}
			set {MyName.Text = value;}
		}

		void MyTextX_LostFocus(object sender)
		{
			// Only a parsed value that differs from the cached one is stored and reported, and
			// OnChanged is raised only when both coordinates lie within [Min, Max].
			if (Value != MyValue) 
			{
				MyValue = Value;
				if (OnChanged != null && MyValue.X >= Min && MyValue.X <= Max && MyValue.Y >= Min && MyValue.Y <= Max)
				{
					OnChanged(this);
				}
			}
		}

		void MyTextX_TextChanged(object sender)
		{
			if (Value != MyValue) 
			{
				MyValue = Value;
				if (OnChanged != null && MyValue.X >= Min && MyValue.X <= Max && MyValue.Y >= Min && MyValue.Y <= Max)
				{
					OnChanged(this);
				}
			}
		}

		/// <summary>
		/// Formats with one decimal in the current culture, then removes every ".0". So 12 becomes
		/// "12", 12.5 stays "12.5", and 3.04 rounds to "3.0" and then becomes "3".
		/// </summary>
		public static string ToMoney(Double Value)
		{
			string Result = String.Format("{0:F1}",Value);
			Result = Result.Replace(".0",String.Empty);
			return Result;
		}

		protected override void OnResize()
		{
			// The name takes a fixed 115 pixels and the rest is split in half. At Width 315,
			// TextWidth is 100: X sits at 115 and Y at 230, each 95 wide, which leaves the gap
			// from 210 to 230 for the comma.
			MyName.Bounds = new HCRectangle(0,0,115,Height);
			int TextWidth = (Width - 115) / 2;
			MyTextX.Bounds = new HCRectangle(115,(Height-MyTextX.Height) / 2,TextWidth - 5,MyTextX.Height);
			MyTextY.Bounds = new HCRectangle(130 + TextWidth,(Height - MyTextY.Height) / 2,TextWidth - 5,MyTextY.Height);
		}

		public override void OnRender(HCEvent e)
		{
			int TextWidth = (Width - 115) / 2;
			// The comma is drawn 10 pixels wide at 120 + TextWidth, inside the gap between the two
			// boxes laid out by OnResize.
			HCRectangle Rect2 = new HCRectangle(120 + TextWidth,0,10,Height);
			Art.DrawBoldTextInCenter(e.Graphics,",",Art.TextHeight,ArtColors.GetTextBrush(false,false,!Enabled),Rect2);

			if (XY)
			{
				HCRectangle Rect = new HCRectangle(115,0,TextWidth - 5,Height);	
				Art.DrawBoldTextInCenterLeft(e.Graphics,ToMoney(MyValue.X),Art.TextHeight,ArtColors.GetTextBrush(false,false,!Enabled),Rect);	

				HCRectangle Rect3 = new HCRectangle(130 + TextWidth,0,TextWidth - 5,Height);
			
				Art.DrawBoldTextInCenterLeft(e.Graphics,ToMoney(MyValue.Y),Art.TextHeight,ArtColors.GetTextBrush(false,false,!Enabled),Rect3);	
			}
			base.OnRender (e);
		}
	}
}
