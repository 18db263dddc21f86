/*
 * Shows a named property row whose text box edits a script-like value that lives in a property of
 * another object. The Value setter picks the box's parse type from the runtime type of the
 * assigned value and loads its text. Every edit then writes the text back through reflection into
 * Owner, wrapped in the type that matches the parse type. The more button does not edit anything
 * itself; it raises OnEdit so that a larger editor can be opened for the same owner and property.
 * Language and interface-size subscriptions are removed in Dispose.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	public class PropertyScript : HCControl, IPropertyInput
	{
		public event VObjectStringStringParse OnEdit;
		
		PropertyName MyName = new PropertyName();
		HCButton MyMore = new HCButton();
		HCTextBox MyTextBox = new HCTextBox();
		
		public PropertyScript()
		{
			Controls.Add(MyName);
			Controls.Add(MyTextBox);
			Controls.Add(MyMore);

			MyTextBox.Multiline = true;
			MyMore.Symbol = Symbols.Next;
			MyMore.Arrangement = ButtonArrangements.Symbol;
			// The button only forwards to OnEdit; see MyMore_Click.
			MyMore.Click += new VObject(MyMore_Click);

			Height = 40;

			MyTextBox.LostFocus += new VObject(MyTextBox_LostFocus);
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

		/// <summary>
		/// Every keystroke runs the same write-back as losing focus, so Owner's property follows
		/// the text as it is typed.
		/// </summary>
		void MyTextBox_TextChanged(object Value)
		{
			MyTextBox_LostFocus(Value);
		}

		void MyTextBox_LostFocus(object Value)
		{
			// Targets Owner's public property whose name is Name.Value without its first
			// character. Owner must be set and must have that property; otherwise the reflection
			// lookup returns null and the call throws.
			if (MyTextBox.ParseType == TextBoxParseTypes.Script)
			{
				Owner.GetType().GetProperty(Name.Value.Substring(1)).SetValue(Owner,new Script(MyTextBox.Text),null);
			}
			else if (MyTextBox.ParseType == TextBoxParseTypes.CSS)
			{
				Owner.GetType().GetProperty(Name.Value.Substring(1)).SetValue(Owner,new CSS(MyTextBox.Text),null);
			}
			else if (MyTextBox.ParseType == TextBoxParseTypes.HTML)
			{
				Owner.GetType().GetProperty(Name.Value.Substring(1)).SetValue(Owner,new HTMLSource(MyTextBox.Text),null);
			}
			else if (MyTextBox.ParseType == TextBoxParseTypes.XML)
			{
				Owner.GetType().GetProperty(Name.Value.Substring(1)).SetValue(Owner,new XMLSource(MyTextBox.Text),null);
			}
			else if (MyTextBox.ParseType == TextBoxParseTypes.None)
			{
				Owner.GetType().GetProperty(Name.Value.Substring(1)).SetValue(Owner,MyTextBox.Text,null);
			}
		}

		public bool Multiline 
		{
			get {return MyTextBox.Multiline;}
			set 
			{
				MyTextBox.Multiline = true;
				if (value)
				{
					// Multi-line rows are 40 pixels tall and show the more button; single-line
					// rows use the medium height and hide it.
					Height = 40;
					MyTextBox.Height = Height - 2;
					MyMore.Visible = true;
				}
				else
				{
					Height = Art.PropertyMediumHeight;
					MyTextBox.Height = Height - 2;
					MyMore.Visible = false;
				}
				// Re-lays out at once, because the button's visibility decides the text box width.
				OnResize();
			}			
		}

		string[] MyVariables;

		public string[] Variables 
		{
			get { return MyVariables; }
			set	{ MyVariables = value; }
		}

		object MyOwner;

		public object Owner 
		{
			get {return MyOwner;} 
			set {MyOwner = value;}
		}

		void Art_OnInterfaceSizeChanged()
		{
			OnResize();
		}

		string MyOwnerName;

		public string OwnerName 
		{
			get {return MyOwnerName;}
			set {MyOwnerName = value;}
		}

		public LangText Help
		{
			get {return MyName.Help;}
			set {MyName.Help = value;}
		}
		
		public override void OnMouseDown(HCMouseEvent e)
		{
			MyMore.Focus();
			base.OnMouseDown(e);
		}

		string MyPositionId;

		public string PositionId 
		{
			get {return MyPositionId;}
			set {MyPositionId = value;}
		}
		

		void MyMore_Click(object Value)
		{
			// Passes the owner, owner name, property name and parse type to the subscriber that
			// opens the full editor; nothing happens when there is no subscriber.
			if (OnEdit != null) {OnEdit(Owner,OwnerName,Name.Value.Substring(1),MyTextBox.ParseType);}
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

		public Object Value 
		{
			// The getter always wraps the text as a Script, whatever the parse type.
			get { return new Script(MyTextBox.Text);}
			set 
			{
				// A null value becomes an empty string, which the type checks below then classify
				// as None.
				if (value == null) {value = String.Empty;}
				// The parse type follows the value even when the text is unchanged, so an empty
				// script on an empty box is still written back as a script.
				if (value is Script) {MyTextBox.ParseType = TextBoxParseTypes.Script;}
				else if (value is CSS) {MyTextBox.ParseType = TextBoxParseTypes.CSS;}
				else if (value is HTMLSource) {MyTextBox.ParseType = TextBoxParseTypes.HTML;}
				else if (value is XMLSource) {MyTextBox.ParseType = TextBoxParseTypes.XML;}
				else {MyTextBox.ParseType = TextBoxParseTypes.None;}
				if (MyTextBox.Text != value.ToString())
				{
					// TextChanged is detached while loading, so setting the text here does not
					// write back into Owner.
					MyTextBox.TextChanged -= new VObject(MyTextBox_TextChanged);
					if (value == null) {MyTextBox.Text = String.Empty;}
					else {MyTextBox.Text = value.ToString();}
					MyTextBox.TextChanged += new VObject(MyTextBox_TextChanged);				
				}
			}
		}

		protected override void OnResize()
		{
			// The more button is a square of medium height minus 3, placed at the right edge. For
			// example, with More at 25 and Width at 300, the text box is 300 - 115 + 3 - 25 - 4 =
			// 159 wide and ends just before the button at 275.
			int More = Art.PropertyMediumHeight - 3;

			MyName.Bounds = new HCRectangle(0,0,115,Height);
			if (MyMore.Visible)
			{
				MyTextBox.Bounds = new HCRectangle(115,0,Width - 115 + 3 - More - 4,Height);
				MyMore.Bounds = new HCRectangle(Width - More,0,More,More);
			}
			else
			{
				MyTextBox.Bounds = new HCRectangle(115,0,Width - 115,Height);
			}
		}

	}
}
