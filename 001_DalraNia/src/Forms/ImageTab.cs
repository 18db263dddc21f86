/*
 * Hosts an image editing tab: a viewer panel holding a ruler-framed scroll area around an
 * ImageEditor, and a properties panel showing the editor's tool settings in a scrollable
 * PropertyEditor. Toolbar ids, whether from the viewer panel's zoom buttons or from outside, go
 * through OnToolBarSelect, which maps each id to a zoom step, a tool switch or one editor command.
 * The editor's move events are forwarded to the ruler control. The properties panel keeps one
 * saved scroll position per edited object. SetImage hands the editor its movie and bitmap.
 */
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.CustomValues;
using DalraNia.Controls;
using System;
using System.Collections.Generic;


namespace DalraNia.Forms
{
	internal class ImageTab : MultiTabControl
	{
		private PanelManager MyPanelManager = new PanelManager("Image");
		private EditPanel MyPanelImageViewer = new EditPanel();
		private RulerControl MyScrollImage = new RulerControl();
		private ImageEditor MyImageEditor;
		private EditPanel MyPanelProperties = new EditPanel();
		private ScrollControl MyScrollProperties = new ScrollControl();
		private PropertyTitle MyPropertyTitle = new PropertyTitle();
		private PropertyEditor MyProperties = new PropertyEditor();
		/// <summary>
		/// Saved properties scroll positions, keyed by the edited object's ToString() text; objects
		/// whose text matches share one entry.
		/// </summary>
		private Dictionary<string, HCPoint> MyPropertyScrollPositions = new Dictionary<string, HCPoint>();
		private PanelLabel ZoomLabel;

		public ImageTab()
		{
			Tools.Track(Tools.PlatformCode + "ImageEditor");
			MyProperties.SetUndoHistory(null);
			MyImageEditor = new ImageEditor();
			MyPanelImageViewer.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
			// The label is added between the two zoom buttons and starts at the editor's initial
			// zoom; cases 0 and 1 of OnToolBarSelect keep it in step.
			this.ZoomLabel = MyPanelImageViewer.AddLabel(50);
			ZoomLabel.Text = new LangText(MyImageEditor.Zoom.ToString() + "%");
			MyPanelImageViewer.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
			// Button presses in the viewer panel go down the toolbar path, so the zoom buttons are
			// handled by the same id table as everything else.
			MyPanelImageViewer.OnSelect += new VString(MyPanelImageViewer_OnSelect);
			MyImageEditor.OnMoveScroll += new VIntIntInt(MyImageEditor_OnMoveScroll);
			MyImageEditor.OnMove += new VIntInt(MyImageEditor_OnMove);
			Controls.Add(MyPanelManager);
			MyPanelManager.SetControls(MyPanelImageViewer, MyPanelProperties, null, null);
			MyPanelProperties.Control = MyScrollProperties;
			MyPanelProperties.Text = new LangText("~Properties");
			MyScrollProperties.Bars = ScrollControlBars.Both;
			MyScrollProperties.Control = MyProperties;
			// The property editor asks to save or restore its scroll position through these two
			// events; see MyPropertyScrollPositions.
			MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
			MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);
			// The properties panel shows the editor's tool settings from the start, with no id.
			this.SetPropertyObject(MyImageEditor.ToolProperties, null);
			MyImageEditor.BackColor = HCColors.White; 
			MyPanelImageViewer.Control = MyScrollImage;
			// The nesting is panel, then ruler scroll area, then editor; the editor's OnMove and
			// OnMoveScroll events drive this ruler control.
			MyScrollImage.Control = MyImageEditor;
			MyScrollImage.AutoCenter = true;
			MyImageEditor.Focus();
		} // ImageTab

		public void SetImage(ISceneHolder NewMovie, BitmapItem NewImage)
		{
			MyImageEditor.SetMovie(NewMovie, NewImage);
			// Sizes the panel manager to the tab before the tool refresh.
			OnResize();
			ImageToolChanged();
		} // SetImage
		private void MyImageEditor_OnMove(int Value1, int Value2)
		{
			MyScrollImage.MovePointer(Value1, Value2);
		} // MyImageEditor_OnMove
		private void MyImageEditor_OnMoveScroll(int Value1, int Value2, int Value3)
		{
			MyScrollImage.MoveScroll(Value1, Value2, Value3);
		} // MyEditor_OnMoveScroll
		/// <summary>
		/// Restores the scroll position stored for the current object, falling back to 0,0 when
		/// there is no object or no saved entry; e.g. an object whose text was stored with (0, 120)
		/// reopens scrolled 120 down.
		/// </summary>
		private void MyProperties_OnGetScroll()
		{
			if (MyProperties.GetObject() == null)
			{
				MyScrollProperties.HorizontalValue = 0;
				MyScrollProperties.VerticalValue = 0;
			}
			else
			{
				string Key = MyProperties.GetObject().ToString();
				if (MyPropertyScrollPositions.ContainsKey(Key))
				{
					HCPoint P = MyPropertyScrollPositions[Key];
					MyScrollProperties.HorizontalValue = P.X;
					MyScrollProperties.VerticalValue = P.Y;
				}
				else
				{
					MyScrollProperties.HorizontalValue = 0;
					MyScrollProperties.VerticalValue = 0;
				} // if
			} // if
		} // MyProperties_OnGetScroll
		/// <summary>
		/// Records the current scroll position under the current object's text, overwriting any
		/// earlier entry; with no object nothing is stored.
		/// </summary>
		private void MyProperties_OnSetScroll()
		{
			if (MyProperties.GetObject() != null)
			{
				string Key = MyProperties.GetObject().ToString();
				HCPoint NewValue = new HCPoint(MyScrollProperties.HorizontalValue, MyScrollProperties.VerticalValue);
				if (!MyPropertyScrollPositions.ContainsKey(Key))
				{
					MyPropertyScrollPositions.Add(Key, NewValue);
				}
				else
				{
					MyPropertyScrollPositions[Key] = NewValue;
				} // if
			} // if
		} // MyProperties_OnSetScroll
		/// <summary>
		/// Loads Value1 into the property editor only when it is a different reference, so
		/// reselecting the same object keeps the editor's state. It then sets the title: cleared
		/// for null, the object's own image and name for IEditableObject, otherwise no image and a
		/// ~-prefixed key from the type name, e.g. a type Brush gives "~Brush".
		/// </summary>
		private void SetPropertyObject(object Value1, string NewId)
		{
			if (MyProperties.GetObject() != Value1)
			{
				MyProperties.SetObject(Value1, NewId, null);
			} // if
			if (Value1 == null)
			{
				MyPropertyTitle.Name = default(LangText);
				MyPropertyTitle.Id = null;
				MyPropertyTitle.Image = null;
			}
			else
			{
				MyPropertyTitle.Id = NewId; // Needed for help key
				if (Value1 is IEditableObject)
				{
					MyPropertyTitle.Image = ((IEditableObject)Value1).GetEditorImage();
					MyPropertyTitle.Name = ((IEditableObject)Value1).GetEditorName();
				}
				else
				{
					MyPropertyTitle.Image = null;
					MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
				} // if
				MyPropertyTitle.Invalidate();
			} // if
		} // SetPropertyObject
		private void MyPanelImageViewer_OnSelect(string Value1)
		{
			OnToolBarSelect(null, Value1);
		} // MyPanelImageViewer_OnSelect
		/// <summary>
		/// Clears the editor's history when the editor exists; nothing else is released here.
		/// </summary>
		public override void Dispose()
		{
			if (MyImageEditor != null)
			{
				MyImageEditor.ClearHistory();
			} // if
		} // Dispose
		/// <summary>
		/// Arrow keys scroll the image area by 5 units per press, with down and right adding and up
		/// and left subtracting; any other key returns false, marking it as not handled.
		/// </summary>
		public override bool RunShortcut(ShortcutKey keyData)
		{
			if (keyData.IsDown)
			{
				MyScrollImage.VerticalValue = MyScrollImage.VerticalValue + 5;
				return true;
			}
			else if (keyData.IsUp)
			{
				MyScrollImage.VerticalValue = MyScrollImage.VerticalValue - 5;
				return true;
			}
			else if (keyData.IsLeft)
			{
				MyScrollImage.HorizontalValue = MyScrollImage.HorizontalValue - 5;
				return true;
			}
			else if (keyData.IsRight)
			{
				MyScrollImage.HorizontalValue = MyScrollImage.HorizontalValue + 5;
				return true;
			} // if
			return false;
		} // RunShortcut
        /// <summary>
        /// Shared by every ImageTab and built on the first non-null id; it maps toolbar ids to the
        /// switch cases below, with every drawing tool id sharing case 2.
        /// </summary>
        private static Dictionary<string, int> ToolBarIndex;
		public override void OnToolBarSelect(object Value1, string NewId)
		{
			// Rendering is off for the whole dispatch and back on at the end, so the changes are
			// drawn once; a null id just toggles it.
			Rendering = false;
			if (NewId != null)
			{
				if (ToolBarIndex == null) {
					var c = new Dictionary<string, int>(32);
					c.Add("ZoomPlus", 0);
					c.Add("ZoomMinus", 1);
					c.Add("Crop", 2);
					c.Add("Cutout", 2);
					c.Add("ColorDropper", 2);
					c.Add("ImageDraw", 2);
					c.Add("ImageDrawBox", 2);
					c.Add("ImageDrawLine", 2);
					c.Add("ImageDrawCircle", 2);
					c.Add("ImageErase", 2);
					c.Add("FloodFill", 2);
					c.Add("Undo", 3);
					c.Add("Redo", 4);
					c.Add("ResizeImage", 5);
					c.Add("Blur", 6);
					c.Add("Sharpen", 7);
					c.Add("Grayscale", 8);
					c.Add("Sepia", 9);
					c.Add("Tint", 10);
					c.Add("Shadow", 11);
					c.Add("Brighten", 12);
					c.Add("Darken", 13);
					c.Add("TiltX", 14);
					c.Add("TiltY", 15);
					c.Add("IncreaseContrast", 16);
					c.Add("DecreaseContrast", 17);
					c.Add("Noise", 18);
					c.Add("Negative", 19);
					c.Add("FlipHorizontal", 20);
					c.Add("FlipVertical", 21);
					c.Add("RotateClockwise", 22);
					c.Add("RotateAnticlockwise", 23);
					ToolBarIndex = c;
				}
				int n;
				// Ids missing from the table are ignored.
				if (ToolBarIndex.TryGetValue(NewId, out n))
				{
					switch (n)
					{
						case 0:
							// Each press changes zoom by 10, and the label is rewritten from the
							// editor's value after the change, e.g. 100 becomes 110%.
							MyImageEditor.Zoom += 10;
							ZoomLabel.Text = new LangText(MyImageEditor.Zoom.ToString() + "%");
							break;
						case 1:
							MyImageEditor.Zoom -= 10;
							ZoomLabel.Text = new LangText(MyImageEditor.Zoom.ToString() + "%");
							break;
						case 2:
							// The tool is parsed from the id with "Image" removed, e.g.
							// "ImageDrawBox" becomes "DrawBox" and "Crop" stays "Crop"; Enum.Parse
							// needs that text to name an ImageTools member exactly, or it throws.
							// Reload then makes the properties panel show the new tool's settings.
							MyImageEditor.ToolProperties.CurrentTool = (ImageTools)Enum.Parse(typeof(ImageTools), NewId.Replace("Image", string.Empty));
							MyProperties.Reload();
							ImageToolChanged();
							break;
						case 3:
							MyImageEditor.Undo();
							break;
						case 4:
							MyImageEditor.Redo();
							break;
						case 5:
							MyImageEditor.ResizeImage();
							break;
						case 6:
							MyImageEditor.BlurImage();
							break;
						case 7:
							MyImageEditor.Sharpen();
							break;
						case 8:
							MyImageEditor.Grayscale();
							break;
						case 9:
							MyImageEditor.Sepia();
							break;
						case 10:
							MyImageEditor.Tint();
							break;
						case 11:
							MyImageEditor.Shadow();
							break;
						case 12:
							MyImageEditor.Brighten();
							break;
						case 13:
							MyImageEditor.Darken();
							break;
						case 14:
							MyImageEditor.TiltX();
							break;
						case 15:
							MyImageEditor.TiltY();
							break;
						case 16:
							MyImageEditor.IncreaseContrast();
							break;
						case 17:
							MyImageEditor.DecreaseContrast();
							break;
						case 18:
							MyImageEditor.Noise();
							break;
						case 19:
							MyImageEditor.Negative();
							break;
						case 20:
							MyImageEditor.FlipHorizontal();
							break;
						case 21:
							MyImageEditor.FlipVertical();
							break;
						case 22:
							MyImageEditor.RotateClockwise();
							break;
						case 23:
							MyImageEditor.RotateAnticlockwise();
							break;
					}
				}
			}
			Rendering = true;
		} // OnToolBarSelect
		/// <summary>
		/// Reads and writes the editor's current tool directly; unlike case 2 of OnToolBarSelect,
		/// setting it neither reloads the properties panel nor calls ImageToolChanged.
		/// </summary>
		public override ImageTools ImageTool
		{
			get
			{
				return MyImageEditor.ToolProperties.CurrentTool;
			} // get
			set
			{
				MyImageEditor.ToolProperties.CurrentTool = value;
			} // set
		} // ImageTool
		/// <summary>
		/// The panel manager fills the whole tab.
		/// </summary>
		protected override void OnResize()
		{
			MyPanelManager.Size = Size;
		} // OnResize
	} // ImageTab
} // DalraNia
