/*
 * A dialog that scales the zoom of the selected timeline frames by a width and a height
 * percentage. It always scales from the zooms captured when the dialog is bound to a movie, never
 * from the current ones, so repeated edits do not compound. Create keeps one shared instance, and
 * a later call rebinds it through SetMovie. Each field change passes the captured start zooms to
 * the undo helper, then writes the new zooms. The ratio lock is read from the movie and written
 * back to it.
 */
using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo;
using LordaNo.Utilities;
using LordaNo.Animation;
using LordaNo.Controls;

namespace DalraNia.Forms {
 class TransformForm : HCForm {
  ISceneHolder MyMovie;
  PropertyBoolean MyLockRatio = new PropertyBoolean();
  PropertyInteger MyWidth = new PropertyInteger();
  PropertyInteger MyHeight = new PropertyInteger();
  LayoutManager LM = new LayoutManager();
  /// <summary>
  /// Boxed start zooms, parallel to InitialFrames, so index i belongs to frame i; the handlers cast
  /// them back to double.
  /// </summary>
  object[] InitialWidth;
  object[] InitialHeight;
  ITimelineFrame[] InitialFrames;
  /// <summary>
  /// Shared instance for Create; MyForm_Disposed clears it so the next Create builds a fresh
  /// dialog.
  /// </summary>
  static TransformForm MyForm;
  public TransformForm(ISceneHolder NewMovie) : base(false, false) {
   MyMovie = NewMovie;
   Icon = ImageManager.GetIconFromImage("ResizeMovie");
   // The start zooms are kept in the order of the selected frames. The handlers work on the frames
   // captured here, so later selection changes do not affect the dialog.
   ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
   InitialFrames = MyFrames;
   InitialWidth = new object[MyFrames.Length];
   InitialHeight = new object[MyFrames.Length];
   for (int i = 0; i < MyFrames.Length; i++) {
    InitialWidth[i] = MyFrames[i].ZoomX;
    InitialHeight[i] = MyFrames[i].ZoomY;
   }
   Text = Lang.Get("Transform");
   Controls.Add(MyWidth);
   LM.AddInput(MyWidth);
   MyWidth.Name = new LangText("~Width");
   MyWidth.Help = new LangText("~TransformWidthHelp");
   MyWidth.IsPercent = true;
   // Percent range 1 to 1000, where the starting 100 leaves every zoom unchanged.
   MyWidth.Min = 1;
   MyWidth.Max = 1000;
   MyWidth.Value = new LordaNo.CustomValues.Percent(100);
   MyWidth.OnChanged += new VObject(MyWidth_OnChanged);
   Controls.Add(MyHeight);
   LM.AddInput(MyHeight);
   MyHeight.Name = new LangText("~Height");
   MyHeight.Help = new LangText("~TransformHeightHelp");
   MyHeight.IsPercent = true;
   MyHeight.Min = 1;
   MyHeight.Max = 1000;
   MyHeight.Value = new LordaNo.CustomValues.Percent(100);
   MyHeight.OnChanged += new VObject(MyHeight_OnChanged);
   Controls.Add(MyLockRatio);
   LM.AddInput(MyLockRatio);
   MyLockRatio.Name = new LangText("~LockRatio");
   MyLockRatio.Help = new LangText("~LockRatioHelp");
   // The lock starts from the movie's stored setting; MyLockRatio_OnChanged writes changes back.
   MyLockRatio.Value = NewMovie.LockRatio;
   MyLockRatio.OnChanged += new VObject(MyLockRatio_OnChanged);
   AddDefaultDialogButton(0);
   SetInnerSize(new HCSize(300, LM.GetFormHeight(300)));
   CenterParent();
   LoadMax(true);
   // Recomputes the form height with the same 300-wide layout whenever the interface size changes.
   Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
  }
  /// <summary>
  /// Returns the open dialog if there is one, rebinding it to the given movie instead of opening a
  /// second window.
  /// </summary>
  public static TransformForm Create(ISceneHolder NewMovie) {
   if (MyForm == null) {
    MyForm = new TransformForm(NewMovie);
    MyForm.Disposed += new EventHandler(MyForm_Disposed);
   } else {
    MyForm.SetMovie(NewMovie);
    MyForm.LoadMax();
   }
   return MyForm;
  }
  static void MyForm_Disposed(object sender, EventArgs e) { MyForm = null; }
  /// <summary>
  /// Repeats the constructor's capture for the new movie and resets both fields to 100%, so a
  /// reused dialog starts from the current zooms.
  /// </summary>
  public void SetMovie(ISceneHolder NewMovie) {
   MyMovie = NewMovie;
   ITimelineFrame[] MyFrames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
   InitialFrames = MyFrames;
   InitialWidth = new object[MyFrames.Length];
   InitialHeight = new object[MyFrames.Length];
   for (int i = 0; i < MyFrames.Length; i++) {
    InitialWidth[i] = MyFrames[i].ZoomX;
    InitialHeight[i] = MyFrames[i].ZoomY;
   }
   MyWidth.Value = new LordaNo.CustomValues.Percent(100);
   MyHeight.Value = new LordaNo.CustomValues.Percent(100);
   MyLockRatio.Value = NewMovie.LockRatio;
  }
  void Art_OnInterfaceSizeChanged() { SetInnerSize(new HCSize(300, LM.GetFormHeight(300))); }
  void MyWidth_OnChanged(object Value) {
   DrarevexSettings.StartRender();
   Rendering = false;
   ITimelineFrame[] MyFrames = InitialFrames;
   // The undo call gets the start zoom arrays before any frame is modified.
   LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(MyFrames, "ZoomX", InitialWidth, "ZoomY", InitialHeight);
   for (int i = 0; i < MyFrames.Length; i++) {
    // For example, a start ZoomX of 2.0 at 150% gives 2.0 * 0.01 * 150 = 3.0.
    MyFrames[i].ZoomX = (double)InitialWidth[i] * 0.01 * MyWidth.Value;
    // With the lock on, the height field is set to the width percentage and ZoomY is rescaled from
    // its own start value.
    if (MyLockRatio.Value && MyHeight.Value != MyWidth.Value) {
     MyHeight.Value = MyWidth.Value;
     MyFrames[i].ZoomY = (double)InitialHeight[i] * 0.01 * MyHeight.Value;
    }
   }
   Rendering = true;
   DrarevexSettings.EndRender();
  }
  /// <summary>
  /// Mirrors MyWidth_OnChanged with the axes swapped; ZoomY follows the height field, and the lock
  /// copies it to the width.
  /// </summary>
  void MyHeight_OnChanged(object Value) {
   DrarevexSettings.StartRender();
   Rendering = false;
   ITimelineFrame[] MyFrames = InitialFrames;
   LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(MyFrames, "ZoomX", InitialWidth, "ZoomY", InitialHeight);
   for (int i = 0; i < MyFrames.Length; i++) {
    MyFrames[i].ZoomY = (double)InitialHeight[i] * 0.01 * MyHeight.Value;
    if (MyLockRatio.Value && MyHeight.Value != MyWidth.Value) {
     MyWidth.Value = MyHeight.Value;
     MyFrames[i].ZoomX = (double)InitialWidth[i] * 0.01 * MyWidth.Value;
    }
   }
   Rendering = true;
   DrarevexSettings.EndRender();
  }
  /// <summary>
  /// Only the lock setting and the height field change here; frame zooms are not touched. The movie
  /// is then marked unsaved and the change is reported.
  /// </summary>
  void MyLockRatio_OnChanged(object Value) {
   MyMovie.LockRatio = MyLockRatio.Value;
   if (MyLockRatio.Value && MyHeight.Value != MyWidth.Value) {
    MyHeight.Value = MyWidth.Value;
   }
   LocalChange.Saved = false;
   GlobalChange.ChangeValue(MyMovie, "LockRatio");
  }
  protected override void OnResize(EventArgs e) {
   // Rendering is off while LM places the inputs inside the new inner bounds.
   Rendering = false;
   LM.Arrange(InnerBounds);
   base.OnResize(e);
   Rendering = true;
  }
 }
}
