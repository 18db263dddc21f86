/*
 * Shows a named property row with a status icon and a text box that edits a ScriptId. While the
 * box has focus, reading Value restarts a timer instead of normalizing the text. When the timer
 * ticks, the text is replaced by the parsed form of the ScriptId, with caret and selection kept.
 * Text changes made with focus raise OnChanged, and its boolean result becomes OK, which chooses
 * between the Script and Alert icons. The timer is released on its own tick, in Dispose and in the
 * finalizer.
 */
using System;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Languages;
using LordaNo.CustomValues;

namespace LordaNo.Controls
{
	public class PropertyScriptId : HCControl, IPropertyInput
	{
		public event BoolObject OnChanged;

		PropertyName MyName = new PropertyName();
		HCTextBox MyTextBox = new HCTextBox();

		public PropertyScriptId()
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

		HCSafeTimer MyTimer;

		/// <summary>
		/// Releases the timer even when Dispose was never called.
		/// </summary>
		~PropertyScriptId()
		{
			if (MyTimer != null) 
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

		public override void Dispose()
		{
			if (MyTimer != null) 
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
			DrarevexSettings.OnLanguageChanged -= new VEmpty(HippoSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
			base.Dispose();
		}


		void Art_OnInterfaceSizeChanged()
		{
			Height = Art.PropertyMediumHeight;
			MyTextBox.Height = Height - 2;
		}

		bool MyOK = true;

		public bool OK
		{
			get {return MyOK;}
			set 
			{
				if (MyOK != value) 
				{
					MyOK = value;
					Invalidate();
				}
			}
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

		void MyTextBox_TextChanged(object sender)
		{
			if (Value != MyValue) 
			{
				MyValue = Value;
				// OnChanged is raised only for edits made while the box has focus, and its result
				// decides the icon drawn in OnRender.
				if (OnChanged != null && MyTextBox.Focused) 
				{
					OK = OnChanged(this);
				}
			}
		}

		ScriptId MyValue = new ScriptId(String.Empty);

		public ScriptId Value 
		{
			get 
			{
				// With focus, each read replaces the timer, so continued typing keeps pushing the
				// cleanup back. Without focus, the text is rewritten to the parsed form at once,
				// keeping caret and selection.
				ScriptId Result = ScriptId.Parse(MyTextBox.Text);
				if (MyTextBox.Focused) 
				{
					if (MyTimer != null) {MyTimer.Dispose(); MyTimer = null;}
					MyTimer = new HCSafeTimer(OnTick,1000,1000);
				}
				else if (Result.ToString() != MyTextBox.Text)
				{
					int SelectionStart = MyTextBox.SelectionStart;
					int SelectionLength = MyTextBox.SelectionLength;
					MyTextBox.Text = Result.ToString();
					MyTextBox.SelectionStart = SelectionStart;
					MyTextBox.SelectionLength = SelectionLength;
				}
				return Result;
			}
			set
			{
				if (MyValue != value)
				{
					MyValue = value;
					MyTextBox.Text = value.ToString();
				}
			}
		}

		void OnTick(object State)
		{
			try
			{
				// The timer callback may arrive off the UI thread, so the work is marshalled
				// through Invoke; any failure drops the timer.
				if (InvokeRequired) {Invoke(new VEmpty(TSOnTick));}
				else {TSOnTick();}
			}
			catch 
			{
				if (MyTimer != null) {MyTimer.Dispose(); MyTimer = null;}
			}
		}

		void TSOnTick()
		{
			// The timer is disposed first, so it acts once per restart; a control that is already
			// disposed is left untouched.
			if (MyTimer != null) {MyTimer.Dispose(); MyTimer = null;}
			if (IsDisposed) {return;}
			ScriptId Result = ScriptId.Parse(MyTextBox.Text);
			if (Result.ToString() != MyTextBox.Text)
			{
				int SelectionStart = MyTextBox.SelectionStart;
				int SelectionLength = MyTextBox.SelectionLength;
				MyTextBox.Text = Result.ToString();
				MyTextBox.SelectionStart = SelectionStart;
				MyTextBox.SelectionLength = SelectionLength;
			}
		}

		protected override void OnEnabledChanged()
		{
			MyTextBox.Enabled = Enabled;
		}


		protected override void OnResize()
		{
			MyName.Bounds = new HCRectangle(0,0,115,Height);
			// A Height-wide square after the 115-pixel name holds the icon, so the text box starts
			// at 115 + Height.
			MyTextBox.Bounds = new HCRectangle(115 + Height,1,Width - 115 - Height,Height - 2);
		}


		public override void OnRender(HCEvent e)
		{
			base.OnRender(e);
			if (OK)
			{
				Art.DrawImageInCentre(e.Graphics,ImageManager.Get("Script"),new HCRectangle(115,0,Height,Height),2);				
			}
			else
			{
				Art.DrawImageInCentre(e.Graphics,ImageManager.Get("Alert"),new HCRectangle(115,0,Height,Height),2);				
			}
		}



	}
}
