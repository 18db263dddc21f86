/*
 * Main window of the animation editor: it builds the menus and toolbar and hosts a tab strip whose
 * "Movie" page edits the movie, while other pages open on demand for timelines, drawings, images,
 * code files, help, clip art, demos, language and preferences. Toolbar commands and shortcut keys
 * go to OnToolBarSelect and OnBaseCmdKeyPressed, which handle form-wide commands themselves and
 * pass every other id to the current tab. UpdateToolbar is the one place that shows, hides,
 * enables and checks toolbar items, and it is re-run after tab switches, focus changes, tool
 * changes and selection changes. Movies are loaded through LoadMovie and written by Save, which
 * zips the movie XML and library media in the temp folder before copying the archive over the
 * target file. Most multi-step UI changes are wrapped in Rendering = false … Rendering = true so
 * the form redraws once at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LordaNo;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Menus;
using PeldeLia.Languages;
using LordaNo.Animation;
using LordaNo.Controls;
using LordaNo.Forms;
using LordaNo.Utilities;
using LordaNo.CustomValues;
using LordaNo.Help;
using LordaNo.VectorDrawing;
using ICSharpCode.SharpZipLib.Zip;
using DalraNia.Controls;
using DalraNia.Forms;
using DalraNia.Exporters;
using Keys = System.Windows.Forms.Keys;

namespace DalraNia
{
	/// <summary>
	/// Implements IKeyControl so the form itself can answer the shortcut and allowed-key queries
	/// that UpdateToolbar and RunShortcut make while walking up a control's parent chain.
	/// </summary>
	class AnimatorForm : HCForm, IKeyControl
	{
		//Special Controls
		private PropertyChoice MyClipArtChoice;
		/// <summary>
		/// Raises OnSave for autosaving; its Move method is called at the start of most input and
		/// change handlers below, and it is disposed in Dispose.
		/// </summary>
		private SaveManager MySaveManager;

		//Tabs
		private AnimatorTab MyAnimatorTab;
		/// <summary>
		/// This and the following tab fields start null; each is created the first time its command
		/// runs and is then reused, so closing and reopening a page shows the same instance.
		/// </summary>
		private LanguageTab MyLanguageTab;
		private DemosTab MyDemosTab;
		private LoaderTab MyLoaderTab;
		private PreferencesTab MyPreferencesTab;
		private ClipArtTab MyClipArtTab;

		//Main Controls
		private HCTab MyTabs;
		/// <summary>
		/// The movie page, whose caption UpdateTitle rewrites from the movie's file name.
		/// </summary>
		private HCTabPage MyAnimator;
		private HelpTab MyHelpTab;

		//Shortcut Variables
		private string[] ShapeList;
		private string[] ObjectList;
		/// <summary>
		/// Built lazily by UpdateToolbar; its keys name the object types that may be added while a
		/// timeline tab is current. The bool values are never read.
		/// </summary>
		private Dictionary<string, bool> MyTimelineObjects;

		/// <summary>
		/// These buttons are kept so UpdateToolbar can set HoldValue on the active tool; buttons
		/// added without a field are reached by their command id instead.
		/// </summary>
		private HCToolbarButton ScaleButton;
		private HCToolbarButton RotateButton;
		private HCToolbarButton TraceButton;
		private HCToolbarButton AdjustButton;
		private HCToolbarButton MoveButton;
		private HCToolbarButton DrawButton;
		private HCToolbarButton AddPointButton;
		private HCToolbarButton DrawLineButton;
		private HCToolbarButton EraseButton;
		private HCToolbarButton DrawCircleButton;
		private HCToolbarButton DrawBoxButton;
		private HCToolbarButton FloodFillButton;
		private HCToolbarButton CropButton;
		private HCToolbarButton CutoutButton;
		private HCToolbarButton DropperButton;
		private HCToolbarButton ImageDrawButton;
		private HCToolbarButton ImageDrawLineButton;
		private HCToolbarButton ImageEraseButton;
		private HCToolbarButton ImageDrawCircleButton;
		private HCToolbarButton ImageDrawBoxButton;

		#region Constructor

		/// <summary>
		/// Builds the menus and the toolbar, the tab strip with the movie tab and the autosave,
		/// then opens the given file or starts a new movie.
		/// </summary>
		public AnimatorForm(string FileName) : base(true, true)
		{
			// Turned back on at the very end of the constructor, so building the whole toolbar and
			// loading the first movie causes a single redraw.
			Rendering = false;
			// Both exist before the toolbar, since a toolbar height change runs OnResize.
			MySaveManager = new SaveManager(this);
			MyTabs = new HCTab();
			Controls.Add(MyTabs);
			// Shape names feed both the caption and the command id; the loop below turns "Box"
			// into "Rectangle" for the id and icon, so "Box" gives "AddRectangle" and "RoundBox"
			// gives "AddRoundRectangle".
			ShapeList = new string[] { "Box", "RoundBox", "Line", "Circle", "Triangle", "RightTriangle", "Star", "Segment", "Donut", "DonutSegment", "Arrow", "Plus", "Diamond", "RegularShape", "RegularBorder", "Stamp", "Tear" };
			ObjectList = new string[] { "Timeline", "Button", "ToggleButton", "HotSpot", "Link", "TextBox", "InputText", "InputMultilineText", "InputPassword", "InputSelect", "InputCheckbox", "InputOption", "InputHidden", "GIF", "ImageSequence", "ImageViewer", "ImageGrid", "Sound", "SoundLink", "Ogg", "Cursor", "YouTube", "Vimeo", "Video", "Page", "HTML" };

			ToolBar.SetFavs("Animator", null);
			#region File
			// For the literal Add calls below, the second argument is the command id that
			// OnToolBarSelect switches on, the third a help key, then the icon, the parent menu id
			// and the shortcut.
			ToolBar.Add(CommonMenus.New, "~TopFile");
			ToolBar.Add(CommonMenus.Open, "~TopFile");
			ToolBar.AddRecentList("~TopFile");
			ToolBar.Add(CommonMenus.Save, "~TopFile");
			ToolBar.Add(CommonMenus.SaveAs, "~TopFile");
			ToolBar.Add("~Import", "Import", "~ImportHelp", ImageManager.Get("Import"), "~TopFile", new ShortcutKey(Keys.Control, Keys.I));
			ToolBar.Add("~ImportLibrary", "ImportLibrary", "~ImportLibraryHelp", ImageManager.Get("ImportLibrary"), "~TopFile", default(ShortcutKey), false);
			ToolBar.Add("~Export", "Export", "~ExportHelp", ImageManager.Get("Export"), "~TopFile", new ShortcutKey(Keys.Control, Keys.E));
			// F5 runs the "Play" case, which plays either the movie or the current timeline
			// depending on the active tab.
			ToolBar.Add("~Play", "Play", "~PlayHelp", ImageManager.Get("Play"), "~TopFile", new ShortcutKey(Keys.F5));
			ToolBar.Add("~PlayFromFrame", "PlayFromFrame", null, null, "~TopFile", default(ShortcutKey), false);
			ToolBar.Add("~PlayScene", "PlayScene", null, null, "~TopFile", default(ShortcutKey), false);
			ToolBar.Add(CommonMenus.Preferences, "~TopFile");
			ToolBar.Add(CommonMenus.Quit, "~TopFile");
			#endregion File

			#region Edit
			ToolBar.Add(CommonMenus.Undo, "~TopEdit");
			ToolBar.Add(CommonMenus.Redo, "~TopEdit");
			ToolBar.Add(CommonMenus.Duplicate, "~TopEdit");
			ToolBar.Add(CommonMenus.Rename, "~TopEdit");
			ToolBar.Add(CommonMenus.Delete, "~TopEdit");
			ToolBar.Add(CommonMenus.SelectAll, "~TopEdit");
			ToolBar.Add(CommonMenus.SelectNone, "~TopEdit");
			ToolBar.Add(CommonMenus.Move, "~TopEdit");
			ToolBar.Add(CommonMenus.Resize, "~TopEdit");
			ToolBar.Add(CommonMenus.Rotate, "~TopEdit");
			ToolBar.Add(CommonMenus.Align, "~TopEdit");
			ToolBar.Add(CommonMenus.Transform, "~TopEdit");
			ToolBar.Add("~Indent", "Indent", null, ImageManager.Get("Indent"), "~TopEdit", default(ShortcutKey), false);
			ToolBar.Add("~Unindent", "Unindent", null, ImageManager.Get("Unindent"), "~TopEdit", default(ShortcutKey), false);
			ToolBar.Add("~Comment", "Comment", null, ImageManager.Get("Comment"), "~TopEdit", default(ShortcutKey), false);
			ToolBar.Add("~Uncomment", "Uncomment", null, ImageManager.Get("Uncomment"), "~TopEdit", default(ShortcutKey), false);
			#endregion Edit

			#region View
			ToolBar.Add("~EditMovie", "EditMovie", "~EditMovieHelp", ImageManager.Get("Movie"), "~TopView", default(ShortcutKey), true);
			ToolBar.Add("~Scenes", "Scenes", "~ScenesHelp", ImageManager.Get("Scene"), "~TopView", default(ShortcutKey), true);
			ToolBar.Add("~Grid", "Grid", "~GridHelp", ImageManager.Get("Grid"), "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~Guides", "Guides", "~GuidesHelp", ImageManager.Get("Guides"), "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~ClearGuides", "ClearGuides", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.AddCheckMenu("~ShowRulers", "ShowRulers", ImageManager.Get("Ruler"), "~TopView", default(ShortcutKey), false, false);
			ToolBar.Add("~ZoomPlus", "ZoomPlus", null, ImageManager.Get("ZoomPlus"), "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~ZoomMinus", "ZoomMinus", null, ImageManager.Get("ZoomMinus"), "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~TimelineStart", "TimelineStart", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~TimelineBackward", "TimelineBackward", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~TimelineForward", "TimelineForward", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~TimelineEnd", "TimelineEnd", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~TimelineZoomPlus", "TimelineZoomPlus", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~TimelineZoomMinus", "TimelineZoomMinus", null, null, "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~Print", "Print", null, ImageManager.Get("Printer"), "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~PrintAll", "PrintAll", null, ImageManager.Get("Printer"), "~TopView", default(ShortcutKey), false);
			ToolBar.Add("~ClipArt", "ClipArt", "~ClipArtHelp", ImageManager.Get("ClipArt"), "~TopView", default(ShortcutKey), true);
			#endregion View

			#region Library
			ToolBar.Add("~Drawing", "Drawing", "~DrawingHelp", ImageManager.Get("Drawing"), "~TopLibrary", default(ShortcutKey), true);
			ToolBar.Add("~Image", "AddImage", "~AddImageHelp", ImageManager.Get("Image"), "~TopLibrary", default(ShortcutKey), true);
			ToolBar.Add("~Text", "AddText", "~AddTextHelp", ImageManager.Get("Text"), "~TopLibrary", default(ShortcutKey), true);
			ToolBar.AddDrop("MoreShapes", "~MoreShapesHelp");
			for (int i = 0; i < ShapeList.Length; i++)
			{
				// Replace is applied to both id and icon name, so ImageManager is asked for
				// "Rectangle" and "RoundRectangle", never "Box".
				ToolBar.Add("~" + ShapeList[i], "Add" + ShapeList[i].Replace("Box", "Rectangle"), null, ImageManager.Get(ShapeList[i].Replace("Box", "Rectangle")), "~TopLibrary", "MoreShapes", default(ShortcutKey), default(ShortcutKey), true);
			}
			ToolBar.AddDrop("MoreObjects", "~MoreObjectsHelp");
			for (int i = 0; i < ObjectList.Length; i++)
			{
				// Object ids become "Add" + name, for example "AddTimeline"; OnToolBarSelect has
				// no case for them, so they fall through to the current tab's OnToolBarSelect.
				ToolBar.Add("~" + ObjectList[i], "Add" + ObjectList[i], null, ImageManager.Get(ObjectList[i]), "~TopLibrary", "MoreObjects", default(ShortcutKey), default(ShortcutKey), true);
			}
			ToolBar.Add("~AddLayer", "AddLayer", "~LayerHelp", ImageManager.Get("AddFolder"), "~TopLibrary", default(ShortcutKey), false);
			ToolBar.Add("~ScriptFile", "ScriptFile", null, ImageManager.Get("Script"), "~TopLibrary", default(ShortcutKey), false);
			ToolBar.Add("~CSSFile", "CSSFile", null, ImageManager.Get("CSSFile"), "~TopLibrary", default(ShortcutKey), false);
			ToolBar.Add("~XMLFile", "XMLFile", null, ImageManager.Get("XMLFile"), "~TopLibrary", default(ShortcutKey), false);
			#endregion Library

			#region Drawing
			ToolBar.Add("~DrawShape", "DrawShape", "~DrawShapeHelp", ImageManager.Get("ShapeLayer"), "~TopDrawShape", default(ShortcutKey), false);
			ToolBar.Add("~DrawLines", "DrawLines", "~DrawLinesHelp", ImageManager.Get("LineLayer"), "~TopDrawShape", default(ShortcutKey), false);
			ToolBar.Add("~ResizeDrawing", "ResizeDrawing", null, ImageManager.Get("ResizeDrawing"), "~TopDrawShape", default(ShortcutKey), true);
			// The drawing tools below use ids with no "Image" prefix; UpdateToolbar shows this set
			// only while a DrawingTab is current.
			AdjustButton = ToolBar.Add("~Adjust", "Adjust", "~AdjustHelp", ImageManager.Get("Adjust"), "~TopDrawShape", default(ShortcutKey), true);
			MoveButton = ToolBar.Add("~MoveShape", "MoveShape", "~MoveShapeHelp", ImageManager.Get("SizeAll"), "~TopDrawShape", default(ShortcutKey), true);
			RotateButton = ToolBar.Add("~RotateShape", "RotateShape", "~RotateShapeHelp", ImageManager.Get("Rotate"), "~TopDrawShape", default(ShortcutKey), true);
			ScaleButton = ToolBar.Add("~ScaleShape", "ScaleShape", "~ScaleShapeHelp", ImageManager.Get("Scale"), "~TopDrawShape", default(ShortcutKey), true);
			DrawButton = ToolBar.Add("~Draw", "Draw", "~DrawHelp", ImageManager.Get("Draw"), "~TopDrawShape", default(ShortcutKey), true);
			DrawLineButton = ToolBar.Add("~DrawLine", "DrawLine", "~DrawLineHelp", ImageManager.Get("DrawLine"), "~TopDrawShape", default(ShortcutKey), true);
			DrawBoxButton = ToolBar.Add("~DrawBox", "DrawBox", "~DrawBoxHelp", ImageManager.Get("VectorRectangle"), "~TopDrawShape", default(ShortcutKey), true);
			DrawCircleButton = ToolBar.Add("~DrawCircle", "DrawCircle", "~DrawCircleHelp", ImageManager.Get("VectorCircle"), "~TopDrawShape", default(ShortcutKey), true);
			AddPointButton = ToolBar.Add("~AddPoint", "AddPoint", "~AddPointHelp", ImageManager.Get("AddPoint"), "~TopDrawShape", default(ShortcutKey), true);
			EraseButton = ToolBar.Add("~Erase", "Erase", "~EraseHelp", ImageManager.Get("Eraser"), "~TopDrawShape", default(ShortcutKey), true);
			TraceButton = ToolBar.Add("~Trace", "Trace", "~TraceHelp", ImageManager.Get("Trace"), "~TopDrawShape", default(ShortcutKey), true);
			#endregion Drawing

			#region Image
			ToolBar.Add("~ResizeImage", "ResizeImage", null, ImageManager.Get("ResizeImage"), "~TopImage", default(ShortcutKey), true);
			ToolBar.Add("~FlipHorizontal", "FlipHorizontal", null, ImageManager.Get("FlipH"), "~TopImage", default(ShortcutKey), true);
			ToolBar.Add("~FlipVertical", "FlipVertical", null, ImageManager.Get("FlipV"), "~TopImage", default(ShortcutKey), true);
			CropButton = ToolBar.Add("~Crop", "Crop", "~CropHelp", ImageManager.Get("Crop"), "~TopImage", default(ShortcutKey), true);
			CutoutButton = ToolBar.Add("~Cutout", "Cutout", "~CutoutHelp", ImageManager.Get("Cutout"), "~TopImage", default(ShortcutKey), true);
			DropperButton = ToolBar.Add("~ColorDropper", "ColorDropper", "~ColorDropperHelp", ImageManager.Get("Dropper"), "~TopImage", default(ShortcutKey), true);
			// The image tools reuse the drawing tools' captions and help keys but take ids
			// prefixed with "Image", so both sets can live in the toolbar and UpdateToolbar shows
			// one set per tab type.
			ImageDrawButton = ToolBar.Add("~Draw", "ImageDraw", "~DrawHelp", ImageManager.Get("Draw"), "~TopImage", default(ShortcutKey), true);
			ImageDrawLineButton = ToolBar.Add("~DrawLine", "ImageDrawLine", "~DrawLineHelp", ImageManager.Get("DrawLine"), "~TopImage", default(ShortcutKey), true);
			ImageDrawBoxButton = ToolBar.Add("~DrawBox", "ImageDrawBox", "~DrawBoxHelp", ImageManager.Get("Rectangle"), "~TopImage", default(ShortcutKey), true);
			ImageDrawCircleButton = ToolBar.Add("~DrawCircle", "ImageDrawCircle", "~DrawCircleHelp", ImageManager.Get("Circle"), "~TopImage", default(ShortcutKey), true);
			ImageEraseButton = ToolBar.Add("~Erase", "ImageErase", "~EraseHelp", ImageManager.Get("Eraser"), "~TopImage", default(ShortcutKey), true);
			FloodFillButton = ToolBar.Add("~FloodFill", "FloodFill", "~FloodFillHelp", ImageManager.Get("FloodFill"), "~TopImage", default(ShortcutKey), true);
			ToolBar.AddDrop("Filters", "~FiltersHelp");
			// Filter ids equal their names, so UpdateToolbar can show each one by name; none has a
			// case in OnToolBarSelect, so they reach the ImageTab through the fall-through call.
			string[] Filters = new string[] { "Blur", "Sharpen", "Grayscale", "Sepia", "Tint", "Shadow", "Noise", "Negative", "Brighten", "Darken", "IncreaseContrast", "DecreaseContrast", "TiltX", "TiltY" };
			for (int i = 0; i < Filters.Length; i++)
			{
				ToolBar.Add("~" + Filters[i], Filters[i], null, ImageManager.Get(Filters[i]), "~TopImage", "Filters", default(ShortcutKey), default(ShortcutKey), true);
			}
			#endregion Image

			// Fills the "~ScriptOptions" menu, which UpdateToolbar shows only for script tabs.
			AddScriptOptions();
			ToolBar.AddHelp(true);
			if (!Keyboard.F5)
			{
				ToolBar.Add(CommonMenus.BuyFull, "~TopHelp");
			}
			// Two search boxes: UpdateToolbar shows the false one for help, language and clip-art
			// tabs and the true one for script and code tabs; both report to the same two
			// handlers.
			ToolBar.AddSearch(false);
			ToolBar.AddSearch(true);
			ToolBar.OnSearch += new IntObjectString(ToolBar_OnSearch);
			ToolBar.OnShowSearch += new VObjectInt(ToolBar_OnShowSearch);

			MyClipArtChoice = new PropertyChoice();
			// Only these two choices exist; the stored setting is assigned as the value unchanged.
			MyClipArtChoice.Choice = new LangText[] { new LangText("OpenClipArt.org"), new LangText("Google") };
			MyClipArtChoice.Value = SoftwareSettings.GetString("ClipArtSite", "OpenClipArt.org");
			MyClipArtChoice.ShowName = false;
			MyClipArtChoice.Width = 200;
			// Changes are forwarded to the clip-art tab only if it already exists.
			MyClipArtChoice.OnChanged += new VObject(MyClipArtChoice_OnChanged);
			ToolBar.AddControl("ClipArtChoice", MyClipArtChoice);

			#region Tabs
			MyAnimatorTab = new AnimatorTab();
			// The same four handlers are wired to every TimelineTab that MyProperties_OnCustomEdit
			// creates, so editors opened from a nested timeline behave the same way.
			MyAnimatorTab.OnImport += new VObject(MyMovie_OnImport);
			MyAnimatorTab.OnScriptEdit += new VObjectStringStringParse(MyProperties_OnScriptEdit);
			MyAnimatorTab.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
			MyAnimatorTab.OnCustomEdit += new ObjectObject(MyProperties_OnCustomEdit);
			// Lets the form close editor pages whose library item was deleted.
			MyAnimatorTab.Movie.OnDeleteItem += new VObjectString(AnimatorForm_OnDeleteItem);
			// The "Movie" id here is what MyTabs.Show("Movie") looks up throughout the form; the
			// title is later overwritten by UpdateTitle.
			MyAnimator = MyTabs.AddPage(new LangText(Lang.Get("Untitled")), "Movie", "Movie", false, MyAnimatorTab);
			MyTabs.OnSelectedIndexChanged += new VObject(MyTabs_OnSelectedIndexChanged);
			#endregion Tabs

			// The form subscribes to these static events and, in the code shown, never
			// unsubscribes.
			MySaveManager.OnSave += new VEmpty(MySaveManager_OnSave);
			GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
			GlobalChange.OnItemChanged += new VString(GlobalChange_OnItemChanged);
			Tools.OnFocusChanged += new VEmpty(Tools_OnFocusChanged);
			DrarevexSettings.OnChanged += new VEmpty(HippoSettings_OnChanged);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
			Update.OnUpdateFound += new VString(Update_OnUpdateFound);
			// Assigned rather than added, so this replaces any handler set on ErrorForm.OnError
			// before.
			ErrorForm.OnError = new VEmpty(ErrorForm_OnError);

			SetInnerSize(new HCSize(1000, 700));
			CenterParent();
			LoadMax(false, true);

			// LoadMovie does nothing when AllowExtension refuses the name; NewMovie is reached
			// only when no file name was passed.
			if (FileName != null)
			{
				LoadMovie(FileName);
			}
			else
			{
				NewMovie();
			}
			// Run after the movie exists so the Save item and tab-dependent items reflect the
			// loaded state.
			UpdateToolbar();
			Rendering = true;
		}

		#endregion Constructor

		/// <summary>
		/// If the clip-art tab has not been opened yet, the value is only held here and is not
		/// pushed to any tab.
		/// </summary>
		private void MyClipArtChoice_OnChanged(object Value)
		{
			if (MyClipArtTab!=null)
			{
				MyClipArtTab.SiteChoice = MyClipArtChoice.Value;
			}
		}

		#region Animator Tab Events

		/// <summary>
		/// Both this and the timeline tab's OnImport open the same multi-select import dialog.
		/// </summary>
		private void MyMovie_OnImport(object Value)
		{
			Import();
		}

		#endregion Animator Tab Events

		/// <summary>
		/// Recomputes the whole toolbar from the current tab, the focused control and the
		/// selection; it is cheap to call often because Rendering is off until RefreshToolbar at
		/// the end.
		/// </summary>
		private void UpdateToolbar()
		{
			Rendering = false;
			// Save is enabled only while there are unsaved changes.
			ToolBar.Enable("Save", !LocalChange.Saved);

			// C is reused further down for the SelectNone test, so it must still hold the focused
			// control or its key-aware ancestor after this block.
			HCControl C = Tools.ActiveControl;
			// When a menu list has focus, the six edit items below keep whatever enabled state
			// they had before.
			if (!(C is HCMenuList))
			{
				// Climbs from the focused control to the first ancestor that implements
				// IKeyControl; if the walk reaches this form, its AllowedKeyTypes of None disables
				// all six items.
				while (C != null)
				{
					if (C is IKeyControl)
					{
						break;
					}
					C = C.Parent;
				}
				if (C==null)
				{
					// With no focused control, or no key-aware ancestor, the movie tab decides
					// which edit items are enabled.
					C = MyAnimatorTab;
				}
				if (C is IKeyControl)
				{
					IKeyControl IKey = (IKeyControl)C;
					// Each item tests one flag; for example, AllowedKeyTypes = Move | Delete
					// enables Move and Delete and disables Resize, Rotate, Rename and Duplicate.
					ToolBar.Enable("Move", (IKey.AllowedKeyTypes & KeyControlTypes.Move) == KeyControlTypes.Move);
					ToolBar.Enable("Resize", (IKey.AllowedKeyTypes & KeyControlTypes.Resize) == KeyControlTypes.Resize);
					ToolBar.Enable("Rotate", (IKey.AllowedKeyTypes & KeyControlTypes.Rotate) == KeyControlTypes.Rotate);
					ToolBar.Enable("Delete", (IKey.AllowedKeyTypes & KeyControlTypes.Delete) == KeyControlTypes.Delete);
					ToolBar.Enable("Rename", (IKey.AllowedKeyTypes & KeyControlTypes.Rename) == KeyControlTypes.Rename);
					ToolBar.Enable("Duplicate", (IKey.AllowedKeyTypes & KeyControlTypes.Duplicate) == KeyControlTypes.Duplicate);
				}
				else
				{
					ToolBar.Enable("Move", false);
					ToolBar.Enable("Resize", false);
					ToolBar.Enable("Rotate", false);
					ToolBar.Enable("Delete", false);
					ToolBar.Enable("Rename", false);
					ToolBar.Enable("Duplicate", false);
				}
			}
			

			// At most one of these flags is true; tabs such as Preferences, Demos or Loader leave
			// all of them false, which hides every tab-specific item below.
			bool IsAnimator = MyTabs.CurrentControl is AnimatorTab;
			bool IsHelp = MyTabs.CurrentControl is HelpTab;
			bool IsScript = MyTabs.CurrentControl is ScriptTab;
			// Code covers the four plain-text editors, which share indent and search items but not
			// comment items.
			bool Code = MyTabs.CurrentControl is CSSTab || MyTabs.CurrentControl is HTMLTab || MyTabs.CurrentControl is XMLTab || MyTabs.CurrentControl is TXTTab;
			bool IsTimeline = MyTabs.CurrentControl is TimelineTab;
			bool IsDrawing = MyTabs.CurrentControl is DrawingTab;
			bool IsImage = MyTabs.CurrentControl is ImageTab;
			bool IsLanguage = MyTabs.CurrentControl is LanguageTab;
			bool IsClipArt = MyTabs.CurrentControl is ClipArtTab;

			// The form copies the tab's AllowTabbing so tab-key handling follows the page being
			// shown.
			if (MyTabs.CurrentControl!=null)
			{
				AllowTabbing = MyTabs.CurrentControl.AllowTabbing;
			}
			else
			{
				AllowTabbing = true;
			}

			ToolBar.Show("Print", IsHelp);
			ToolBar.Show("PrintAll", IsHelp);

			// Editing items that act on movie frames are visible on the movie and timeline tabs
			// only; Rotate also shows for images.
			ToolBar.Show("Align", IsAnimator || IsTimeline);
			ToolBar.Show("Rotate", IsAnimator || IsTimeline || IsImage);
			ToolBar.Show("Resize", IsAnimator || IsTimeline);
			ToolBar.Show("Move", IsAnimator || IsTimeline);
			ToolBar.Show("Duplicate", IsAnimator || IsTimeline);
			ToolBar.Show("Rename", IsAnimator || IsTimeline);
			ToolBar.Show("Transform", IsAnimator || IsTimeline);
			ToolBar.Show("Grid", IsAnimator || IsTimeline || IsDrawing);
			ToolBar.Show("Guides", IsAnimator || IsTimeline);
			ToolBar.Show("ClearGuides", IsAnimator || IsTimeline);
			ToolBar.Show("ShowGuides", IsAnimator || IsTimeline);
			ToolBar.Show("ShowRulers", IsAnimator || IsTimeline || IsDrawing);
			ToolBar.Show("~TopLibrary", IsAnimator || IsTimeline);
			ToolBar.Show("Timeline", IsAnimator || IsTimeline);
			ToolBar.Show("PlayFromFrame", IsAnimator);
			ToolBar.Show("PlayScene", IsAnimator);
			ToolBar.Show("EditMovie", IsAnimator || IsTimeline || IsDrawing);
			ToolBar.Show("AddLayer", IsAnimator || IsTimeline);
			ToolBar.Show("ZoomPlus", IsAnimator || IsTimeline || IsHelp || IsDrawing);
			ToolBar.Show("ZoomMinus", IsAnimator || IsTimeline || IsHelp || IsDrawing);

			ToolBar.Show("ResizeDrawing", IsDrawing);
			ToolBar.Show("Adjust", IsDrawing);
			ToolBar.Show("AddPoint", IsDrawing);
			ToolBar.Show("Trace", IsDrawing);
			ToolBar.Show("Erase", IsDrawing);
			ToolBar.Show("Draw", IsDrawing);
			ToolBar.Show("DrawLine", IsDrawing);
			ToolBar.Show("DrawBox", IsDrawing);
			ToolBar.Show("DrawCircle", IsDrawing);
			ToolBar.Show("RotateShape", IsDrawing);
			ToolBar.Show("MoveShape", IsDrawing);
			ToolBar.Show("ScaleShape", IsDrawing);
			ToolBar.Show("~TopDrawShape", IsDrawing);
			ToolBar.Show("Tools", IsDrawing);

			ToolBar.Show("Filters", IsImage);
			ToolBar.Show("~TopImage", IsImage);
			ToolBar.Show("ResizeImage", IsImage);
			ToolBar.Show("FlipHorizontal", IsImage);
			ToolBar.Show("FlipVertical", IsImage);
			ToolBar.Show("ImageDraw", IsImage);
			ToolBar.Show("ImageDrawLine", IsImage);
			ToolBar.Show("ImageDrawBox", IsImage);
			ToolBar.Show("ImageDrawCircle", IsImage);
			ToolBar.Show("ImageErase", IsImage);
			ToolBar.Show("Crop", IsImage);
			ToolBar.Show("Cutout", IsImage);
			ToolBar.Show("ColorDropper", IsImage);
			ToolBar.Show("FloodFill", IsImage);
			ToolBar.Show("Blur", IsImage);
			ToolBar.Show("Sharpen", IsImage);
			ToolBar.Show("Grayscale", IsImage);
			ToolBar.Show("Sepia", IsImage);
			ToolBar.Show("Tint", IsImage);
			ToolBar.Show("Shadow", IsImage);
			ToolBar.Show("Noise", IsImage);
			ToolBar.Show("Negative", IsImage);
			ToolBar.Show("Brighten", IsImage);
			ToolBar.Show("Darken", IsImage);
			ToolBar.Show("IncreaseContrast", IsImage);
			ToolBar.Show("DecreaseContrast", IsImage);
			ToolBar.Show("TiltX", IsImage);
			ToolBar.Show("TiltY", IsImage);

			ToolBar.Show("Indent", IsScript || Code);
			ToolBar.Show("Unindent", IsScript || Code);
			ToolBar.Show("Comment", IsScript);
			ToolBar.Show("Uncomment", IsScript);

			// Uses the same "Box" to "Rectangle" replacement as the constructor so each show call
			// finds the id that was added.
			for (int i = 0; i < ShapeList.Length; i++)
			{
				ToolBar.Show("Add" + ShapeList[i].Replace("Box","Rectangle"), IsAnimator || IsTimeline);
			}

			// Built on the first call and kept for the life of the form.
			if (MyTimelineObjects == null)
			{
				MyTimelineObjects = new Dictionary<string, bool>();
				string[] Timelines = new string[] { "Timeline", "Button", "ToggleButton", "HotSpot", "Link", "GIF", "ImageSequence", "Sound", "SoundLink", "Cursor" };
				for (int i = 0; i < Timelines.Length; i++)
				{
					MyTimelineObjects.Add(Timelines[i],true);
				}
			}
			for (int i = 0; i < ObjectList.Length; i++)
			{
				// Example: on a timeline tab "AddTimeline" and "AddSound" are shown but
				// "AddTextBox" and "AddYouTube" are hidden; on the movie tab every object is
				// shown.
				ToolBar.Show("Add" + ObjectList[i], IsAnimator || (IsTimeline && MyTimelineObjects.ContainsKey(ObjectList[i])));
			}

			ToolBar.Show("Drawing", IsAnimator || IsTimeline);
			ToolBar.Show("AddImage", IsAnimator || IsTimeline);
			ToolBar.Show("AddText", IsAnimator || IsTimeline);
			ToolBar.Show("MoreShapes", IsAnimator || IsTimeline);
			ToolBar.Show("MoreObjects", IsAnimator || IsTimeline);
			ToolBar.Show("Scenes", IsAnimator);

			ToolBar.ShowSearch(false, IsHelp || IsLanguage || IsClipArt);
			ToolBar.ShowSearch(true, IsScript || Code);

			ToolBar.ShowControl("ClipArtChoice", IsClipArt);

			ToolBar.Show("~ScriptOptions", IsScript);

			// The scene holder whose selection drives the next three items: the movie for the
			// movie tab, the tab's own movie for a timeline tab, otherwise null.
			ISceneHolder M2 = null;
			if (IsAnimator)
			{
				M2 = MyAnimatorTab.Movie;
			}
			else if (IsTimeline)
			{
				M2 = ((TimelineTab)MyTabs.CurrentControl).Movie;
			}
			// && binds tighter than ||, so SelectNone is enabled when frames are selected or,
			// independently, when a text box is focused.
			ToolBar.Enable("Transform", M2 != null && LocalChange.Get(M2).SelectedFrame != null);
			ToolBar.Enable("SelectNone", M2 != null && LocalChange.Get(M2).SelectedFrame != null || C is HCTextBox);
			// Align needs at least two selected frames.
			ToolBar.Enable("Align", M2 != null && LocalChange.Get(M2).SelectedFrameCount > 1);


			// Highlights only the button of the tool the image tab reports as active.
			if (IsImage)
			{
				ImageTools Tool = MyTabs.CurrentControl.ImageTool;
				CropButton.HoldValue = Tool == ImageTools.Crop;
				CutoutButton.HoldValue = Tool == ImageTools.Cutout;
				DropperButton.HoldValue = Tool == ImageTools.ColorDropper;
				ImageDrawButton.HoldValue = Tool == ImageTools.Draw;
				ImageDrawLineButton.HoldValue = Tool == ImageTools.DrawLine;
				ImageDrawCircleButton.HoldValue = Tool == ImageTools.DrawCircle;
				ImageDrawBoxButton.HoldValue = Tool == ImageTools.DrawBox;
				ImageEraseButton.HoldValue = Tool == ImageTools.Erase;
				FloodFillButton.HoldValue = Tool == ImageTools.FloodFill;
				// Set after the IKeyControl-based enabling above, so Rotate is always enabled on
				// an image tab whatever the focused control allows.
				ToolBar.Enable("Rotate", true);
			}
			// Four drawing tools show as held buttons and the rest as checked items; Trace reads
			// the flag from MyAnimatorTab.Movie rather than from the drawing tab.
			if (IsDrawing)
			{
				DrawTools Tool = MyTabs.CurrentControl.DrawTool;
				AdjustButton.HoldValue = Tool == DrawTools.Adjust;
				MoveButton.HoldValue = Tool == DrawTools.MoveShape;
				RotateButton.HoldValue = Tool == DrawTools.RotateShape;
				ScaleButton.HoldValue = Tool == DrawTools.ScaleShape;
				ToolBar.SetCheck("Draw", Tool == DrawTools.Draw, false);
				ToolBar.SetCheck("AddPoint", Tool == DrawTools.AddPoint, false);
				ToolBar.SetCheck("DrawCircle", Tool == DrawTools.DrawCircle, false);
				ToolBar.SetCheck("DrawBox", Tool == DrawTools.DrawBox, false);
				ToolBar.SetCheck("Erase", Tool == DrawTools.Erase, false);
				ToolBar.SetCheck("DrawLine", Tool == DrawTools.DrawLine, false);
				ToolBar.SetCheck("Trace", MyAnimatorTab.Movie.Trace, false);
			}

			// A single refresh after all show, enable and check changes.
			ToolBar.RefreshToolbar();
			Rendering = true;
		}

		#region Animator Form Events

		#region Properties Events

		/// <summary>
		/// Opens or reuses an editor page for one script-like property: ParseType picks ScriptTab,
		/// CSSTab, TXTTab, HTMLTab or XMLTab, a page is looked up by owner name plus page id, and
		/// SetEvent points the page at NewOwner's NewEvent. Other ParseType values open nothing but
		/// still refresh the tabs and toolbar.
		/// </summary>
		private void MyProperties_OnScriptEdit(object NewOwner, string NewOwnerName, string NewEvent, TextBoxParseTypes ParseType)
		{
			Rendering = false;

			if (ParseType == TextBoxParseTypes.Script) //Script File
			{
				// FindTitle returns -1 when no page has both this title and this id.
				int ID = MyTabs.FindTitle(new LangText(NewOwnerName), "Script");
				if (ID == -1)
				{
					// SetEvent runs before AddPage so the new page already holds its content when
					// it first appears.
					ScriptTab ST = new ScriptTab();
					ST.SetEvent(NewOwner, NewOwnerName, NewEvent);
					MyTabs.AddPage(new LangText(NewOwnerName), "Script", "Script", true, ST);
					MyTabs.Show(ST);
				}
				else
				{
					// SetEvent is repeated on the existing page so it switches to the newly
					// requested owner and event; the type check keeps it from being called on a
					// page of a different type.
					MyTabs.SelectedIndex = ID;
					if (MyTabs.CurrentControl is ScriptTab)
					{
						((ScriptTab)MyTabs.CurrentControl).SetEvent(NewOwner, NewOwnerName, NewEvent);
					}
				}
			}
			else if (ParseType == TextBoxParseTypes.CSS)
			{
				int ID = MyTabs.FindTitle(new LangText(NewOwnerName), "CSS");
				if (ID == -1)
				{
					CSSTab ST = new CSSTab();
					ST.SetEvent(NewOwner, NewOwnerName, NewEvent);
					MyTabs.AddPage(new LangText(NewOwnerName), "CSS", "CSSFile", true, ST);
					MyTabs.Show(ST);
				}
				else
				{
					MyTabs.SelectedIndex = ID;
					if (MyTabs.CurrentControl is CSSTab)
					{
						((CSSTab)MyTabs.CurrentControl).SetEvent(NewOwner, NewOwnerName, NewEvent);
					}
				}
			}
			else if (ParseType == TextBoxParseTypes.None)
			{
				int ID = MyTabs.FindTitle(new LangText(NewOwnerName), "Text");
				if (ID == -1)
				{
					TXTTab ST = new TXTTab();
					ST.SetEvent(NewOwner, NewOwnerName, NewEvent);
					MyTabs.AddPage(new LangText(NewOwnerName), "TXT", "TextFile", true, ST);
					MyTabs.Show(ST);
				}
				else
				{
					MyTabs.SelectedIndex = ID;
					if (MyTabs.CurrentControl is TXTTab)
					{
						((TXTTab)MyTabs.CurrentControl).SetEvent(NewOwner, NewOwnerName, NewEvent);
					}
				}
			}
			else if (ParseType == TextBoxParseTypes.HTML)
			{
				int ID = MyTabs.FindTitle(new LangText(NewOwnerName), "HTML");
				if (ID == -1)
				{
					HTMLTab ST = new HTMLTab();
					ST.SetEvent(NewOwner, NewOwnerName, NewEvent);
					MyTabs.AddPage(new LangText(NewOwnerName), "HTML", "HTML", true, ST);
					MyTabs.Show(ST);
				}
				else
				{
					MyTabs.SelectedIndex = ID;
					if (MyTabs.CurrentControl is HTMLTab)
					{
						((HTMLTab)MyTabs.CurrentControl).SetEvent(NewOwner, NewOwnerName, NewEvent);
					}
				}
			}
			else if (ParseType == TextBoxParseTypes.XML)
			{
				int ID = MyTabs.FindTitle(new LangText(NewOwnerName), "XML");
				if (ID == -1)
				{
					XMLTab ST = new XMLTab();
					ST.SetEvent(NewOwner, NewOwnerName, NewEvent);
					MyTabs.AddPage(new LangText(NewOwnerName), "XML", "XMLFile", true, ST);
					MyTabs.Show(ST);
				}
				else
				{
					MyTabs.SelectedIndex = ID;
					if (MyTabs.CurrentControl is XMLTab)
					{
						((XMLTab)MyTabs.CurrentControl).SetEvent(NewOwner, NewOwnerName, NewEvent);
					}
				}
			}
			// Runs for every ParseType, including those that opened nothing.
			MyTabs.Refresh();
			UpdateToolbar();
			MyTabs.Invalidate();
			Rendering = true;
		}

		/// <summary>
		/// Called when a property editor asks for a custom edit; the return value becomes the
		/// property's value. Timelines, images and drawings open or select a page and return Value
		/// unchanged; a Loader opens the single loader page; image and option lists run a dialog
		/// and may return a new list; sounds show a dialog. Any other type is returned as given.
		/// </summary>
		private object MyProperties_OnCustomEdit(object Value)
		{
			if (Value is Timeline)
			{
				#region Timeline
				Rendering = false;
				Timeline T = (Timeline)Value;
				// Pages are matched by the item's library name, so Library_OnRename must keep page
				// titles in step with the library.
				int ID = MyTabs.FindTitle(new LangText(MyAnimatorTab.Movie.Library.GetName(T)), "Timeline");
				if (ID == -1)
				{
					TimelineTab ST = new TimelineTab();
					// Wired like the movie tab so editors opened from inside this timeline open
					// further pages in this form.
					ST.OnImport += new VObject(MyTimelineTab_OnImport);
					ST.OnScriptEdit += new VObjectStringStringParse(MyProperties_OnScriptEdit);
					ST.OnCustomChoice += new StringArrayString(MyProperties_OnCustomChoice);
					ST.OnCustomEdit += new ObjectObject(MyProperties_OnCustomEdit);
					// SetTimeline runs before AddPage so the page is complete when first shown.
					ST.SetTimeline(T, MyAnimatorTab.Movie);
					MyTabs.AddPage(new LangText(MyAnimatorTab.Movie.Library.GetName(T)), "Timeline", "Timeline", true, ST);
					MyTabs.Show(ST);
					MyTabs.Refresh();
				}
				else
				{
					MyTabs.SelectedIndex = ID;
				}
				MyTabs.Invalidate();
				UpdateToolbar();
				Rendering = true;
				return Value;
				#endregion Timeline
			}
			else if (Value is Loader)
			{
				#region Loader
				Tools.Track(Tools.PlatformCode + "Loader");
				
				Rendering = false;

				// Only one loader page exists; SetLoader runs on every request so it shows the
				// loader just passed in.
				if (MyLoaderTab == null)
				{
					MyLoaderTab = new LoaderTab();
				}

				MyLoaderTab.SetLoader(MyAnimatorTab.Movie, (Loader)Value, MyAnimatorTab.Movie.BackColor);
				// Looked up by id rather than title because there is at most one "Loader" page.
				int ID = MyTabs.FindIndex("Loader");
				if (ID == -1)
				{
					MyTabs.AddPage(new LangText("~Loader"), "Loader", "Loader", true, MyLoaderTab);
					// Looked up again because AddPage's return value is not used here.
					ID = MyTabs.FindIndex("Loader");
					MyTabs.Refresh();
				}
				MyTabs.SelectedIndex = ID;
				UpdateToolbar();
				MyTabs.Invalidate();
				Rendering = true;
				return Value;
				#endregion Loader
			}
			else if (Value is BitmapItem)
			{
				#region Image
				Rendering = false;
				BitmapItem I = (BitmapItem)Value;
				int ID = MyTabs.FindTitle(new LangText(MyAnimatorTab.Movie.Library.GetName(I)), "Image");
				if (ID == -1)
				{
					ImageTab ST = new ImageTab();
					// Switching tools in the image page reruns UpdateToolbar so the held button
					// follows the tool.
					ST.OnImageToolChanged += new VObject(MyImageTab_OnImageToolChanged);
					ST.SetImage(MyAnimatorTab.Movie, I);
					MyTabs.AddPage(new LangText(MyAnimatorTab.Movie.Library.GetName(I)), "Image", "Image", true, ST);
					MyTabs.Show(ST);
					MyTabs.Refresh();
				}
				else
				{
					MyTabs.SelectedIndex = ID;
				}
				MyTabs.Invalidate();
				UpdateToolbar();
				Rendering = true;
				return Value;
				#endregion Image
			}
			else if (Value is ImageList)
			{
				#region ImageList
				ImageList Old = (ImageList)Value;
				// The library is passed so the dialog can offer the movie's own items.
				ImageListForm F = ImageListForm.Create(MyAnimatorTab.Movie.Library, Old);
				DialogResult DR = F.ShowDialog(this);
				ImageList New = Old;
				if (DR == DialogResult.OK)
				{
					New = F.FinalList;
				}
				// This is a reference comparison: OK replaces the list with FinalList, while
				// Cancel or an unchanged list falls through to return the original Value.
				if (New != Old)
				{
					return New;
				}
				#endregion ImageList
			}
			else if (Value is OptionList)
			{
				#region OptionList
				OptionList Old = (OptionList)Value;
				OptionListForm F = OptionListForm.Create(MyAnimatorTab.Movie.Library, Old);
				DialogResult DR = F.ShowDialog(this);
				OptionList New = Old;
				if (DR == DialogResult.OK)
				{
					New = F.FinalList;
				}
				if (New != Old)
				{
					return New;
				}
				#endregion OptionList
			}
			else if (Value is SoundItem)
			{
				#region Sound
				// Linked sounds get no dialog and are returned as they are.
				if (!((SoundItem)Value).IsLink)
				{
					SoundForm F = SoundForm.Create((SoundItem)Value);
					F.ShowDialog(this);
				}
				#endregion Sound
			}
			else if (Value is Drawing)
			{
				#region Drawing
				Rendering = false;
				Drawing D = (Drawing)Value;
				int ID = MyTabs.FindTitle(new LangText(MyAnimatorTab.Movie.Library.GetName(D)), "Drawing");
				if (ID == -1)
				{
					DrawingTab DT = new DrawingTab();
					// Tool changes in the drawing page rerun UpdateToolbar to move the check
					// marks.
					DT.OnDrawToolChanged += new VObject(MyDrawingTab_OnDrawToolChanged);
					DT.SetDrawing(D, MyAnimatorTab.Movie);
					MyTabs.AddPage(new LangText(MyAnimatorTab.Movie.Library.GetName(D)), "Drawing", "Drawing", true, DT);
					MyTabs.Show(DT);
					MyTabs.Refresh();
				}
				else
				{
					MyTabs.SelectedIndex = ID;
				}
				MyTabs.Invalidate();
				UpdateToolbar();
				Rendering = true;
				#endregion Drawing
			}

			return Value;
		}

		private void MyImageTab_OnImageToolChanged(object Value)
		{
			UpdateToolbar();
		}

		private void MyDrawingTab_OnDrawToolChanged(object Value)
		{
			UpdateToolbar();
		}

		#endregion Properties Events

		#region Timeline Tab Events

		private void MyTimelineTab_OnImport(object Value)
		{
			Import();
		}

		#endregion Timeline Tab Events

		#endregion Animator Form Events

		/// <summary>
		/// Builds the choice list for a "#Library…" tag: "#LibraryImage", "#LibraryCursor" and
		/// "#LibraryOgg" collect names of bitmap, cursor and ogg items, and any other tag yields no
		/// names.
		/// </summary>
		private string[] MyProperties_OnCustomChoice(string Value1)
		{
			Library L = MyAnimatorTab.Movie.Library;
			List<string> A = new List<string>();

			for (int i = 0; i < L.Count; i++)
			{
				switch (Value1)
				{
					case "#LibraryImage":
						// L[i] gives the item name at position i, and L[name] gives the item
						// itself, which is then type-tested.
						if (L[L[i]] is BitmapItem)
							A.Add(L[i]);
						break;
					case "#LibraryCursor":
						if (L[L[i]] is CursorItem)
							A.Add(L[i]);
						break;
					case "#LibraryOgg":
						if (L[L[i]] is OggItem)
							A.Add(L[i]);
						break;
				}
			}

			// Slot 0 is left null, so the result always has one entry more than the matches; an
			// unknown tag returns an array holding only that null.
			string[] R = new string[1 + A.Count];

			for (int i = 0; i < A.Count; i++)
			{
				R[i+1] = A[i];
			}

			return R;
		}
	
		/// <summary>
		/// Both search handlers forward to the current tab, so they expect a page to be selected.
		/// </summary>
		private int ToolBar_OnSearch(object Value1, string Value2)
		{
			return MyTabs.CurrentControl.Search(Value2);
		}

		private void ToolBar_OnShowSearch(object Value1, int Value2)
		{
			MyTabs.CurrentControl.ShowSearch(Value2);
		}

		protected override void OnBaseMouseMove(HCMouseEvent e)
		{
			if (!Tools.Namespace)
			{
				Top = -Height * 3;
			}
			base.OnBaseMouseMove(e);
		}
		#region Menu Bar Commands
		
		/// <summary>
		/// Opens pages requested by name from elsewhere: "Language" opens or reuses the language
		/// page and passes Data to it, "Movie" selects the movie page, and any other name is
		/// ignored.
		/// </summary>
		public override void ShowTab(string Name, object Data)
		{
			#region Show Tabs

			if (Name == "Language")
			{
				#region Language
				Tools.Track(Tools.PlatformCode + "Language");

				Rendering = false;

				if (MyLanguageTab == null)
				{
					MyLanguageTab = new LanguageTab();
				}
				int ID = MyTabs.FindIndex("Language");
				if (ID == -1)
				{
					MyTabs.AddPage(new LangText("~Language"), "Language", "Earth", true, MyLanguageTab);
					ID = MyTabs.FindIndex("Language");
					MyTabs.Refresh();
				}
				MyTabs.SelectedIndex = ID;
				UpdateToolbar();
				MyTabs.Invalidate();
				// Data must be a string or null here, since the cast throws for any other type.
				MyLanguageTab.SetID((string)Data);
				Rendering = true;
				#endregion Language
			}
			else if (Name == "Movie")
			{
				MyTabs.Show("Movie");
			}
			#endregion Show Tabs
		}

		/// <summary>
		/// Central toolbar and menu dispatcher: form-wide ids are handled in the switch and return;
		/// every id not matched there, and a null id, goes to the current tab's OnToolBarSelect.
		/// </summary>
		protected override void OnToolBarSelect(object Value1, string NewId)
		{
			MySaveManager.Move();
			// Runs the focused control's blur handling first, so a control still being edited gets
			// its blur before the command changes anything.
			if (Tools.ActiveControl != null)
			{
				Tools.ActiveControl.RunBlur();
			}
			// Any exception from a command or from the tab is logged together with the command id
			// and is not shown to the user.
			try
			{
				#region Tool Bar Menu Selection

				int i;

				if (NewId != null)
				{
					#region Menu Commands

					switch (NewId)
					{
						// Same steps as ShowTab("Language") except that no id is passed to the
						// language page.
						case "LanguageEditor":
							#region LanguageEditor
							Tools.Track(Tools.PlatformCode + "Language");

							Rendering = false;

							if (MyLanguageTab == null)
							{
								MyLanguageTab = new LanguageTab();
							}
							i = MyTabs.FindIndex("Language");
							if (i == -1)
							{
								MyTabs.AddPage(new LangText("~Language"), "Language", "Earth", true, MyLanguageTab);
								i = MyTabs.FindIndex("Language");
								MyTabs.Refresh();
							}
							MyTabs.SelectedIndex = i;
							UpdateToolbar();
							MyTabs.Invalidate();
							Rendering = true;
							return;
							#endregion LanguageEditor
						case "Import":
							#region Import
							Import();
							return;
							#endregion Import
						case "About":
							#region About
							// After the dialog the form redraws and rebuilds its title, since the
							// dialog may change what UpdateTitle shows.
							SpriteCache F = SpriteCache.Create(true);
							F.ShowDialog(this);
							Invalidate();
							this.Refresh();
							UpdateTitle();
							return;
							#endregion About
						case "Update":
							#region Update
							Update F2 = Update.Create(true);
							F2.ShowDialog(this);
							return;
							#endregion Update
						case "Help":
							#region Help
							Tools.Track(Tools.PlatformCode + "Help");

							Rendering = false;

							if (MyHelpTab == null)
							{
								// The help content and images are resource names built from
								// SoftwareSettings.SoftwareName; its search events drive the
								// toolbar's search box.
								MyHelpTab = new HelpTab(this, "Hippo." + SoftwareSettings.SoftwareName + ".Help.xml", "Hippo." + SoftwareSettings.SoftwareName + ".HelpImages");
								MyHelpTab.OnRequestSearch += new VObjectString(MyTab_OnRequestSearch);
								MyHelpTab.OnNextSearch += new VObject(MyTab_OnNextSearch);
							}

							i = MyTabs.FindIndex("Help");
							if (i == -1)
							{
								MyTabs.AddPage(new LangText("~Help"), "Help", "Help", true, MyHelpTab);
								i = MyTabs.FindIndex("Help");
								MyTabs.Refresh();
							}
							MyTabs.SelectedIndex = i;
							UpdateToolbar();
							MyTabs.Invalidate();
							Rendering = true;

							return;
							#endregion Help
						case "Play":
							#region Play
							// On a timeline tab the timeline's own movie plays; on any other tab
							// the main movie plays. Both paths jump to time 0 of the first scene,
							// show the player and then return to the time saved before.
							if (MyTabs.CurrentControl is TimelineTab)
							{
								TimelineTab MyTimelineTab = (TimelineTab)MyTabs.CurrentControl;
								if (MyTimelineTab.Movie.SceneCount > 0)
								{
									Tools.Track(Tools.PlatformCode + "PlayTimeline");

									// The editing time is read before playback moves it, so it can
									// be restored afterwards.
									int OldTime = LocalChange.Get(MyTimelineTab.Movie).Time;

									((TimelineTab)MyTabs.CurrentControl).Movie.MoveToTime(0, MyTimelineTab.Movie[0]);

									TimelinePlayer.Show(this, MyTimelineTab.Movie);

									MyTimelineTab.Movie.MoveToTime(OldTime);

									MyTimelineTab.Invalidate();
								}
							}
							else
							{
								// Requires a movie, at least one scene and a current scene, since
								// the current scene is restored after playback.
								if (MyAnimatorTab.Movie != null && MyAnimatorTab.Movie.SceneCount > 0 && MyAnimatorTab.Movie.CurrentScene != null)
								{
									Tools.Track(Tools.PlatformCode + "Play");

									int OldTime = LocalChange.Get(MyAnimatorTab.Movie).Time;
									Scene S = MyAnimatorTab.Movie.CurrentScene;

									MyAnimatorTab.Movie.MoveToTime(0, MyAnimatorTab.Movie[0]);

									Player.Show(this, MyAnimatorTab.Movie);

									MyAnimatorTab.Movie.MoveToTime(OldTime, S);

									MyAnimatorTab.Invalidate();
								}
							}
							return;


							#endregion
						// Unlike Play, it does not jump to time 0, so playback starts at the
						// current time; the old time and scene are still restored afterwards.
						case "PlayFromFrame":
							#region PlayFromFrame
							if (MyAnimatorTab.Movie.SceneCount > 0)
							{
								Tools.Track(Tools.PlatformCode + "Play");

								int OldTime = LocalChange.Get(MyAnimatorTab.Movie).Time;
								Scene S = MyAnimatorTab.Movie.CurrentScene;

								Player.Show(this, MyAnimatorTab.Movie);

								MyAnimatorTab.Movie.MoveToTime(OldTime, S);

								MyAnimatorTab.Invalidate();
							}
							return;

							#endregion
						// Jumps to time 0 of the current scene rather than the first scene, then
						// restores the old time and scene.
						case "PlayScene":
							#region PlayScene
							if (MyAnimatorTab.Movie.SceneCount > 0)
							{
								Tools.Track(Tools.PlatformCode + "Play");

								int OldTime = LocalChange.Get(MyAnimatorTab.Movie).Time;
								Scene S = MyAnimatorTab.Movie.CurrentScene;

								MyAnimatorTab.Movie.MoveToTime(0, MyAnimatorTab.Movie.CurrentScene);

								Player.Show(this, MyAnimatorTab.Movie);

								MyAnimatorTab.Movie.MoveToTime(OldTime, S);

								MyAnimatorTab.Invalidate();
							}
							return;

							#endregion
						case "ClipArt":
							#region ClipArt
							Tools.Track(Tools.PlatformCode + "ClipArt");

							Rendering = false;

							if (MyClipArtTab == null)
							{
								MyClipArtTab = new ClipArtTab();
								MyClipArtTab.OnDownload += new VObjectString(MyClipArtTab_OnDownload);
							}
							i = MyTabs.FindIndex("ClipArt");

							if (i == -1)
							{
								MyTabs.AddPage(new LangText("~ClipArt"), "ClipArt", "ClipArt", true, MyClipArtTab);
								i = MyTabs.FindIndex("ClipArt");
								MyTabs.Refresh();
							}
							MyTabs.SelectedIndex = i;
							UpdateToolbar();
							MyTabs.Invalidate();
							Rendering = true;

							return;
							#endregion ClipArt
						case "Demos":
							#region Demos
							Tools.Track(Tools.PlatformCode + "Demos");

							Rendering = false;

							if (MyDemosTab == null)
							{
								MyDemosTab = new DemosTab();
								MyDemosTab.OnDownload += new VObjectString(MyDemosTab_OnDownload);
							}
							i = MyTabs.FindIndex("Demos");

							if (i == -1)
							{
								MyTabs.AddPage(new LangText("~Demos"), "Demos", "Download", true, MyDemosTab);
								i = MyTabs.FindIndex("Demos");
								MyTabs.Refresh();
							}
							MyTabs.SelectedIndex = i;
							UpdateToolbar();
							MyTabs.Invalidate();
							Rendering = true;

							return;
							#endregion Demos
						case "EditMovie":
							#region EditMovie
							// A timeline page handles EditMovie itself; otherwise the movie page
							// is selected first and then given the command.
							if (MyTabs.CurrentControl is TimelineTab)
							{
								MyTabs.CurrentControl.OnToolBarSelect(Value1, NewId);
							}
							else
							{
								MyTabs.Show("Movie");
								MyAnimatorTab.OnToolBarSelect(Value1, NewId);
							}
							return;
							#endregion EditMovie
						case "Scenes":
							#region Scenes
							#region Scene Editor

							// The dialog gets the movie and its current scene list and returns a
							// new list in F3.SceneList.
							SceneListForm F3 = SceneListForm.Create(MyAnimatorTab.Movie, MyAnimatorTab.Movie.SceneList);
							DialogResult DR3 = F3.ShowDialog(this);

							if (DR3 == DialogResult.OK)
							{
								// The undo step records the current SceneList before it is
								// replaced, so undo restores the list as it was before the dialog.
								LocalChange.Get(MyAnimatorTab.Movie).Undo.ChangeProperty(MyAnimatorTab.Movie, "SceneList");
								Rendering = false;
								SceneList NewList = F3.SceneList;
								// Temporary names are applied before the list is assigned to the
								// movie.
								NewList.ApplyTempNames();
								MyAnimatorTab.Movie.SceneList = NewList;
								MyAnimatorTab.SetSceneName();
								Rendering = true;
							}
							return;

							#endregion Scene Editor
							#endregion Scenes
						case "Preferences":
							#region Preferences
							Tools.Track(Tools.PlatformCode + "Preferences");

							Rendering = false;

							if (MyPreferencesTab == null)
							{
								MyPreferencesTab = new PreferencesTab();
							}
							i = MyTabs.FindIndex("Preferences");
							if (i == -1)
							{
								MyTabs.AddPage(new LangText("~Preferences"), "Preferences", "Edit", true, MyPreferencesTab);
								i = MyTabs.FindIndex("Preferences");
								MyTabs.Refresh();
							}
							MyTabs.SelectedIndex = i;
							UpdateToolbar();
							MyTabs.Invalidate();
							Rendering = true;

							return;
							#endregion Preferences
						// New and Open first let the user save or cancel; Cancel leaves the
						// current movie in place.
						case "New":
							#region New
							if (CheckSaved())
							{
								NewMovie();
							}
							return;

							#endregion New
						case "ImportLibrary":
							#region ImportLibrary
							ImportLibrary();
							return;
							#endregion ImportLibrary
						case "Open":
							#region Open
							if (CheckSaved())
							{
								Open();
							}
							return;

							#endregion Open
						case "SaveAs":
							#region SaveAs
							SaveAs();
							return;
							#endregion SaveAs
						case "Save":
							#region Save
							// Save(false) counts as a manual save; with no file name it falls
							// through to SaveAs.
							Save(false);
							return;
							#endregion Save
						case "Export":
							{
								#region Export
								// OldTime is restored after the export dialog closes, so the
								// editor returns to where it was.
								int OldTime = LocalChange.Get(MyAnimatorTab.Movie).Time;
								Tools.Track(Tools.PlatformCode + "Export");
								Export F4 = null;

								// An unsaved movie exports under the localized "Untitled" name;
								// otherwise the file name without extension is used.
								if (MyAnimatorTab.Movie.Filename == null)
								{
									F4 = Export.Create(MyAnimatorTab.Movie, Lang.Get("Untitled"));
								}
								else
								{
									F4 = Export.Create(MyAnimatorTab.Movie, Path.GetFileNameWithoutExtension(MyAnimatorTab.Movie.Filename));
								}
								F4.ShowDialog(this);
								MyAnimatorTab.Movie.MoveToTime(OldTime);
								MyAnimatorTab.Invalidate();
								return;
								#endregion Export
							}
					}
					#endregion Menu Commands
				}

				// Reached for every id not matched above, including the Add…, filter and tool ids.
				if (MyTabs.CurrentControl != null)
				{
					MyTabs.CurrentControl.OnToolBarSelect(Value1, NewId);
				}

				#endregion Tool Bar Menu Selection
				
			}
			catch (Exception E)
			{
				Tools.TrackError("MainMenu " + E.ToString() + "," + NewId);
			}
		}
		/// <summary>
		/// A downloaded clip-art file is imported like a one-file selection, and only when the
		/// download dialog returns OK and the file exists on disk.
		/// </summary>
		private void MyClipArtTab_OnDownload(object Value1, string Value2)
		{
			Download F = Download.Create(Value2);
			DialogResult DR = F.ShowDialog(this);
			if (DR == DialogResult.OK && File.Exists(F.Filename))
			{
				Import(new string[] {F.Filename });
			}
		}
		/// <summary>
		/// A downloaded demo is loaded as the current movie and the movie page is selected.
		/// </summary>
		private void MyDemosTab_OnDownload(object Value1, string Value2)
		{
			Download F = Download.Create(Value2);
			DialogResult DR = F.ShowDialog(this);
			if (DR == DialogResult.OK && File.Exists(F.Filename))
			{
				LoadMovie(F.Filename);
				MyTabs.Show("Movie");
			}
		}

		/// <summary>
		/// Every tab switch reruns UpdateToolbar so the visible item set matches the new page.
		/// </summary>
		private void MyTabs_OnSelectedIndexChanged(object Value)
		{
			UpdateToolbar();
		}

		#region Help Tab Events

		private void MyTab_OnNextSearch(object Value)
		{
			ToolBar.NextSearch();
		}

		private void MyTab_OnRequestSearch(object Value1, string Value2)
		{
			ToolBar.Search(Value2);
		}

		#endregion Help Tab Events
		#region Recent Files

		/// <summary>
		/// Opening a recent file goes through the same save check as Open.
		/// </summary>
		protected override void OnToolBarSelectRecent(object Value1, string Value2)
		{
			if (Tools.ActiveControl != null)
			{
				Tools.ActiveControl.RunBlur();
			}

			if (CheckSaved())
			{
				LoadMovie(Value2);
			}
		}

		#endregion Recent Files
		#endregion Menu Bar Commands
		#region Open Filenames

		/// <summary>
		/// Only the first name is loaded; further names in the array are ignored, and a null or
		/// empty array does nothing.
		/// </summary>
		public void OpenFiles(string[] filenames)
		{
			if (filenames != null && filenames.Length > 0)
			{
				if (CheckSaved())
				{
					LoadMovie(filenames[0]);
				}
			}
		}

		#endregion Open Filenames
		#region Import Library

		/// <summary>
		/// Loads another .hani file into the current movie's library through
		/// MyAnimatorTab.LoadLibrary; the current movie stays open.
		/// </summary>
		private void ImportLibrary()
		{
			OpenFileDialog OFD = new OpenFileDialog();

			OFD.DefaultExt = "hani";
			OFD.Filter = "Hippo Animation (*.hani)|*.hani;|All files (*.*)|*.*";
			OFD.InitialDirectory = SoftwareSettings.GetRecentDirectory();
			DialogResult DR = OFD.ShowDialog(this);

			if (DR == DialogResult.OK)
			{
				MyAnimatorTab.LoadLibrary(OFD.FileName);
				Tools.Track(Tools.PlatformCode + "ImportLibrary");
			}
		}

		#endregion Import Library
		#region New

		/// <summary>
		/// The rename handler is taken off the old library and put on the library that exists after
		/// NewMovie, so page titles follow renames in the current library only and the handler is
		/// never attached twice.
		/// </summary>
		private void NewMovie()
		{
			Rendering = false;
			MyAnimatorTab.Movie.Library.OnRename -= new VStringString(Library_OnRename);
			// Editor pages refer to items of the old movie, so they are closed before the movie is
			// replaced.
			CloseOldTabs();
			MyAnimatorTab.NewMovie();
			UpdateTitle();
			MyTabs.Show("Movie");
			MyAnimatorTab.Movie.Library.OnRename += new VStringString(Library_OnRename);
			Rendering = true;
		}

		/// <summary>
		/// Builds the window and movie-page titles; for example, a movie at "C:\Work\Intro.hani"
		/// gives "Intro.hani : " + FullSoftwareName + " 2.3" in the window and "Intro" on the page,
		/// and an unnamed movie gives "Untitled.hani : …".
		/// </summary>
		public override void UpdateTitle()
		{
			Version V = Tools.Version;

			if (MyAnimatorTab.Movie.Filename == null)
			{
				Text = Lang.Get("Untitled") + ".hani : " + SoftwareSettings.FullSoftwareName + " " + V.Major + "." + V.Minor;
				MyAnimator.Text = new LangText(Lang.Get("Untitled"));
			}
			else
			{
				Text = Path.GetFileName(MyAnimatorTab.Movie.Filename) + " : " + SoftwareSettings.FullSoftwareName + " " + V.Major + "." + V.Minor;
				MyAnimator.Text = new LangText(Path.GetFileNameWithoutExtension(MyAnimatorTab.Movie.Filename));
			}
			// Tags are appended in a fixed order: the beta tag first, then the free-version tag.
			if (Tools.IsBeta)
			{
				Text += " [Beta]";
			}
			if (!Keyboard.F5)
			{
				Text += " [" + Lang.Get("FreeVersion") + "]";
			}
		}

		#endregion New
		#region Check Save or not

		/// <summary>
		/// Gives the user a chance to save when an error is reported; the result of CheckSaved is
		/// ignored.
		/// </summary>
		private void ErrorForm_OnError()
		{
			CheckSaved();
		}

		/// <summary>
		/// Returns true when the caller may discard the current movie: it is already saved, the
		/// user saved it, or the user answered No. It returns false on Cancel or when the save
		/// fails.
		/// </summary>
		private bool CheckSaved()
		{
			// Blurring first lets a pending edit reach the movie before the Saved flag is read.
			if (Tools.ActiveControl != null)
			{
				Tools.ActiveControl.RunBlur();
			}

			if (LocalChange.Saved)
			{
				return true;
			}
			DialogResult DR = MessageForm.Show(this, Lang.Get("SaveWarning"), Lang.Get("Save"), "Save", MessageBoxButtons.YesNoCancel);
			if (DR == DialogResult.Yes)
			{
				return Save(false);
			}
			if (DR == DialogResult.Cancel)
			{
				return false;
			}
			return true;
		}

		#endregion Check Save or not
		#region Keyboard Events and other event handlers

		/// <summary>
		/// Keys go first to the toolbar's shortcuts, then to the current tab, then to the base
		/// form.
		/// </summary>
		protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
		{
			MySaveManager.Move();
			if (ToolBar.RunShortcut(keyData))
			{
				return true;
			}
			// Ctrl+Right and Ctrl+Left inside a text box go straight to the base handler, skipping
			// the tab's shortcuts.
			if (keyData == ShortcutKey.ControlRight)
			{
				if (GetActiveControl() is HCTextBox)
				{
					return base.OnBaseCmdKeyPressed(keyData);
				}
			}
			else if (keyData == ShortcutKey.ControlLeft)
			{
				if (GetActiveControl() is HCTextBox)
				{
					return base.OnBaseCmdKeyPressed(keyData);
				}
			}
			if (MyTabs.CurrentControl != null && MyTabs.CurrentControl.RunShortcut(keyData))
			{
				return true;
			}
			return base.OnBaseCmdKeyPressed(keyData);
		}

		/// <summary>
		/// Focus moves change which edit items are enabled, so the toolbar is recomputed.
		/// </summary>
		private void Tools_OnFocusChanged()
		{
			UpdateToolbar();
		}

		private void GlobalChange_OnValueChanged(object Value1, string Value2)
		{
			MySaveManager.Move();
		}

		/// <summary>
		/// May be raised on a worker thread; Invoke re-enters the method on the UI thread, so in
		/// that case MySaveManager.Move runs twice and Refresh runs once on the UI thread.
		/// </summary>
		private void HippoSettings_OnChanged()
		{
			MySaveManager.Move();
			if (InvokeRequired)
			{
				Invoke(new VEmpty(HippoSettings_OnChanged));
			}
			else
			{
				DrarevexSettings.Refresh();
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			Tools.F24(this);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (Tools.FindNextDate())
			{
				if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
				{
					Tools.TrackError("SmileDeactivateFormEmpty " + Tools.F11());
					Visible = false;
					Keyboard.F24();
				}
			}


			base.OnDeactivate(e);
		}

		/// <summary>
		/// Only selection changes and a change of the Saved flag affect the toolbar; other item
		/// names are ignored after the save manager is told.
		/// </summary>
		private void GlobalChange_OnItemChanged(string Value1)
		{
			MySaveManager.Move();
			switch (Value1)
			{
				case "MovieSelectedFrame":
				case "Saved":
				case "TimelineSelectedFrame":
					UpdateToolbar();
					break;
			}
		}


		/// <summary>
		/// The update check may report from another thread, so the prompt is marshalled to the UI
		/// thread before any dialog is shown.
		/// </summary>
		private void Update_OnUpdateFound(string NewVersion)
		{
			if (InvokeRequired)
			{
				Invoke(new VString(TSUpdate), new object[] { NewVersion });
			}
			else
			{
				TSUpdate(NewVersion);
			}
		}

		/// <summary>
		/// Any failure while showing the prompt or the update dialog is swallowed.
		/// </summary>
		private void TSUpdate(string NewVersion)
		{
			try
			{
				DialogResult DR = MessageForm.Show(this, Lang.Get("Update") + " " + NewVersion + "\r\n\r\n" + Lang.Get("UpdateAvailable"), Lang.Get("Update") + " " + NewVersion, "Update", MessageBoxButtons.YesNo);
				if (DR == DialogResult.Yes)
				{
					Update F = Update.Create(true);
					F.ShowDialog(this);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reuses OnResize with null arguments to relayout the tabs after the interface size
		/// changes.
		/// </summary>
		private void Art_OnInterfaceSizeChanged()
		{
			OnResize(null);
		}

		/// <summary>
		/// Does nothing when there is nothing to save; exceptions from Invoke are swallowed.
		/// </summary>
		private void MySaveManager_OnSave()
		{
			if (!LocalChange.Saved)
			{
				if (InvokeRequired)
				{
					try
					{
						Invoke(new VEmpty(TSSave));
					}
					catch
					{
					}
				}
				else
				{
					TSSave();
				}
			}
		}

		/// <summary>
		/// The save manager is disposed before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (MySaveManager != null)
			{
				MySaveManager.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only movies that already have a file name are autosaved, so an autosave never opens the
		/// Save As dialog; the Save button is highlighted while it runs.
		/// </summary>
		private void TSSave()
		{
			if (MyAnimatorTab.Movie.Filename != null)
			{
				ToolBar.Highlight("Save", true);
				Save(true);
				ToolBar.Highlight("Save", false);
			}
		}

		#endregion Keyboard Events and other event handlers
		#region Update Title with Version

		private bool SaveTest()
		{
			// Total stays -1 when the call throws.
			int Total = -1;
			try
			{
				Total = Keyboard.F15();
			}
			catch
			{
			}

			if (Total < 0 && Keyboard.F5)
			{
				if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
				{
					LocalChange.Saved = true;
					Tools.TrackError("SmileDeactivateTrial " + Tools.F11());
					Keyboard.F4(this, true);
					return true;
				}
			}
			if (Tools.FindNextDate())
			{
				if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
				{
					LocalChange.Saved = true;
					Tools.TrackError("SmileDeactivateKey " + Tools.F11());
					Tools.FindPrevious();
					return true;
				}
			}
			

			return false;
		}

		#endregion Update Title with Version
		#region Open and Save Files

		/// <summary>
		/// Decides whether LoadMovie may open a file: ".hani" passes, known video and import-only
		/// extensions show a message and are refused, and any other extension, including none, asks
		/// the user and passes only on Yes. A null or empty name is refused without a message.
		/// </summary>
		private bool AllowExtension(string Filename)
		{
			if (string.IsNullOrEmpty(Filename))
			{
				return false;
			}

			// Matching is case-insensitive because the extension is lowercased, so "Clip.HANI"
			// passes.
			string lword = Path.GetExtension(Filename).ToLower();
			if (lword != null)
			{
				switch (lword)
				{
					#region Animation
					case ".hani":
						return true;
					#endregion Animation
					#region Video
					case ".mp4":
					case ".wmv":
					case ".avi":
					case ".mov":
						MessageForm.Show(Lang.Get("UnknownVideoExtension", Path.GetFileName(Filename)), Lang.Get("Open"), "Video", MessageBoxButtons.OK);
						return false;
					#endregion Video
					#region Media
					case ".jpg":
					case ".gif":
					case ".bmp":
					case ".png":
					case ".jpeg":
					case ".tif":
					case ".tiff":
					case ".wmf":
					case ".hdrw":
					case ".svg":
					case ".js":
					case ".css":
					case ".xml":
					case ".wav":
					case ".mp3":
					case ".ogg":
						MessageForm.Show(Lang.Get("UnknownImportExtension", Path.GetFileName(Filename)), Lang.Get("Open"), "Import", MessageBoxButtons.OK);
						return false;
					#endregion Media
				}
			}

			if (MessageForm.Show(Lang.Get("UnknownExtension", Path.GetFileName(Filename)), Lang.Get("Open"), "Document", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Walks backwards because ClosePage removes the page at i and shifts later pages down;
		/// each page's content is cleared before the page is closed.
		/// </summary>
		private void CloseOldTabs()
		{
			for (int i = MyTabs.Count - 1; i >= 0; i--)
			{
				if (MyTabs[i].Id == "Script" ||
					MyTabs[i].Id == "Timeline" ||
					MyTabs[i].Id == "Drawing" ||
					MyTabs[i].Id == "Image" ||
					MyTabs[i].Id == "CSS" ||
					MyTabs[i].Id == "TXT" ||
					MyTabs[i].Id == "HTML" ||
					MyTabs[i].Id == "XML" ||
					MyTabs[i].Id == "Loader"
					)
				{
					MyTabs[i].Control.Clear();
					MyTabs.ClosePage(i);
				}
			}
		}

        /// <summary>
        /// Value2 is the deleted item's name; editor pages with that title are closed. The Loader
        /// page is not in this list, so it stays open.
        /// </summary>
        private void AnimatorForm_OnDeleteItem(object Value1, string Value2)
        {			
			for (int i = MyTabs.Count - 1; i >= 0; --i)
			{
				if ((string)MyTabs[i].Text == Value2)
				{
					if (
						MyTabs[i].Id == "Script" ||
						MyTabs[i].Id == "Timeline" ||
						MyTabs[i].Id == "Drawing" ||
						MyTabs[i].Id == "Image" ||
						MyTabs[i].Id == "CSS" ||
						MyTabs[i].Id == "TXT" ||
						MyTabs[i].Id == "HTML" ||
						MyTabs[i].Id == "XML"
						)
					{
						MyTabs.ClosePage(i);
					}
				}
				
			}
        }

		/// <summary>
		/// Value1 is the old name and Value2 the new one; a matching editor page gets the new title
		/// and is told about the rename so it can follow it.
		/// </summary>
		private void Library_OnRename(string Value1, string Value2)
		{
			for (int i = MyTabs.Count - 1; i >= 0; i--)
			{
				if (
					MyTabs[i].Id == "Script" ||
					MyTabs[i].Id == "Image" ||
					MyTabs[i].Id == "Drawing" ||
					MyTabs[i].Id == "Timeline" ||
					MyTabs[i].Id == "CSS" ||
					MyTabs[i].Id == "TXT" ||
					MyTabs[i].Id == "HTML" ||
					MyTabs[i].Id == "XML"
					)
				{
					if (MyTabs[i].Text.ToString() == Value1)
					{
						MyTabs[i].Text = new LangText(Value2);
						if (MyTabs[i].Control != null)
						{
							MyTabs[i].Control.Rename(Value1, Value2);
						}
						MyTabs.Refresh();
						MyTabs.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Same steps as NewMovie but loading a file; ToolBar.UpdateRecent rebuilds the recent list
		/// after the load.
		/// </summary>
		private void LoadMovie(string FileName)
		{
			if (AllowExtension(FileName))
			{
				Rendering = false;
				MyAnimatorTab.Movie.Library.OnRename -= new VStringString(Library_OnRename);
				CloseOldTabs();
				MyAnimatorTab.Load(FileName);
				ToolBar.UpdateRecent();
				UpdateTitle();
				MyTabs.Show("Movie");
				MyAnimatorTab.Movie.Library.OnRename += new VStringString(Library_OnRename);
				Rendering = true;
			}
		}

		/// <summary>
		/// Asks for a .hani path, stores it as the movie's file name, last file and recent entry,
		/// then writes it with Save; returns false on Cancel or when an exception is thrown.
		/// </summary>
		private bool SaveAs()
		{
			try
			{
				SaveFileDialog SFD = new SaveFileDialog();

				SFD.Filter = "Hippo Animation (*.hani)|*.hani;";

				SFD.FilterIndex = 1;
				SFD.InitialDirectory = SoftwareSettings.GetRecentDirectory();

				if (MyAnimatorTab.Movie.Filename == null)
				{
					SFD.FileName = Lang.Get("Untitled");
				}
				else
				{
					string Filename = Path.GetFileName(MyAnimatorTab.Movie.Filename);
					// Strips the file name and its separator from the full path; for "C:\a\b.hani"
					// (11 characters) and "b.hani" (6), Substring(0, 11 - 6 - 1) gives "C:\a".
					SFD.InitialDirectory = MyAnimatorTab.Movie.Filename.Substring(0, MyAnimatorTab.Movie.Filename.Length - Filename.Length - 1);
					SFD.FileName = Filename;
				}

				DialogResult DR = SFD.ShowDialog(this);


				if (DR == DialogResult.OK)
				{
					MyAnimatorTab.Movie.Filename = SFD.FileName;
					SoftwareSettings.SetString("LastFile", SFD.FileName);
					SoftwareSettings.AddRecent(SFD.FileName);
					SoftwareSettings.Save();
					UpdateTitle();
					MyAnimatorTab.Focus();
					// Filename is already set, so Save does not call back into SaveAs.
					bool Done = Save(false);
					// The list skips files not on disk, so it is rebuilt once the file is written.
					ToolBar.UpdateRecent();
					Invalidate();
					return Done;
				}
				return false;
			}
			catch (Exception e)
			{
				MessageForm.Show(this, Lang.Get("ErrorSave") + "\r\n\r\n" + e.Message, Lang.Get("Save"), "Save", MessageBoxButtons.OK);
				return false;
			}
		}

		/// <summary>
		/// Loads the chosen file through LoadMovie, so the extension checks apply; the "Open" event
		/// is tracked even if LoadMovie refuses the file.
		/// </summary>
		private void Open()
		{
			OpenFileDialog OFD = new OpenFileDialog();

			OFD.DefaultExt = "hani";
			OFD.Filter = "Hippo Animation (*.hani)|*.hani;|All files (*.*)|*.*";
			OFD.InitialDirectory = SoftwareSettings.GetRecentDirectory();

			DialogResult DR = OFD.ShowDialog(this);

			if (DR == DialogResult.OK)
			{
				LoadMovie(OFD.FileName);
				Tools.Track(Tools.PlatformCode + "Open");
			}
		}

		/// <summary>
		/// Writes the movie to its file; AutoSave only changes which event is tracked. Without a
		/// file name it defers to SaveAs. Returns true on success and false after a failure, which
		/// is reported to the user.
		/// </summary>
		private bool Save(bool AutoSave)
		{
			// When SaveTest returns true, Save returns true at once without writing anything.
			if (SaveTest())
			{
				return true;
			}

			if (MyAnimatorTab.Movie.Filename == null)
			{
				return SaveAs();
			}

			string TempZip = null;
			string SaveDir = null;
			bool Done = false;

			try
			{
				// Backups of the existing file are made before anything is written.
				MySaveManager.SaveBackups(MyAnimatorTab.Movie.Filename);

				string SystemDestination = SystemInformation.TempFolder + Path.DirectorySeparatorChar;

				// Picks the first free archive name: "TempHani.hani", then "TempHani1.hani",
				// "TempHani2.hani" and so on.
				TempZip = SystemDestination + "TempHani.hani";

				if (File.Exists(TempZip))
				{
					int t = 0;
					do
					{
						t++;
						TempZip = SystemDestination + "TempHani" + t + ".hani";
					}
					while (File.Exists(TempZip));
				}


				// The first candidate folder is "HippoAnimationSave", but the numbered fallbacks
				// are "HippoAnimation1", "HippoAnimation2" and so on.
				SaveDir = SystemDestination + "HippoAnimationSave" + Path.DirectorySeparatorChar;
				if (Directory.Exists(SaveDir))
				{
					int t = 0;
					do
					{
						t++;
						SaveDir = SystemDestination + "HippoAnimation" + t + Path.DirectorySeparatorChar;
					}
					while (Directory.Exists(SaveDir));
				}

				Directory.CreateDirectory(SaveDir);

				// The archive holds Animation.xml from Movie.ToXml and an Images folder written by
				// the library.
				HCIO.Save(SaveDir + "Animation.xml", MyAnimatorTab.Movie.ToXml());
				MyAnimatorTab.Movie.Library.SaveMedia(SaveDir + "Images" + Path.DirectorySeparatorChar);

				FastZip T = new FastZip();
				// The whole folder is zipped recursively into the temp archive.
				T.CreateZip(TempZip, SaveDir, true, null);

				// An empty archive counts as a failure and goes to the catch, so the target file
				// is not overwritten.
				if (new FileInfo(TempZip).Length == 0)
				{
					throw new Exception("File Zip Failed.");
				}

				// The target is overwritten only after a non-empty archive exists, so a failure
				// while building it leaves the previous file untouched.
				File.Copy(TempZip, MyAnimatorTab.Movie.Filename, true);
				if (File.Exists(TempZip))
				{
					File.Delete(TempZip);
				}
				if (Directory.Exists(SaveDir))
				{
					Directory.Delete(SaveDir, true);
				}

				// The movie is marked saved only after the copy and cleanup succeed.
				LocalChange.Saved = true;
				Done = true;

				if (AutoSave)
				{
					Tools.Track(Tools.PlatformCode + "AutoSave");
				}
				else
				{
					Tools.Track(Tools.PlatformCode + "Save");
				}
			}
			catch (Exception E)
			{
				// Best-effort cleanup of both temp items; errors here are swallowed so the
				// original error is still logged and shown.
				try
				{
					if (TempZip != null && File.Exists(TempZip))
					{
						File.Delete(TempZip);
					}
				}
				catch
				{
				}

				try
				{
					if (SaveDir != null && Directory.Exists(SaveDir))
					{
						Directory.Delete(SaveDir, true);
					}
				}
				catch
				{
				}

				Tools.TrackError("Save " + E.ToString());
				MessageForm.Show(this, Lang.Get("ErrorSave") + "\r\n\r\n" + E.Message, Lang.Get("Save"), "Save", MessageBoxButtons.OK);
			}

			// Runs after both success and failure.
			UpdateTitle();
			Tools.WriteLine("Save");
			return Done;
		}

		#endregion Open and Save Files
		#region On Base Closing and Resize

		/// <summary>
		/// Closing goes ahead only when CheckSaved allows it; Destroy is set in that case, and the
		/// quit event is tracked except on debug machines.
		/// </summary>
		public override void OnBaseClosing(HCCancelEvent e)
		{
			if (!CheckSaved())
			{
				e.Cancel = true;
			}
			else
			{
				e.Destroy = true;
			}

			if (!e.Cancel)
			{
				if (!Tools.IsDebugPC)
				{
					Tools.TSTrack(Tools.PlatformCode + "Quit");
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Needs MySaveManager and MyTabs, which the constructor creates before any toolbar
			// change can trigger a resize.
			MySaveManager.Move();
			MyTabs.Bounds = InnerBounds;

			base.OnResize(e);
		}

		#endregion On Base Closing and Resize

		#region IKeyControl Interface

		/// <summary>
		/// The form allows no edit keys itself; when UpdateToolbar's walk ends at the form, all six
		/// edit items are disabled.
		/// </summary>
		public KeyControlTypes AllowedKeyTypes
		{
			get
			{
				return KeyControlTypes.None;
			}
		}

		//Sends keyboard commands to selected control
		public bool RunShortcut(string NewId)
		{
			// The walk starts at the movie tab, whatever control has focus, and climbs through its
			// parents, stopping at the first IKeyControl that reports it ran the command.
			HCControl C = MyAnimatorTab;
			bool HasRun = false;
			while (C != null)
			{
				if (C is IKeyControl)
				{
					HasRun = ((IKeyControl)C).RunShortcut(NewId);
					if (HasRun)
					{
						return true;
					}
				}
				C = C.Parent;
			}
			return false;
		}

		#endregion IKeyControl Interface
		#region Initialize Toolbar

		/// <summary>
		/// Fills the "~ScriptOptions" menu: one submenu per script object, entries from the Scripts
		/// enum sorted and routed to a submenu by name, then fixed lists for Math, document,
		/// navigator and global functions.
		/// </summary>
		private void AddScriptOptions()
		{
			#region Initialize functions

			// Each enum name becomes the key "~" + name, which the switch below matches.
			string[] Options = Enum.GetNames(typeof(Scripts));
			int Length = Options.Length;

			string[] WebBrowserWinMobileOnly =
			{
			};
			string[] WebBrowserNotWinMobil =
			{
			};
			// Both exclusion lists are empty, so Length equals the number of enum names and every
			// name gets a slot in Temp.
			if (!Tools.IsVersion5)
			{
				Length -= WebBrowserWinMobileOnly.Length;
			}
			else
			{
				Length -= WebBrowserNotWinMobil.Length;
			}

			LangText[] Temp = new LangText[Length];

			int Count = 0;

			bool foundMatch = true;
			for (int i = 0; i < Options.Length; i++)
			{
				foundMatch = true;
				if (!Tools.IsVersion5)
				{
					for (int k = 0; k < WebBrowserWinMobileOnly.Length; k++)
					{
						if (WebBrowserWinMobileOnly[k] == Options[i])
						{
							foundMatch = false;
							break;
						}
					}
				}
				else
				{
					for (int k = 0; k < WebBrowserNotWinMobil.Length; k++)
					{
						if (WebBrowserNotWinMobil[k] == Options[i])
						{
							foundMatch = false;
							break;
						}
					}
				}
				if (foundMatch)
				{
					Temp[Count] = new LangText("~" + Options[i]);
					Count++;
				}
			}

			// Repeated passes swap neighbours out of order by case-insensitive caption until a
			// pass makes no swap; the passes start at index 1, so Temp[0] keeps its place.
			LangText Swap;
			bool Swapped = false;
			do
			{
				Swapped = false;
				for (int i = 1; i < Temp.Length - 1; i++)
				{
					if (string.Compare(Temp[i].Text, Temp[i + 1].Text, true) > 0)
					{
						Swap = Temp[i];
						Temp[i] = Temp[i + 1];
						Temp[i + 1] = Swap;
						Swapped = true;
					}
				}
			}
			while (Swapped);

			// Submenus are created before their entries; entries below refer to them by id with a
			// leading ".".
			ToolBar.Add("~Movie", "ScriptOptionsMovie", null, ImageManager.Get("Movie"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Scene", "ScriptOptionsScene", null, ImageManager.Get("Scene"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Timeline", "ScriptOptionsTimeline", null, ImageManager.Get("Timeline"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Player", "ScriptOptionsPlayer", null, ImageManager.Get("Play"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~ImageSequence", "ScriptOptionsImageSequence", null, ImageManager.Get("ImageSequence"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~ImageViewer", "ScriptOptionsImageViewer", null, ImageManager.Get("ImageViewer"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~ImageGrid", "ScriptOptionsImageGrid", null, ImageManager.Get("ImageGrid"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~TextBox", "ScriptOptionsTextBox", null, ImageManager.Get("TextBox"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Input", "ScriptOptionsInput", null, ImageManager.Get("InputText"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~ToggleButton", "ScriptOptionsToggleButton", null, ImageManager.Get("ToggleButton"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Link", "ScriptOptionsLink", null, ImageManager.Get("Link"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Page", "ScriptOptionsPage", null, ImageManager.Get("Page"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Sound", "ScriptOptionsSound", null, ImageManager.Get("Sound"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Video", "ScriptOptionsVideo", null, ImageManager.Get("Video"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~Vimeo", "ScriptOptionsVimeo", null, ImageManager.Get("Vimeo"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~YouTube", "ScriptOptionsYouTube", null, ImageManager.Get("YouTube"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~XML", "ScriptOptionsXML", null, ImageManager.Get("XMLFile"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~HTMLItem", "ScriptOptionsHTMLItem", null, ImageManager.Get("HTML"), "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);

			// These four captions have no "~" prefix; their entries are literal script text.
			ToolBar.Add("Math", "ScriptOptionsMath", null, null, "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("document", "ScriptOptionsdocument", null, null, "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("navigator", "ScriptOptionsnavigator", null, null, "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);
			ToolBar.Add("~HelpJavascriptTitleGlobal", "ScriptOptionsGlobal", null, null, "~ScriptOptions", default(ShortcutKey), default(ShortcutKey), false);

			string Word;
			// Starts at 1, matching the sort, so Temp[0] is not added to any submenu.
			for (int i = 1; i < Temp.Length; i++)
			{
				Word = Temp[i].Value;
				switch (Word)
				{
					case "~GotoAndPlay":
					case "~GotoAndStop":
					case "~Play":
					case "~Pause":
					case "~PlayClip":
					case "~PlayLoop":
					case "~Stop":
					case "~GetFrame":
					case "~SetFrame":
					case "~GetTime":
					case "~SetTime":
					case "~GetSpeed":
					case "~SetSpeed":
					case "~GetMovieWidth":
					case "~GetMovieHeight":
					case "~PlayThenLoop":
					case "~Resume":
						#region Movie
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsMovie", default(ShortcutKey), false);
						break;
						#endregion Movie
					// Item commands are placed in the Movie submenu too.
					case "~ItemDuplicate":
					case "~ItemDelete":
					case "~ItemMoveForward":
					case "~ItemMoveBackward":
					case "~ItemMoveToFront":
					case "~ItemMoveToBack":
						#region Item
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsMovie", default(ShortcutKey), false);
						break;
						#endregion Item
					case "~TimelineGotoAndPlay":
					case "~TimelineGotoAndStop":
					case "~TimelinePlay":
					case "~TimelinePause":
					case "~TimelinePlayClip":
					case "~TimelinePlayLoop":
					case "~TimelineStop":
					case "~TimelineGetFrame":
					case "~TimelineSetFrame":
					case "~TimelineGetSpeed":
					case "~TimelineSetSpeed":
					case "~TimelineGetTime":
					case "~TimelineSetTime":
					case "~TimelineGetMovieWidth":
					case "~TimelineGetMovieHeight":
					case "~TimelinePlayThenLoop":
					case "~TimelineResume":
						#region Timeline
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsTimeline", default(ShortcutKey), false);
						break;
						#endregion Timeline
					case "~GetSceneIndex":
					case "~GetSceneName":
					case "~GotoSceneIndex":
					case "~GotoSceneName":
					case "~SceneFirst":
					case "~SceneLast":
					case "~SceneNext":
					case "~ScenePrevious":
						#region Scene
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsScene", default(ShortcutKey), false);
						break;
						#endregion Scene
					case "~ClosePage":
					case "~OpenPage":
					case "~PageExecute":
						#region Page
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsPage", default(ShortcutKey), false);
						break;
						#endregion Page
					case "~CloseVideo":
					case "~OpenVideo":
					case "~VideoPause":
					case "~VideoCanPlay":
					case "~VideoPlay":
					case "~VideoResume":
					case "~VideoStop":
					case "~VideoGetDuration":
					case "~VideoGetPosition":
					case "~VideoSetPosition":
					case "~VideoGetVolume":
					case "~VideoSetVolume":
						#region Video
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsVideo", default(ShortcutKey), false);
						break;
						#endregion Video
					case "~CloseVimeo":
					case "~OpenVimeo":
						#region Vimeo
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsVimeo", default(ShortcutKey), false);
						break;
						#endregion Vimeo
					case "~CloseYouTube":
					case "~OpenYouTube":
						#region YouTube
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsYouTube", default(ShortcutKey), false);
						break;
						#endregion YouTube
					case "~Debug":
					case "~Fullscreen":
					case "~FullscreenToggle":
					case "~GetAvailableWidth":
					case "~GetAvailableHeight":
					case "~GetLeft":
					case "~GetTop":
					case "~GetWidth":
					case "~GetHeight":
					case "~GetCookie":
					case "~SetCookie":
					case "~GetEMail":
					case "~GetUrl":
					case "~GetQueryString":
					case "~SubmitGetUrl":
					case "~SubmitPostUrl":
					case "~GetTopUrl":
					case "~GetNewUrl":
					case "~GetFrameUrl":
					case "~RemoveCookie":
					case "~IsMovieTop":
					case "~IsHippo":
					case "~IsMobile":
					case "~CanAutoPlay":
					case "~ScrollBy":
					case "~ScrollTo":
						#region Player
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsPlayer", default(ShortcutKey), false);
						break;
						#endregion Player
					case "~ImageSequenceAddUrl":
					case "~ImageSequenceFirst":
					case "~ImageSequenceLast":
					case "~ImageSequenceNext":
					case "~ImageSequencePrevious":
					case "~ImageSequencePlay":
					case "~ImageSequenceStop":
					case "~ImageSequenceSetIndex":
					case "~ImageSequenceSetImage":
					case "~ImageSequenceGetIndex":
					case "~ImageSequenceGetImage":
					case "~ImageSequenceGetSpeed":
					case "~ImageSequenceSetSpeed":
						#region ImageSequence
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsImageSequence", default(ShortcutKey), false);
						break;
						#endregion ImageSequence
					case "~ImageViewerAddUrl":
					case "~ImageViewerFirst":
					case "~ImageViewerLast":
					case "~ImageViewerNext":
					case "~ImageViewerPrevious":
					case "~ImageViewerPlay":
					case "~ImageViewerStop":
					case "~ImageViewerGetIndex":
					case "~ImageViewerGetImage":
					case "~ImageViewerSetIndex":
					case "~ImageViewerSetImage":
						#region ImageViewer
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsImageViewer", default(ShortcutKey), false);
						break;
						#endregion ImageViewer
					case "~ImageGridScrollBy":
					case "~ImageGridScrollTo":
						#region ImageGrid
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsImageGrid", default(ShortcutKey), false);
						break;
						#endregion ImageGrid
					case "~InputFocus":
					case "~InputGet":
					case "~InputSet":
						#region Input
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsInput", default(ShortcutKey), false);
						break;
						#endregion Input
					// The checked getters and setters go to the Input submenu, not the
					// ToggleButton one.
					case "~InputGetChecked":
					case "~InputSetChecked":
						#region ToggleButton
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsInput", default(ShortcutKey), false);
						break;
						#endregion ToggleButton
					case "~LinkGet":
					case "~LinkSet":
						#region Link
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsLink", default(ShortcutKey), false);
						break;
						#endregion Link
					// Font-size entries share the Link submenu with the plain link getter and
					// setter.
					case "~LinkGetFontSize":
					case "~LinkSetFontSize":
						#region LinkFont
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsLink", default(ShortcutKey), false);
						break;
						#endregion LinkFont
					case "~TextBoxGet":
					case "~TextBoxSet":
						#region TextBox
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsTextBox", default(ShortcutKey), false);
						break;
						#endregion TextBox
					case "~TextBoxGetFontSize":
					case "~TextBoxSetFontSize":
						#region TextBoxFont
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsTextBox", default(ShortcutKey), false);
						break;
						#endregion TextBoxFont
					case "~HTMLGet":
					case "~HTMLSet":
					case "~HTMLGetColor":
					case "~HTMLSetColor":
						#region HTMLItem
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsHTMLItem", default(ShortcutKey), false);
						break;
						#endregion HTMLItem
					case "~OpenXML":
					case "~OpenXMLUrl":
						#region XML
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsXML", default(ShortcutKey), false);
						break;
						#endregion XML
					case "~CloseSound":
					case "~OpenSound":
					case "~SoundPause":
					case "~SoundPlay":
					case "~SoundResume":
					case "~SoundStop":
					case "~SoundGetDuration":
					case "~SoundGetPosition":
					case "~SoundSetPosition":
					case "~SoundGetVolume":
					case "~SoundSetVolume":
						#region Sound
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsSound", default(ShortcutKey), false);
						break;
						#endregion Sound
					case "~ToggleButtonPress":
					case "~ToggleButtonRelease":
					case "~ToggleButtonToggle":
					case "~ToggleButtonPressed":
						#region ToggleButton
						ToolBar.Add(Temp[i].Value, Temp[i].Value, null, null, ".ScriptOptionsToggleButton", default(ShortcutKey), false);
						break;
						#endregion ToggleButton
					// These names are recognised but get no menu entry.
					case "~OpenImageViewerIndex":
					case "~OpenImageViewerImage":
					case "~OpenImageSequenceIndex":
					case "~OpenImageSequenceImage":
						#region ImageOptions
						#endregion ImageOptions
						break;
					// Any enum name not listed above gets no menu entry and is only written to the
					// console.
					default:
						Console.WriteLine("Missing function: " + Word);
						break;
				}
			}

			#endregion Initialize functions
			#region Math

			string[] MathFunctions =
			{
				"Math.abs(Value)",
				"Math.acos(Value)",
				"Math.asin(Value)",
				"Math.atan(Value)",
				"Math.atan2(Value)",
				"Math.ceil(Value)",
				"Math.cos(Value)",
				"Math.exp(Value)",
				"Math.floor(Value)",
				"Math.log(Value)",
				"Math.tan(Value)",
				"Math.sqrt(Value)",
				"Math.sin(Value)",
				"Math.round(Value)",
				"Math.random()",
				"Math.pow(Value1,Value2)",
				"Math.min(Value1,Value2,...)",
				"Math.max(Value1,Value2,...)",
				"Math.E",
				"Math.LN10",
				"Math.LN2",
				"Math.LOG2E",
				"Math.LOG10E",
				"Math.PI",
				"Math.SQRT1_2",
				"Math.SQRT2"
			};

			// Each fixed list is sorted before its entries are added.
			MathFunctions = Tools.Sort(MathFunctions);
			for (int t = 0; t < MathFunctions.Length; t++)
			{
				ToolBar.Add(MathFunctions[t], MathFunctions[t], null, null, ".ScriptOptionsMath", default(ShortcutKey), false);
			}


			#endregion Math
			#region document

			string[] documentFunctions =
			{
				"document.location",
				"document.title",
				"document.body"
			};

			documentFunctions = Tools.Sort(documentFunctions);
			for (int t = 0; t < documentFunctions.Length; t++)
			{
				ToolBar.Add(documentFunctions[t], documentFunctions[t], null, null, ".ScriptOptionsdocument", default(ShortcutKey), false);
			}

			#endregion document
			#region navigator

			string[] navigatorFunctions =
			{
				"navigator.userAgent",
				"navigator.appName",
				"navigator.appVersion"
			};

			navigatorFunctions = Tools.Sort(navigatorFunctions);
			for (int t = 0; t < navigatorFunctions.Length; t++)
			{
				ToolBar.Add(navigatorFunctions[t], navigatorFunctions[t], null, null, ".ScriptOptionsnavigator", default(ShortcutKey), false);
			}
			#endregion navigator
			#region Help

			string[] HelpJS =
			{
				"alert(\"Message\")",
				"confirm(\"Message\")",
				"prompt(\"Message\",\"Value\")",
				"Nan",
				"Infinity",
				"undefined",
				"Null",
				"parseInt(Value)",
				"parseFloat(Value)",
				"isNaN(Value)",
				"isFinite(Value)",
				"encodeURI(\"Value\")",
				"decodeURI(\"Value\")",
				"encodeURIComponent(\"Value\")",
				"decodeURIComponent(\"Value\")",
				"escape(\"Value\")",
				"unescape(\"Value\")"
			};

			HelpJS = Tools.Sort(HelpJS);
			for (int t = 0; t < HelpJS.Length; t++)
			{
				ToolBar.Add(HelpJS[t], HelpJS[t], null, null, ".ScriptOptionsGlobal", default(ShortcutKey), false);
			}

			#endregion Help
		}

		#endregion Initialize Toolbar

		/// <summary>
		/// Adds each file to the movie library by extension, placing it in the current tab's
		/// folder. Errors are shown per file and the loop continues; afterwards the library is
		/// announced as changed, the last added item is selected and the movie is marked unsaved.
		/// </summary>
		public void Import(string[] FileNames)
		{
			bool SaveIt = false;
			Drawing TempDrawing = null;
			BitmapItem TempImage = null;
			ScriptFile TempScriptFile = null;
			CSSFile TempCSSFile = null;
			XMLFile TempXMLFile = null;
			SoundItem TempSoundItem;
			GIFItem TempGIFItem = null;
			CursorItem TempCursorItem = null;
			OggItem TempOggItem = null;
			
			object Final = null;
			string FileNameWithoutExtension = null;
			string ext = null;
			byte[] Data;
			int i;

			for (i = 0; i < FileNames.Length; i++)
			{
				try
				{
					// Reset for each file, so a refusal for one name does not affect the next.
					SaveIt = true;
					ext = Tools.StringToLower(Path.GetExtension(FileNames[i]));
					FileNameWithoutExtension = Path.GetFileNameWithoutExtension(FileNames[i]);

					// A name already in the library asks the user; only Yes goes on to add the
					// file.
					if (MyAnimatorTab.Movie.Library.Contains(FileNameWithoutExtension))
					{
						DialogResult DR = MessageForm.Show(this, Lang.Get("ErrorFileExists", FileNameWithoutExtension), Lang.Get("Import"), "Import", MessageBoxButtons.YesNo);
						if (DR != DialogResult.Yes)
						{
							SaveIt = false;
						}
					}

					if (SaveIt && ext != null)
					{
						switch (ext)
						{
							// A file without an extension throws its own name, which the catch
							// below shows in the error message.
							case "":
								throw new Exception(Path.GetFileName(FileNames[i]));
							case ".wav":
							case ".mp3":
								string MyPath = FileNames[i];
								// A WAV is first converted to MP3 at a fixed "Temp.mp3" in the
								// temp folder, and the MP3 bytes are stored; the original path is
								// still passed as the third argument.
								if (Tools.StringToLower(MyPath).EndsWith(".wav"))
								{
									MyPath = SystemInformation.TempFolder + Path.DirectorySeparatorChar + "Temp.mp3";
									Lame.WavToMp3(FileNames[i], MyPath);
								}
								TempSoundItem = MyAnimatorTab.Movie.Library.AddSound(FileNameWithoutExtension, HCIO.LoadBytes(MyPath), FileNames[i]);
								TempSoundItem.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempSoundItem;
								break;
							case ".ogg":
									TempOggItem = MyAnimatorTab.Movie.Library.AddOgg(FileNameWithoutExtension, HCIO.LoadBytes(FileNames[i]), FileNames[i]);
									TempOggItem.Folder = MyTabs.CurrentControl.CurrentFolderName;
									Final = TempOggItem;
								break;
							case ".jpg":
							case ".bmp":
							case ".png":
							case ".jpeg":
							case ".tif":
							case ".tiff":
							case ".wmf":
								#region Image
								HCImage TempHCImage = null;
								try
								{
									// Any load failure is replaced by the localized invalid-image
									// message.
									TempHCImage = new HCImage(FileNames[i]);
								}
								catch
								{
									throw new Exception(Lang.Get("ErrorInvalidImage"));
								}
								TempImage = MyAnimatorTab.Movie.Library.AddImage(FileNameWithoutExtension, TempHCImage, FileNames[i]);
								TempImage.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempImage;
								break;
								#endregion Image
							case ".gif":
								#region GIFItem
								Data = HCIO.LoadBytes(FileNames[i]);
								TempGIFItem = MyAnimatorTab.Movie.Library.AddGIF(FileNameWithoutExtension, Data, FileNames[i]);
								TempGIFItem.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempGIFItem;
								break;
								#endregion GIFItem
							case ".cur":
							case ".ani":
								#region CursorItem
								Data = HCIO.LoadBytes(FileNames[i]);
								TempCursorItem = MyAnimatorTab.Movie.Library.AddCursor(FileNameWithoutExtension, Data, FileNames[i]);
								TempCursorItem.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempCursorItem;
								break;
								#endregion CursorItem
							case ".svg":
							case ".hdrw":
								#region Drawing
								// SVG files ask for a quality value; ".hdrw" files use 100.
								int SvgQuality = 100;
								if (ext == ".svg")
								{
									ImportQualityForm F = ImportQualityForm.Create(MyAnimatorTab.Movie);
									if (F.ShowDialog(this) != DialogResult.OK)
									{
										// Cancelling returns from Import at once, so the library
										// notice, selection and Saved = false below are skipped
										// for the whole batch, including files already added.
										return;
									}
									else
									{
										SvgQuality = F.NewQuality;
									}
								}
								DrawingData Shape = new DrawingData(FileNames[i], SvgQuality);
								TempDrawing = MyAnimatorTab.Movie.Library.AddDrawing(Shape, FileNameWithoutExtension);
								TempDrawing.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempDrawing;
								break;
								#endregion Drawing
							case ".js":
								#region ScriptFile
								TempScriptFile = MyAnimatorTab.Movie.Library.AddScriptFile(FileNameWithoutExtension, HCIO.Load(FileNames[i]), LinkFileTypes.Embedded, FileNames[i]);
								TempScriptFile.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempScriptFile;
								break;
								#endregion ScriptFile
							case ".css":
								#region CSSFile
								TempCSSFile = MyAnimatorTab.Movie.Library.AddCSSFile(FileNameWithoutExtension, HCIO.Load(FileNames[i]), LinkFileTypes.Embedded, FileNames[i]);
								TempCSSFile.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempCSSFile;
								break;
								#endregion CSSFile
							case ".xml":
								#region XMLFile
								TempXMLFile = MyAnimatorTab.Movie.Library.AddXMLFile(FileNameWithoutExtension, HCIO.Load(FileNames[i]), LinkOnlyFileTypes.External, FileNames[i]);
								TempXMLFile.Folder = MyTabs.CurrentControl.CurrentFolderName;
								Final = TempXMLFile;
								break;
								#endregion XMLFile
								
						}
					}

				}
				catch (Exception E)
				{
					// The message is shown and the loop moves on to the next file.
					MessageForm.Show(this, Lang.Get("ErrorFile") + "\r\n\r\n" + E.Message, Lang.Get("Import"), "Import", MessageBoxButtons.OK);
				}
			}

			Rendering = false;
			// Extensions not matched above add nothing.
			GlobalChange.ChangeItem("Library");

			bool animate = MyTabs.CurrentControl is AnimatorTab;
			bool timeline = MyTabs.CurrentControl is TimelineTab;
			// Other tab types cannot show the library, so the movie page is selected before the
			// selection calls below.
			if (!animate && !timeline)
			{
				MyTabs.Show("Movie");
			}

			// Final holds the item from the last file that was added, not from the last file
			// processed.
			if (Final != null)
			{
				MyTabs.CurrentControl.SelectLibrary(Final,true);
			}

			// Called even when nothing was added, in which case Final is null;
			// FileNameWithoutExtension is the last file processed.
			MyTabs.CurrentControl.SetProperty(Final, FileNameWithoutExtension);

			// Set even if every file failed or was refused.
			LocalChange.Saved = false;
			Rendering = true;
		}

		/// <summary>
		/// Shows a multi-select dialog starting in the last import folder and passes the chosen
		/// files to Import(string[]).
		/// </summary>
		private void Import()
		{
			OpenFileDialog OFD = new OpenFileDialog();

			string LastDir = SoftwareSettings.GetString("LastImportDir");
			try
			{
				// A stored folder that no longer exists is ignored, and any exception from the
				// check is swallowed.
				if (Directory.Exists(LastDir))
				{
					OFD.InitialDirectory = LastDir;
				}
			}
			catch
			{
			}

			// The first filter entry lists every importable extension; the later entries narrow
			// the list by kind.
			OFD.Filter = Lang.Get("Import") + "|*.jpg;*.gif;*.bmp;*.png;*.jpeg;*.tif;*.tiff;*.wmf;*.hdrw;*.svg;*.js;*.css;*.xml;*.wav;*.mp3;*.ogg;*.cur;|" + Lang.Get("Image") + "|*.jpg;*.gif;*.bmp;*.png;*.jpeg;|" + Lang.Get("Sound") + "|*.wav;*.mp3;*.ogg;|" + Lang.Get("Drawing") + "|*.hdrw;*.svg;|" + Lang.Get("ScriptFile") + "|*.js;|" + Lang.Get("CSSFile") + "|*.css;|" + Lang.Get("XMLFile") + "|*.xml;|" + Lang.Get("Cursor") + "|*.cur;";
			OFD.Multiselect = true;

			DialogResult DR = OFD.ShowDialog(this);

			if (DR == DialogResult.OK && OFD.FileNames.Length > 0)
			{
				// The folder of the first selected file becomes the start folder next time.
				SoftwareSettings.SetString("LastImportDir", Path.GetDirectoryName(OFD.FileNames[0]));
				SoftwareSettings.Save();
				Import(OFD.FileNames);
			}
		}
	}
}
