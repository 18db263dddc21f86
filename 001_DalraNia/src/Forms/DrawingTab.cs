/*
 * Hosts the drawing editor, built from a PanelManager that holds a viewer panel with zoom buttons,
 * a layer list and a property editor. SetDrawing binds a Drawing and its scene holder. It gives
 * each Drawing its own UndoHistory, shared by the editor, the layer list and the viewer, renders a
 * tracing image of the scene, and restores the stored zoom and scroll. Button ids from both panels
 * and the toolbar all pass through OnToolBarSelect. Layer choices from the list reach
 * SetPropertyObject, which updates the property editor, the title and the viewer's current layer.
 * Most handlers use MyDrawing or MyMovie, which SetDrawing fills in.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Controls;
using System.Collections.Generic;
using LordaNo;
using LordaNo.CustomValues;
using DalraNia.Controls;
using LordaNo.VectorDrawing;
using LordaNo.Animation;


namespace DalraNia.Forms
{
	internal class DrawingTab : MultiTabControl
	{
		PanelManager MyPanelManager = new PanelManager("Draw");
		EditPanel MyPanelDrawViewer = new EditPanel();
		EditPanel MyPanelLayers = new EditPanel();
		RulerControl MyScrollImage = new RulerControl();
		DrawShapeViewer MyDrawViewer;
		EditPanel MyPanelProperties = new EditPanel();
		ScrollControl MyScrollProperties = new ScrollControl();
		ScrollControl MyScrollLayers = new ScrollControl();
		PanelLabel ZoomLabel;
		PropertyTitle MyPropertyTitle = new PropertyTitle();
		PropertyEditor MyProperties = new PropertyEditor();
		DrawingLayers MyLayers = new DrawingLayers();
		/// <summary>
		/// Snapshot of the scene passed to the viewer for tracing. It is null when the scene has no
		/// size and is disposed in Dispose.
		/// </summary>
		HCImage MyTrace;
		ISceneHolder MyMovie;
		Drawing MyDrawing;
		UndoHistory MyUndoHistory;
		/// <summary>
		/// One undo history per Drawing, kept until Clear. Switching back to a drawing resumes its
		/// undo steps.
		/// </summary>
		Dictionary<Drawing, UndoHistory> MyHistorys = new Dictionary<Drawing, UndoHistory>();

		/// <summary>
		/// Scroll position of the property editor for each edited object, keyed by the object's
		/// ToString(). Objects with the same string share one position.
		/// </summary>
		Dictionary<string, HCPoint> MyPropertyScrollPositions = new Dictionary<string, HCPoint>();


		public DrawingTab()
		{
			Tools.Track(Tools.PlatformCode + "Drawing");

			MyDrawViewer = new DrawShapeViewer();
			MyPanelDrawViewer.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
			// The label is added between the two zoom buttons and shows the zoom percentage.
			ZoomLabel = MyPanelDrawViewer.AddLabel(50);
			MyPanelDrawViewer.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
			MyPanelDrawViewer.OnSelect += new PeldeLia.VString(MyPanelDrawViewer_OnSelect);

			Controls.Add(MyPanelManager);
			MyPanelManager.SetControls(MyPanelDrawViewer, MyPanelLayers, null, MyPanelProperties);

			//### Properties panel
			MyPanelProperties.Control = MyScrollProperties;
			MyPanelProperties.TitleControl = MyPropertyTitle;
			MyPanelProperties.Text = new PeldeLia.Languages.LangText("~Properties");

			MyScrollProperties.Bars = ScrollControlBars.Vertical;
			MyScrollProperties.Control = MyProperties;

			//### View panel
			MyPanelDrawViewer.Control = MyScrollImage;

			MyScrollImage.Control = MyDrawViewer;
			MyScrollImage.AutoCenter = true;
			MyScrollImage.OnUserChanged += new VObject(MyScrollImage_OnUserChanged);

			//### Layer panel
			MyPanelLayers.Control = MyScrollLayers;
			MyPanelLayers.Text = new LangText("~DrawingLayers");
			MyPanelLayers.AddButton("DrawShape", "~DrawShapeHelp", ImageManager.Get("ShapeLayer"));
			MyPanelLayers.AddButton("DrawLines", "~DrawLinesHelp", ImageManager.Get("LineLayer"));
			MyPanelLayers.OnSelect += new VString(MyPanelSelect);

			MyScrollLayers.Bars = ScrollControlBars.Vertical;
			MyScrollLayers.Control = MyLayers;
			// Picking a layer in the list reaches SetPropertyObject, which loads it into the
			// editor and makes it the viewer's current layer.
			MyLayers.OnStyle += new VObjectString(SetPropertyObject);
			MyLayers.OnShow += new VNestItem(MyLayers_OnShow);


			//### Property list
			MyProperties.OnSetScroll += new VEmpty(MyProperties_OnSetScroll);
			MyProperties.OnGetScroll += new VEmpty(MyProperties_OnGetScroll);

			//### View
			MyLayers.SelectFirst();
			MyDrawViewer.OnMove += new VIntInt(MyDrawViewer_OnMove);
			MyDrawViewer.OnMoveScroll += new VIntIntInt(MyDrawViewer_OnMoveScroll);

			// Lets the viewer drive the layer list when it adds or picks a layer itself.
			MyDrawViewer.OnRefreshLayers += new VObject(MyDrawViewer_OnRefreshLayers);
			MyDrawViewer.OnSelectLayer += new VObject(MyDrawViewer_OnSelectLayer);

		}
		public void SetDrawing(Drawing NewDrawing, ISceneHolder NewMovie)
		{
			MyDrawing = NewDrawing;
			// Reuses the stored history, so the undo steps of a drawing survive switching between
			// drawings.
			if (MyHistorys.ContainsKey(NewDrawing))
			{
				MyUndoHistory = MyHistorys[NewDrawing];
			}
			else
			{
				MyUndoHistory = new UndoHistory("Drawing");
				MyHistorys.Add(NewDrawing, MyUndoHistory);
			}
			// The same history goes to all three editors, so undo and redo cover changes made in
			// any of them.
			MyProperties.SetUndoHistory(MyUndoHistory);
			MyLayers.UndoHistory = MyUndoHistory;
			MyDrawViewer.UndoHistory = MyUndoHistory;

			MyMovie = NewMovie;
			MyDrawViewer.ShowTracing = MyMovie.Trace;
			// A scene without a positive size gets no tracing image.
			if (NewMovie.Width > 0 && NewMovie.Height > 0)
			{
				MyTrace = new HCImage(NewMovie.Width, NewMovie.Height);
				HCGraphics GB = HCGraphics.FromImage(MyTrace);
				// Renders the whole scene at its current time, taken from LocalChange, into the
				// trace image.
				NewMovie.Render(GB, new HCRectangle(0, 0, NewMovie.Width, NewMovie.Height), LocalChange.Get(MyMovie).Time, new Dictionary<Sprite, PeldeLia.IControl>(), false, false, false, true, null);
				GB.Dispose();

			}
			else
			{
				MyTrace = null;
			}

			MyDrawViewer.SetDrawing(NewDrawing, NewMovie, MyTrace);
			MyDrawViewer.Zoom = NewDrawing.DrawingData.Zoom;
			// ZoomX and ZoomY are stored as percentages of the scroll range. With ZoomX 25 and
			// HorizontalMax 400, the bar goes to 100.
			MyScrollImage.HorizontalValue = (int)Math.Round(MyDrawing.DrawingData.ZoomX / 100.0 * MyScrollImage.HorizontalMax);
			MyScrollImage.VerticalValue = (int)Math.Round(MyDrawing.DrawingData.ZoomY / 100.0 * MyScrollImage.VerticalMax);
			ZoomLabel.Text = new LangText(NewDrawing.DrawingData.Zoom + "%");

			MyLayers.Drawing = NewDrawing;
			MyLayers.Refresh();
			MyLayers.SelectFirst();

			// Redraws the tool state, then refits the panels for the new drawing.
			DrawToolChanged();

			OnResize();
		}

		public override void Clear()
		{
			// Drops every stored undo history, so earlier undo steps can no longer be reached.
			MyHistorys.Clear();
		}

		void MyScrollImage_OnUserChanged(object Value)
		{
			// The inverse of the mapping in SetDrawing. Value 100 of max 400 gives 25. The double
			// cast avoids integer division; with a max of 0 the result is NaN or infinity, not an
			// exception.
			MyDrawing.DrawingData.ZoomX = 100 * (MyScrollImage.HorizontalValue / (double)MyScrollImage.HorizontalMax);
			MyDrawing.DrawingData.ZoomY = 100 * (MyScrollImage.VerticalValue / (double)MyScrollImage.VerticalMax);
		}

		private void MyLayers_OnShow(NestItem Item)
		{
			// Scrolls the layer list so the shown item is in view.
			MyScrollLayers.ShowBox(Item.Bounds);
		}




		private void MyDrawViewer_OnSelectLayer(object NewLayer)
		{
			MyLayers.SelectObject((DrawingLayer)NewLayer);
		}

		void MyDrawViewer_OnRefreshLayers(object NewLayer)
		{
			// The list is refreshed first so a layer the viewer just created has an entry to
			// select.
			MyLayers.Refresh();
			MyLayers.SelectObject((DrawingLayer)NewLayer);
		}
		void MyPanelSelect(string Value1)
		{
			// Layer panel buttons carry no object and go through the shared toolbar switch.
			OnToolBarSelect(null, Value1);
		}

		void MyProperties_OnGetScroll()
		{
			// Restores the scroll saved for the object now in the editor. It falls back to 0,0
			// when nothing is loaded or nothing was saved for that object.
			if (MyProperties.GetObject() == null)
			{
				MyScrollProperties.HorizontalValue = 0;
				MyScrollProperties.VerticalValue = 0;
			}
			else
			{
				string id = MyProperties.GetObject().ToString();
				if (MyPropertyScrollPositions.ContainsKey(id))
				{
					HCPoint p = MyPropertyScrollPositions[id];

					MyScrollProperties.HorizontalValue = p.X;
					MyScrollProperties.VerticalValue = p.Y;
				}
				else
				{
					MyScrollProperties.HorizontalValue = 0;
					MyScrollProperties.VerticalValue = 0;
				}
			}
		}

		void MyProperties_OnSetScroll()
		{
			// Saves the current scroll under the edited object's key, replacing any earlier value.
			// Nothing is saved when no object is loaded.
			if (MyProperties.GetObject() != null)
			{
				string id = MyProperties.GetObject().ToString();
				HCPoint p = new HCPoint(MyScrollProperties.HorizontalValue, MyScrollProperties.VerticalValue);
				if (!MyPropertyScrollPositions.ContainsKey(id))
				{
					MyPropertyScrollPositions.Add(id, p);
				}
				else
				{
					MyPropertyScrollPositions[id] = p;
				}
			}
		}


		void SetPropertyObject(object Value1, string NewId)
		{
			// The object is reloaded only when it changes, so picking the same object again keeps
			// the editor as it is.
			if (MyProperties.GetObject() != Value1)
			{
				MyProperties.SetObject(Value1, NewId, MyMovie.Library);
			}
			if (Value1 is DrawingLayer)
			{
				MyDrawViewer.CurrentLayer = (DrawingLayer)Value1;
				// For a layer, the title id becomes the layer name and the passed id is ignored.
				NewId = ((DrawingLayer)Value1).Name;
			}

			if (Value1 == null)
			{
				MyDrawViewer.CurrentLayer = null;
				MyPropertyTitle.Name = default(LangText);
				MyPropertyTitle.Id = null;
				MyPropertyTitle.Image = null;
			}
			else
			{
				MyPropertyTitle.Id = NewId;
				if (Value1 is IEditableObject)
				{
					MyPropertyTitle.Image = ((IEditableObject)Value1).GetEditorImage();
					MyPropertyTitle.Name = ((IEditableObject)Value1).GetEditorName();
				}
				else
				{
					MyPropertyTitle.Image = null;
					// Objects that cannot describe themselves use their type name, prefixed with
					// "~", as the title.
					MyPropertyTitle.Name = new LangText("~" + Value1.GetType().Name);
				}
				MyPropertyTitle.Invalidate();
			}
			// Repaints in every case so the viewer shows the new current layer.
			MyDrawViewer.Invalidate();
		}

		private void MyDrawViewer_OnMoveScroll(int Value1, int Value2, int Value3)
		{
			MyScrollImage.MoveScroll(Value1, Value2, Value3);
		}

		private void MyDrawViewer_OnMove(int Value1, int Value2)
		{
			MyScrollImage.MovePointer(Value1, Value2);
		}

		void MyPanelDrawViewer_OnSelect(string Value1)
		{
			OnToolBarSelect(null, Value1);
		}

		public override void Dispose()
		{
			MyDrawViewer.Dispose();
			if (MyTrace != null)
			{
				MyTrace.Dispose();
				MyTrace = null;
			}
		}

		public override bool RunShortcut(PeldeLia.Menus.ShortcutKey keyData)
		{
			// Arrow keys scroll the view by 5 units and return true to claim the key. The first
			// matching direction wins, and any other key returns false.
			if (keyData.IsDown)
			{
				MyScrollImage.VerticalValue += 5;
				return true;
			}
			if (keyData.IsUp)
			{
				MyScrollImage.VerticalValue -= 5;
				return true;
			}
			if (keyData.IsLeft)
			{
				MyScrollImage.HorizontalValue -= 5;
				return true;
			}
			if (keyData.IsRight)
			{
				MyScrollImage.HorizontalValue += 5;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps button ids to switch cases and is built on first use. Every tool id maps to case 7,
		/// where the id is parsed as a DrawTools name, so those ids must match enum member names
		/// exactly or Enum.Parse throws. Unknown ids do nothing.
		/// </summary>
		static Dictionary<string, int> ToolBarIndex;

		public override void OnToolBarSelect(object Value1, string NewId)
		{
			// Painting stays off for the whole action and is turned back on at the end.
			Rendering = false;

			if (NewId != null)
			{
				if (ToolBarIndex == null)
				{
					ToolBarIndex = new Dictionary<string, int>(19);
					ToolBarIndex.Add("DrawShape", 0);
					ToolBarIndex.Add("DrawLines", 1);
					ToolBarIndex.Add("ZoomPlus", 2);
					ToolBarIndex.Add("ZoomMinus", 3);
					ToolBarIndex.Add("ResizeDrawing", 4);
					ToolBarIndex.Add("Undo", 5);
					ToolBarIndex.Add("Redo", 6);
					ToolBarIndex.Add("MoveShape", 7);
					ToolBarIndex.Add("RotateShape", 7);
					ToolBarIndex.Add("ScaleShape", 7);
					ToolBarIndex.Add("Adjust", 7);
					ToolBarIndex.Add("Draw", 7);
					ToolBarIndex.Add("DrawLine", 7);
					ToolBarIndex.Add("DrawBox", 7);
					ToolBarIndex.Add("DrawCircle", 7);
					ToolBarIndex.Add("Erase", 7);
					ToolBarIndex.Add("AddPoint", 7);
					ToolBarIndex.Add("Trace", 8);
					ToolBarIndex.Add("Grid", 9);
				}
				int v;
				if(ToolBarIndex.TryGetValue(NewId, out v))
				{
					switch(v)
					{
						case 0:
						{
							DrawingLayer NewLayer = MyDrawViewer.AddShapeLayer();
							// The list is refreshed before selecting so the new layer has an
							// entry.
							MyLayers.Refresh();
							MyLayers.SelectObject(NewLayer);
							break;
						}
						case 1:
						{
							DrawingLayer NewLayer = MyDrawViewer.AddLinesLayer();
							MyLayers.Refresh();
							MyLayers.SelectObject(NewLayer);
							break;
						}
						case 2:
						{
							// Zoom moves in steps of 10 points and is stored in DrawingData, so
							// SetDrawing restores it. From 100 this step gives 110 and the label
							// reads "110%".
							MyDrawViewer.Zoom += 10;
							MyDrawing.DrawingData.Zoom = MyDrawViewer.Zoom;
							ZoomLabel.Text = new LangText(MyDrawViewer.Zoom + "%");
							break;
						}
						case 3:
						{
							MyDrawViewer.Zoom -= 10;
							MyDrawing.DrawingData.Zoom = MyDrawViewer.Zoom;
							ZoomLabel.Text = new LangText(MyDrawViewer.Zoom + "%");
							break;
						}
						case 4:
						{
							ResizeDrawing();
							break;
						}
						case 5:
						{
							// The current layer's name is noted before undo, because the undo may
							// replace the layer objects. FindCurrentLayer then finds the matching
							// layer in the refreshed data.
							string e = null;
							if (MyDrawViewer.CurrentLayer != null)
							{
								e = MyDrawViewer.CurrentLayer.Name;
							}
							MyUndoHistory.RunUndo();
							MyDrawing.DrawingData.Refresh();
							MyDrawViewer.CurrentLayer = FindCurrentLayer(MyDrawing.DrawingData, e);
							// A null id lets SetPropertyObject title the layer by its name.
							SetPropertyObject(MyDrawViewer.CurrentLayer, null);
							MyLayers.Refresh();
							Invalidate();
							break;
						}
						case 6:
						{
							string e = null;
							if (MyDrawViewer.CurrentLayer != null)
							{
								e = MyDrawViewer.CurrentLayer.Name;
							}
							MyUndoHistory.RunRedo();
							MyDrawing.DrawingData.Refresh();
							MyDrawViewer.CurrentLayer = FindCurrentLayer(MyDrawing.DrawingData, e);
							SetPropertyObject(MyDrawViewer.CurrentLayer, null);
							MyLayers.Refresh();
							Invalidate();
							break;
						}
						case 7:
						{
							MyDrawViewer.Tool = (LordaNo.CustomValues.DrawTools)Enum.Parse(typeof(LordaNo.CustomValues.DrawTools), NewId);
							// The chosen tool is saved in the settings so it persists.
							SoftwareSettings.SetString("DrawTool", NewId);
							SoftwareSettings.Save();

							DrawToolChanged();
							break;
						}
						case 8:
						{
							MyMovie.Trace = !MyMovie.Trace;
							MyDrawViewer.ShowTracing = MyMovie.Trace;
							DrawToolChanged();
							break;
						}
						case 9:
						{
							DrawingGridForm f = DrawingGridForm.Create(MyDrawing.DrawingData);
							// The grid dialog is modal, so the viewer repaints only after it
							// closes, showing the new grid.
							f.ShowDialog(FindForm());

							MyDrawViewer.Invalidate();
							break;
						}
					}
				}
			}
			Rendering = true;

		}

		public override LordaNo.CustomValues.DrawTools DrawTool
		{
			get
			{
				return MyDrawViewer.Tool;
			}
			set
			{
				MyDrawViewer.Tool = value;
			}
		}
		void ResizeDrawing()
		{
			ResizeDrawingForm f = ResizeDrawingForm.Create(MyMovie, MyDrawing.DrawingData);
			f.ShowDialog(Controls.HostControl);
			// The dialog returns percentages, and 100 by 100 leaves the drawing as it is. Values
			// 50 and 200 become Scale(0.5, 2.0).
			if (f.NewImageWidth != 100 || f.NewImageHeight != 100)
			{
				Rendering = false;
				MyDrawViewer.Scale(f.NewImageWidth / 100.0, f.NewImageHeight / 100.0);
				Rendering = true;
			}
		}

		/// <summary>
		/// Runs before undo and redo assign CurrentLayer, so the viewer still holds the old layer
		/// object here.
		/// </summary>
		DrawingLayer FindCurrentLayer(DrawingData NewData, string Name)
		{
			DrawingLayer Best = null;
			// The first pass searches from the last layer down for an equal name.
			for (int i = NewData.Count - 1; i >= 0; i--)
			{
				if (NewData[i].Name == Name)
				{
					return NewData[i];
				}
			}
			// The second pass returns the last layer when the viewer has none. Otherwise it
			// returns the highest layer that matches the old one, and failing that the last layer.
			// Empty data gives null. For example, with layers A, B, C, when the old layer's name
			// is gone and nothing matches, C is returned.
			for (int i = NewData.Count - 1; i >= 0; i--)
			{
				if (MyDrawViewer.CurrentLayer == null)
				{
					return NewData[i];
				}
				if (NewData[i].Match(MyDrawViewer.CurrentLayer))
				{
					return NewData[i];
				}
				if (Best == null)
				{
					Best = NewData[i];
				}
			}
			return Best;
		}

		public Drawing Drawing
		{
			get
			{
				return MyDrawing;
			}
		}


		protected override void OnResize()
		{
			// The panel manager always fills the whole tab.
			MyPanelManager.Size = Size;
		}




	}
}
