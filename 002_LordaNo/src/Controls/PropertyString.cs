/*
 * Shows a named property row whose text box edits a plain string. Each text change is compared
 * with the cached MyValue, and only a real difference updates the cache and raises OnChanged. The
 * Value setter loads text programmatically and keeps the cache in step. Multi-line mode hides the
 * name and lets the box fill the row, while password and read-only settings pass straight through
 * to the box.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace LordaNo.Controls
{
	public class PropertyString : HCControl, IPropertyInput
	{
		public event VObject OnChanged;

		PropertyName MyName = new PropertyName();
		HCTextBox MyTextBox = new HCTextBox();

		public PropertyString()
		{
			Controls.Add(MyName);
			Controls.Add(MyTextBox);

			Height = Art.PropertyMediumHeight;

			MyTextBox.AllowClear = true;
			MyTextBox.Height = Height - 2;

			MyTextBox.TextChanged += new VObject(MyTextBox_TextChanged);
			DrarevexSettings.OnLanguageChanged += new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}

		public override void Dispose()
		{
			DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
			base.Dispose();
		}

		string MyOwnerName;

		public string OwnerName 
		{
			get {return MyOwnerName;}
			set {MyOwnerName = value;}
		}

		string MyPositionId;

		public string PositionId 
		{
			get {return MyPositionId;}
			set {MyPositionId = value;}
		}

		public bool Password
		{
			get {return MyTextBox.Password;}
			set {MyTextBox.Password = value;}
		}

		void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertyMediumHeight;
			MyTextBox.Height = Height - 2;
		}

		public bool ReadOnly 
		{
			get {return MyTextBox.ReadOnly;}
			set {MyTextBox.ReadOnly = value;}
		}

		public LangText Help
		{
			get {return MyName.Help;}
			set {MyName.Help = value;}
		}
		
		public override void OnMouseDown(HCMouseEvent e)
		{
			MyTextBox.Focus();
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


		bool MyMultiLine;

		public bool MultiLine 
		{
			get {return MyMultiLine;}
			set 
			{
				MyMultiLine = value;
				if (value) 
				{
					// Multi-line mode is 60 pixels tall with the box filling the control inside a
					// 1-pixel margin. Single-line mode uses fixed heights of 28 and 26 rather than
					// the medium height used at construction.
					Height = 60;
					MyTextBox.Multiline = true;
					MyTextBox.Height = Height - 2;
				}
				else
				{
					Height = 28;
					MyTextBox.Multiline = false;
					MyTextBox.Height = 26;
				}
				MyName.Visible = !value;
				OnResize();
			}
		}

		void MyTextBox_TextChanged(object sender)
		{
			// Compares the live text with the cached MyValue, so OnChanged fires once per actual
			// change.
			if (Value != MyValue) 
			{
				MyValue = Value;
				if (OnChanged != null) 
				{
					OnChanged(this);
				}
			}
		}

		string MyValue = String.Empty;

		public String Value 
		{
			get 
			{
				return MyTextBox.Text;
			}
			set
			{
				// The comparison runs before null is turned into an empty string, so assigning
				// null while MyValue is empty still passes this check and leaves the text empty.
				if (MyValue != value)
				{
					if (value == null) {value = String.Empty;}
					// MyValue is stored before the text, so any text-changed notification from
					// this assignment finds Value equal to MyValue and raises no OnChanged.
					MyValue = value;
					MyTextBox.Text = value.ToString();
					// Only a disabled control is repainted here.
					if (!Enabled) {Invalidate();}
				}
			}
		}

		protected override void OnEnabledChanged()
		{
			MyTextBox.Enabled = Enabled;
		}

		protected override void OnResize()
		{
			MyName.Bounds = new HCRectangle(0,0,115,Height);
			if (MultiLine) 
			{
				MyTextBox.Bounds = new HCRectangle(1,1,Width - 2,Height - 2);
			}
			else
			{
				MyTextBox.Bounds = new HCRectangle(115,1,Width - 115 - 1,Height - 2);
			}
		}

	}
}
