/*
 * Holds one timed frame of a sprite: position, zoom, skew, angle, opacity, easing, timing, and the
 * play and loop flags offered when the sprite is a sound. A frame is built empty, from an XML
 * Frame node, or as a copy of another frame, and ToXml writes it back as one Frame element whose
 * omitted attributes match the defaults the XML constructor assumes. Setters wrap or clamp their
 * values and then report the change through GlobalChange.ChangeValue, often under several names
 * such as XY, Location and Size because those are derived from the same fields. Several getters
 * return neutral values in place of the stored ones when IsPro is false, and copying, matching and
 * saving all read through those getters.
 */
namespace LordaNo.Animation
{
	using System;
	using PeldeLia;
	using PeldeLia.Languages;
	using PeldeLia.Utilities;
	using PeldeLia.Xml;
	using LordaNo.CustomValues;
	
	public class Frame : IEditableObject, ITimelineFrame
	{
		#region Variables

		/// <summary>
		/// Kept in the range 0 up to but not including 360 by both the XML constructor and the
		/// CAngle setter.
		/// </summary>
		double MyCAngle;
		double MyCRadius;
		Degrees MyAngle = new Degrees(0);
		Easing MyCurve = new Easing(0);
		double MyX;
		double MyY;
		/// <summary>
		/// A zoom of 1 corresponds to a Size of 100, since Size multiplies each zoom by 100.
		/// </summary>
		double MyZoomX = 1;
		double MyZoomY = 1;
		Easing MySkewX = new Easing();
		Easing MySkewY = new Easing();
		Percent MyOpacity = new Percent(100);
		int MyRotations;
		RotationDirection MyRotateDir;
		/// <summary>
		/// Starts true for frames built by the first constructor, but the XML constructor sets it
		/// false when the node has no transition attribute, which is why ToXml always writes it.
		/// </summary>
		bool MyTransition = true;
		int MyTime;
		bool MyVisible;
		bool MyLoop;
		bool MyPlay = true;
		EasingTypes MyEasingType;
		Percent MyEasingStrength = new Percent(100);
		#pragma warning disable 414
			/// <summary>
			/// The owning sprite; IsVisibleAt looks this frame up in its list to find when the next
			/// frame starts.
			/// </summary>
			Sprite MyParent;
		#pragma warning restore 414
		/// <summary>
		/// Null means no label; ToXml leaves the attribute out when it is null or empty.
		/// </summary>
		string MyLabel;
		#endregion
		
	#region Constructor
		/// <summary>
		/// Leaves every field at the initialisers above.
		/// </summary>
		public Frame(Sprite NewParent)
		{
			MyParent = NewParent;
			if(NewParent != null && NewParent.Parent != null && NewParent.Parent.Parent != null)
			{
				var MyLibrary = NewParent.Parent.Parent.Parent.Library;
			}
		}
		
		
		public Frame(Sprite NewParent, XmlNode N)
		{
			MyParent = NewParent;
			
			if(N["x"] != null)
			{
				MyX = Tools.ToDouble(N["x"].Value);
			}
			if(N["y"] != null)
			{
				MyY = Tools.ToDouble(N["y"].Value);
			}
			if(N["zoomx"] != null)
			{
				MyZoomX = Tools.ToDouble(N["zoomx"].Value);
			}
			if(N["zoomy"] != null)
			{
				MyZoomY = Tools.ToDouble(N["zoomy"].Value);
			}
			if(N["skewx"] != null)
			{
				MySkewX = new Easing(Tools.ToInt(N["skewx"].Value));
			}
			if(N["skewy"] != null)
			{
				MySkewY = new Easing(Tools.ToInt(N["skewy"].Value));
			}
			if(N["angle"] != null)
			{
				MyAngle = new Degrees(N["angle"].Value);
			}
			if(N["curve"] != null)
			{
				MyCurve.Value = Tools.ToDouble(N["curve"].Value);
			}
			// Unparseable rotatedir text is swallowed and leaves the field at its enum default,
			// while a missing attribute sets Clockwise explicitly; easingtype below likewise
			// ignores bad text.
			if(N["rotatedir"] != null)
			{
				try
				{
					MyRotateDir = (RotationDirection)Enum.Parse(typeof(RotationDirection), N["rotatedir"].Value, true);
				}
				catch
				{
				}
			}
			else
			{
				MyRotateDir = RotationDirection.Clockwise;
			}
			if(N["easingtype"] != null)
			{
				try
				{
					MyEasingType = (EasingTypes)Enum.Parse(typeof(EasingTypes), N["easingtype"].Value, true);
				}
				catch
				{
				}
			}
			if(N["rotations"] != null)
			{
				MyRotations = Tools.ToInt(N["rotations"].Value);
			}
			if(N["opacity"] != null)
			{
				MyOpacity = new Percent(Tools.ToInt(N["opacity"].Value));
			}
			// The ease attribute is read only when easingstrength is absent: its sign picks the
			// quad easing direction and ten times its size becomes the strength. Ease 2.5 gives
			// EaseInQuad at 25 percent, -3 gives EaseOutQuad at 30 percent, and 0 changes nothing.
			if(N["easingstrength"] != null)
			{
				MyEasingStrength = new Percent(Tools.ToInt(N["easingstrength"].Value));
			}
			else if(N["ease"] != null)
			{
				var ease = Tools.ToDouble(N["ease"].Value);
				if(ease > 0)
				{
					MyEasingType = EasingTypes.EaseInQuad;
					MyEasingStrength = new Percent((int)Math.Round(ease * 10));
				}
				else if(ease < 0)
				{
					MyEasingType = EasingTypes.EaseOutQuad;
					MyEasingStrength = new Percent((int)Math.Round(-ease * 10));
				}
			}
			if(N["visible"] != null)
			{
				MyVisible = Convert.ToBoolean(N["visible"].Value);
			}
			if(N["label"] != null)
				MyLabel = N["label"].Value;
			else
				MyLabel = null;
			
			// A missing transition attribute means false here, unlike the true field default used
			// by the other constructors.
			if(N["transition"] != null)
			{
				MyTransition = Convert.ToBoolean(N["transition"].Value);
			}
			else
			{
				this.MyTransition = false;
			}
			if(N["play"] != null)
			{
				MyPlay = Convert.ToBoolean(N["play"].Value);
			}
			if(N["loop"] != null)
			{
				MyLoop = Convert.ToBoolean(N["loop"].Value);
			}
			if(N["time"] != null)
			{
				MyTime = Tools.ToInt(N["time"].Value);
			}
			// Wraps the angle into 0 up to 360, so -30 becomes 330 and 725 becomes 5.
			if(N["cangle"] != null)
			{
				this.MyCAngle = Tools.ToDouble(N["cangle"].Value);
				while(MyCAngle < 0)
					MyCAngle += 360;
				
				while(MyCAngle >= 360)
					MyCAngle -= 360;
				
			}
			if(N["cradius"] != null)
			{
				this.MyCRadius = Tools.ToDouble(N["cradius"].Value);
			}
			if(NewParent != null && NewParent.Parent != null && NewParent.Parent.Parent != null)
			{
				var MyLibrary = NewParent.Parent.Parent.Parent.Library;
			}
		}
		
		
		#endregion
		
	#region Simple Functions

		/// <summary>
		/// Copies through the public getters, so SkewX, SkewY, EasingType, EasingStrength and Curve
		/// arrive as their neutral values when IsPro is false, and Transition arrives already
		/// combined with UseTimeline, not as the stored flag.
		/// </summary>
		public Frame(Frame Copy, Sprite NewParent)
		{
			this.MyParent = NewParent;
			
			this.MyOpacity = Copy.Opacity;
			this.MyEasingStrength = Copy.EasingStrength;
			this.MyAngle = Copy.Angle;
			this.MyCAngle = Copy.CAngle;
			this.MyCRadius = Copy.CRadius;
			this.MyCurve = Copy.Curve;
			this.MyRotateDir = Copy.RotateDir;
			this.MyEasingType = Copy.EasingType;
			this.MyRotations = Copy.Rotations;
			this.MyTime = Copy.Time;
			this.MyTransition = Copy.Transition;
			this.MyVisible = Copy.Visible;
			this.MyPlay = Copy.Play;
			this.MyLoop = Copy.Loop;
			this.MyLabel = Copy.Label;
			this.MyX = Copy.X;
			this.MyY = Copy.Y;
			this.MyZoomX = Copy.ZoomX;
			this.MyZoomY = Copy.ZoomY;
			this.MySkewX = Copy.SkewX;
			this.MySkewY = Copy.SkewY;
		}
		
		/// <summary>
		/// Returns true only when every property below is equal. This frame's side reads raw fields
		/// while the other frame's side reads its getters; Label uses string equality, so two null
		/// labels match.
		/// </summary>
		public bool Match(Frame OldFrame)
		{
			if(this.MyOpacity != OldFrame.Opacity)
				return false;
			
			if(this.MyEasingStrength != OldFrame.EasingStrength)
				return false;
			
			if(this.MyAngle != OldFrame.Angle)
				return false;
			
			if(this.MyCAngle != OldFrame.CAngle)
				return false;
			
			if(this.MyCRadius != OldFrame.CRadius)
				return false;
			
			if(this.MyCurve != OldFrame.Curve)
				return false;
			
			if(this.MyRotateDir != OldFrame.RotateDir)
				return false;
			
			if(this.MyEasingType != OldFrame.EasingType)
				return false;
			
			if(this.MyRotations != OldFrame.Rotations)
				return false;
			
			if(this.MyTime != OldFrame.Time)
				return false;
			
			if(this.MyTransition != OldFrame.Transition)
				return false;
			
			if(this.MyVisible != OldFrame.Visible)
				return false;
			
			if(this.MyPlay != OldFrame.Play)
				return false;
			
			if(this.MyLabel != OldFrame.Label)
				return false;
			
			if(this.MyLoop != OldFrame.Loop)
				return false;
			
			if(this.MyX != OldFrame.X)
				return false;
			
			if(this.MyY != OldFrame.Y)
				return false;
			
			if(this.MyZoomX != OldFrame.ZoomX)
				return false;
			
			if(this.MyZoomY != OldFrame.ZoomY)
				return false;
			
			if(this.MySkewX != OldFrame.SkewX)
				return false;
			
			if(this.MySkewY != OldFrame.SkewY)
				return false;
			
			
			return true;
		}
		
		public double GetEditorImageRatio()
		{
			return 1;
		}
		
		#endregion
		
	#region Properties
		public bool IsScript
		{
			get { return false; }
		}
		public bool IsPro
		{
			get
			{
				return Keyboard.F5;
			}
		}
		/// <summary>
		/// Walks up from the sprite; it returns null if any of the first three ancestors is
		/// missing, and otherwise the third ancestor's Parent, which may itself be null.
		/// </summary>
		public  ISceneHolder FindHolder
		{
			get
			{
				if(this.Parent != null && this.Parent.Parent != null && this.Parent.Parent.Parent != null)
				{
					return this.Parent.Parent.Parent.Parent;
				}
				else
					return null;
			}
		}
		
		/// <summary>
		/// Hidden when the sprite or its parent is hidden, or when the next ancestor up is not
		/// Chosen and either has no parent of its own or sits in a holder with more than one scene;
		/// an unchosen ancestor in a single-scene holder does not hide the frame.
		/// </summary>
		public bool Hidden
		{
			get
			{
				if(this.Parent != null)
				{
					if(this.Parent.Hidden)
						return true;
					
					if(this.Parent.Parent != null)
					{
						if(this.Parent.Parent.Hidden)
							return true;
						
						if(this.Parent.Parent.Parent != null && !this.Parent.Parent.Parent.Chosen)
						{
							if(this.Parent.Parent.Parent.Parent == null || this.Parent.Parent.Parent.Parent.SceneCount > 1)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// Only the sprite and its direct parent are checked for Lock; higher ancestors never lock
		/// the frame.
		/// </summary>
		public bool Locked
		{
			get
			{
				if(this.Parent != null)
				{
					if(this.Parent.Lock)
						return true;
					
					if(this.Parent.Parent != null && this.Parent.Parent.Lock)
						return true;
				}
				return false;
			}
		}
		
		public Frame Duplicate(Sprite NewParent)
		{
			return new Frame(this, NewParent);
		}
		#endregion
		
		#region Public Variables
		public Sprite Parent
		{
			get { return this.MyParent; }
			set { MyParent = value; }
		}
		public bool IsSound
		{
			get
			{
				if(this.MyParent == null)
					return false;
				return this.MyParent.IsSound;
			}
		}
		public bool AllowSkew
		{
			get
			{
				if(this.MyParent == null)
					return false;
				return this.MyParent.AllowSkew;
			}
		}
		public bool IsTimeline
		{
			get
			{
				if(this.MyParent == null)
					return false;
				return this.MyParent.IsTimeline;
			}
		}
		/// <summary>
		/// Clamps to the range -100 to 100, so 150 is stored as 100; Size and XY are reported too
		/// because both derive from the zoom.
		/// </summary>
		public double ZoomX
		{
			get { return this.MyZoomX; }
			set
			{
				if(value < -100)
				{
					value = -100;
				}
				else if(value > 100)
				{
					value = 100;
				}
				MyZoomX = value;
				GlobalChange.ChangeValue(this, "ZoomX");
				GlobalChange.ChangeValue(this, "Size");
				GlobalChange.ChangeValue(this, "XY");
			}
		}
		public double ZoomY
		{
			get { return this.MyZoomY; }
			set
			{
				if(value < -100)
				{
					value = -100;
				}
				else if(value > 100)
				{
					value = 100;
				}
				MyZoomY = value;
				GlobalChange.ChangeValue(this, "ZoomY");
				GlobalChange.ChangeValue(this, "Size");
				GlobalChange.ChangeValue(this, "XY");
			}
		}

		public bool HasScriptId
		{
			get
			{
				return this.MyParent != null && this.MyParent.HasScriptId;
			}
		}
		public bool HasUseTimeline
		{
			get
			{
				return this.MyParent != null && this.MyParent.HasUseTimeline;
			}
		}

		[Editable(Requires = new string[] { "!IsSound", "HasUseTimeline", "IsPro" }, Help="~UseTimelineHelp")]
		public bool UseTimeline
		{
			// True when there is no parent or IsPro is false, so only a parent setting while IsPro
			// is true turns the timeline off; the setter does nothing without a parent.
			get { return this.MyParent == null || !this.IsPro || this.MyParent.UseTimeline; }
			set
			{
				if(this.MyParent != null)
					this.MyParent.UseTimeline = value;
			}
		}	

		[Editable(Requires = new string[] { "HasUseTimeline", "HasScriptId" }, Help="~ScriptIdHelp")]
		public ScriptId ScriptId
		{
			get
			{
				if(this.MyParent != null)
					return new ScriptId(this.MyParent.ScriptId);
				return new ScriptId(string.Empty);
			}
			// The id is applied only when it differs from the parent's current one and is empty,
			// not found by FindScriptId, or found on the parent itself; an id already held by
			// another sprite is dropped with no change reported.
			set
			{
				if(this.MyParent != null && this.MyParent.ScriptId != value.Value)
				{
					var found = this.MyParent.FindScriptId(value.Value);
					if(string.IsNullOrEmpty(value.Value) || found == null || found == this.MyParent)
					{
						this.MyParent.ScriptId = value.Value;
						GlobalChange.ChangeValue(this, "ScriptId");
					}
				}
			}
		}	
		
		[Editable(Requires = new string[] { "!IsSound", "UseTimeline" }, Help="~LabelHelp")]
		public string Label
		{
			get { return this.MyLabel; }
			set
			{
				if(this.MyLabel != value)
				{
					MyLabel = value;
					GlobalChange.ChangeValue(this, "Label");
				}
			}
		}

		[Editable(Requires = new string[] { "!IsSound" }, Help="~VisibleHelp")]
		public bool Visible
		{
			get { return this.MyVisible; }
			set
			{
				if(this.MyVisible != value)
				{
					MyVisible = value;
					GlobalChange.ChangeValue(this, "Visible");
				}
			}
		}

		[Editable(Min = -10000, Max = 10000, Requires = new string[] { "!IsSound" }, Help="~LocationHelp")]
		public PixelSize Location
		{
			// Location is the top-left corner: the center X,Y minus half the absolute size. With X
			// 200 and ZoomX 1.5 the width is 150 and Location.X is 125; the setter keeps the zoom,
			// moves the center, and writes the fields directly rather than through X and Y.
			get
			{
				return new PixelSize(X - Math.Abs(MyZoomX * 50), Y - Math.Abs(MyZoomY * 50));
			}
			set
			{
				MyX = value.X + Math.Abs(MyZoomX * 50);
				MyY = value.Y + Math.Abs(MyZoomY * 50);

				GlobalChange.ChangeValue(this, "X");
				GlobalChange.ChangeValue(this, "Y");
				GlobalChange.ChangeValue(this, "XY");
			}
		}

		[Editable(Requires = new string[] { "!IsSound" }, ReadOnly = true, XY = true)]
		public PixelSize XY
		{
			get { return new PixelSize(MyX, MyY); }
		}
		
		/// <summary>
		/// Exchanges the center and the signed size; the setter turns a width of 250 into ZoomX 2.5
		/// and writes the fields directly, so the ZoomX clamp does not run on it.
		/// </summary>
		public CenterBound CenterBounds
		{
			get
			{
				return new CenterBound(X, Y, MyZoomX * 100, MyZoomY * 100);
			}
			set
			{
				MyX = value.CenterX;
				MyY = value.CenterY;
				MyZoomX = value.Width * 0.01;
				MyZoomY = value.Height * 0.01;

				GlobalChange.ChangeValue(this, "Location");
				GlobalChange.ChangeValue(this, "Size");
				GlobalChange.ChangeValue(this, "XY");
			}
		}

		[Editable(Min = -10000, Max = 10000, Requires = new string[] { "!IsSound" }, Help="~FrameSizeHelp")]
		public PixelSize Size
		{
			get
			{
				return new PixelSize(MyZoomX * 100, MyZoomY * 100);
			}
			set
			{
				// A zero size is replaced by 1 or -1 following the sign of the current zoom, so
				// the zoom never becomes zero and keeps its sign.
				if(value.X == 0)
				{
					if(MyZoomX < 0)
						value.X = -1;
					else
						value.X = 1;
				}
				if(value.Y == 0)
				{
					if(MyZoomY < 0)
						value.Y = -1;
					else
						value.Y = 1;
				}

				// The old top-left corner must be taken before the zoom changes; Location is then
				// reassigned so the corner stays put while the center moves. With X 100 and ZoomX
				// 1 the corner is at 50; a new width of 200 makes ZoomX 2 and moves X to 150.
				PixelSize OldPoint = new PixelSize(X - Math.Abs(MyZoomX * 50),
				                                   Y - Math.Abs(MyZoomY * 50));

				MyZoomX = value.X * 0.01;
				MyZoomY = value.Y * 0.01;
				this.Location = OldPoint;

				GlobalChange.ChangeValue(this, "ZoomX");
				GlobalChange.ChangeValue(this, "ZoomY");
				GlobalChange.ChangeValue(this, "XY");
			}
		}
		#endregion
		
		/// <summary>
		/// With the timeline in use, a visible frame shows from its own Time until the Time of the
		/// frame after it in the parent's list, and the last frame shows from its Time onward. For
		/// frames at 0, 500 and 1000 the middle one is visible from 500 up to but not including
		/// 1000. Without the timeline only a visible frame at time 0 counts.
		/// </summary>
		public bool IsVisibleAt(double MovieTime)
		{
			if (UseTimeline)
			{
				if (!Visible || MovieTime < Time)
					return false;

				// Finds this frame by reference; a frame absent from the parent's list falls
				// through to false.
				for (int i = 0; i < Parent.Count; i++)
				{
					if (this == Parent[i])
					{
						if (i == Parent.Count - 1)
							return true;
						else if (Parent[i + 1].Time > MovieTime)
							return true;
					}
				}
			}
			else
			{
				return Visible && Time == 0;
			}

			return false;
		}

		#region Sound

		[Editable(Requires = new string[] { "IsSound" }, Help="~SoundPlayPropertyHelp")]
		public bool Play
		{
			get { return this.MyPlay; }
			set
			{
				if(this.MyPlay != value)
				{
					MyPlay = value;
					GlobalChange.ChangeValue(this, "Play");
				}
			}
		}

		[Editable(Requires = new string[] { "Play", "IsSound" }, Help="~SoundLoopHelp")]
		public bool Loop
		{
			get { return this.MyLoop; }
			set
			{
				if(this.MyLoop != value)
				{
					MyLoop = value;
					GlobalChange.ChangeValue(this, "Loop");
				}
			}
		}

		[Editable(Min=0, Max=100, Requires = new string[] { "Visible", "!IsSound" }, Help="~OpacityHelp")]
		public Percent Opacity
		{
			get { return MyOpacity; }
			set
			{
				if(MyOpacity != value)
				{
					MyOpacity = value;
					GlobalChange.ChangeValue(this, "Opacity");
				}
			}
		}
		#endregion
		
		#region Transition Kind

		/// <summary>
		/// Rotation is offered unless the parent's RotateDivision is 360; with no parent it is
		/// allowed.
		/// </summary>
		public bool CanRotate
		{
			get
			{
				if(this.MyParent != null && this.Parent.RotateDivision == 360)
					return false;
				return true;
			}
		}

		[Editable(Requires = new string[] { "!IsSound", "CanRotate" }, Help="~RotationHelp")]
		public Degrees Angle
		{
			get { return this.MyAngle; }
			set
			{
				// Wraps into 0 up to 360 before storing, so -90 is kept as 270.
				while(value.Value < 0)
					value.Value += 360;
				while(value.Value >= 360)
					value.Value -= 360;
				MyAngle = value;
				GlobalChange.ChangeValue(this, "Angle");
			}
		}
		
		/// <summary>
		/// Snaps the stored angle by the parent's RotateDivision: 360 forces 0, 90 rounds to a
		/// quarter turn, and any other division or a missing parent returns the stored angle.
		/// </summary>
		public Degrees ActualAngle
		{
			get
			{
				if(MyParent != null)
				{
					var Div = MyParent.RotateDivision;
					double Num = MyAngle.Value;
					if(Div == 360)
					{
						return new Degrees(0);
					}
					else if(Div == 90)
					{
						// Rounds to the nearest quarter turn. 100 gives (145/90)=1.61, so 90. 200
						// gives 2.72, so 180. 30 gives 0.83, so 0. 350 wraps to 0.
						return new Degrees(90 * ((int)Math.Floor((Num + 45) / 90) % 4));
					}
					else
					{
						return this.MyAngle;
					}
				}
				return this.MyAngle;
			}
		}

		[Editable(Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline", "CanRotate" }, Help="~RotateDirHelp")]
		public RotationDirection RotateDir
		{
			get { return MyRotateDir; }
			set
			{
				if(MyRotateDir != value)
				{
					MyRotateDir = value;
					GlobalChange.ChangeValue(this, "RotateDir");
				}
			}
		}

		[Editable(Min=0, Max=100, Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline", "CanRotate" }, Help="~RotationsHelp")]
		public int Rotations
		{
			get { return MyRotations; }
			set
			{
				if(MyRotations != value)
				{
					MyRotations = value;
					GlobalChange.ChangeValue(this, "Rotations");
				}
			}
		}
		
		[Editable(Min=-99, Max=99, Requires = new string[] {"AllowSkew", "IsPro" }, Help="~SkewXHelp")]
		public Easing SkewX
		{
			// While IsPro is false this reads as 0 but the stored value is kept, so it returns
			// once IsPro is true again; SkewY, EasingType, EasingStrength and Curve behave the
			// same way.
			get { return IsPro ? MySkewX : new Easing(0); }
			set
			{
				if(MySkewX != value)
				{
					MySkewX = value;
					GlobalChange.ChangeValue(this, "SkewX");
				}
			}
		}
		
		[Editable(Min=-99, Max=99, Requires = new string[] {"AllowSkew", "IsPro" }, Help="~SkewYHelp")]
		public Easing SkewY
		{
			get { return IsPro ? MySkewY : new Easing(0); }
			set
			{
				if(MySkewY != value)
				{
					MySkewY = value;
					GlobalChange.ChangeValue(this, "SkewY");
				}
			}
		}
		
		public double X
		{
			get { return MyX; }
			set
			{
				if(MyX != value)
				{
					MyX = value;
					GlobalChange.ChangeValue(this, "X");
					GlobalChange.ChangeValue(this, "Location");
					GlobalChange.ChangeValue(this, "XY");
				}
			}
		}
		public double Y
		{
			get { return MyY; }
			set
			{
				if(MyY != value)
				{
					MyY = value;
					GlobalChange.ChangeValue(this, "Y");
					GlobalChange.ChangeValue(this, "Location");
					GlobalChange.ChangeValue(this, "XY");
				}
			}
		}

		#region Easing Kind

		[Editable(Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline", "IsPro" }, Help = "~EasingTypeHelp")]
		public EasingTypes EasingType
		{
			get { return IsPro ? MyEasingType : EasingTypes.EaseLinear; }
			set
			{
				if(MyEasingType != value)
				{
					MyEasingType = value;
					GlobalChange.ChangeValue(this, "EasingType");
				}
			}
		}

		public bool Linear
		{
			// Reads the stored easing type directly, not through EasingType, so it does not follow
			// IsPro.
			get { return MyEasingType == EasingTypes.EaseLinear; }
		}

		[Editable(Min = 0, Max = 100, Requires = new string[] { "Visible", "!IsSound", "!Linear", "UseTimeline", "Transition", "IsPro" }, Help="~EasingStrengthHelp")]
		public Percent EasingStrength
		{
			get { return IsPro ? MyEasingStrength : new Percent(100); }
			set
			{
				if(MyEasingStrength != value)
				{
					MyEasingStrength = value;
					GlobalChange.ChangeValue(this, "EasingStrength");
				}
			}
		}

		#endregion

		[Editable(Min=-100, Max=100, Requires = new string[] { "Visible", "Transition", "!IsSound", "UseTimeline", "IsPro" }, Help="~CurveHelp", Version = 3)]
		public Easing Curve
		{
			get { return IsPro ? MyCurve : new Easing(0); }
			set
			{
				if(MyCurve != value)
				{
					MyCurve = value;
					GlobalChange.ChangeValue(this, "Curve");
				}
			}
		}
		
		[Editable(Requires = new string[] { "Visible", "!IsSound", "UseTimeline" }, Help="~TransitionHelp")]
		public bool Transition
		{
			// Reports false whenever the timeline is off, yet the stored flag survives and ToXml
			// saves it unchanged.
			get { return MyTransition && UseTimeline; }
			set
			{
				if(MyTransition != value)
				{
					MyTransition = value;
					GlobalChange.ChangeValue(this, "Transition");
				}
			}
		}

		#endregion
		
		/// <summary>
		/// No range check, and the change is reported on every assignment, even an unchanged one.
		/// </summary>
		public int Time
		{
			get { return MyTime; }
			set
			{
				MyTime = value;
				GlobalChange.ChangeValue(this, "Time");
			}
		}

		public double CAngle
		{
			get { return MyCAngle; }
			// Same wrap as Angle, so 370 is stored as 10.
			set
			{
				while(value < 0) value += 360;
				while(value >= 360) value -= 360;
				MyCAngle = value;
				GlobalChange.ChangeValue(this, "CAngle");
			}
		}

		public double CRadius
		{
			get { return MyCRadius; }
			set
			{
				MyCRadius = value;
				GlobalChange.ChangeValue(this, "CRadius");
			}
		}

		#region IData Members
		
		/// <summary>
		/// Attributes equal to the XML constructor's defaults are left out: skew, angle, curve,
		/// cangle and cradius at 0, opacity and easing strength at 100, rotations at 0 or less,
		/// visible and loop when false, and play when true. Rotatedir and transition are always
		/// written, transition because a missing attribute would load as false.
		/// </summary>
		public string ToXml()
		{
			var S = new HCStringBuilder();
			S.Append("\t\t\t<Frame");
			if(!string.IsNullOrEmpty(this.Label))
				S.Append(" label=\"" + Tools.XmlEncode(this.MyLabel) + "\"");
			S.Append(" time=\"" + this.Time + "\"");
			S.Append(" x=\"" + Tools.ToMoney(this.X) + "\"");
			S.Append(" y=\"" + Tools.ToMoney(this.Y) + "\"");
			S.Append(" zoomx=\"" + Tools.ToMoney(this.ZoomX) + "\"");
			S.Append(" zoomy=\"" + Tools.ToMoney(this.ZoomY) + "\"");
			// Skew, easing strength and curve are written through the IsPro-gated getters, so a
			// frame saved while IsPro is false stores their neutral values.
			if(this.SkewX != 0)
				S.Append(" skewx=\"" + Tools.ToMoney(this.SkewX) + "\"");
			if(this.SkewY != 0)
				S.Append(" skewy=\"" + Tools.ToMoney(this.SkewY) + "\"");
			if(Angle != 0)
				S.Append(" angle=\"" + Angle.ToString() + "\"");
			if((int)Opacity != 100)
				S.Append(" opacity=\"" + Opacity + "\"");
			if((int)EasingStrength != 100)
				S.Append(" easingstrength=\"" + EasingStrength + "\"");
			if(Curve != 0)
				S.Append(" curve=\"" + Tools.ToMoney(this.Curve) + "\"");
			S.Append(" rotatedir=\"" + this.RotateDir + "\"");
			if(this.MyEasingType != EasingTypes.EaseLinear)
				S.Append(" easingtype=\"" + this.EasingType + "\"");
			if(this.Rotations > 0)
				S.Append(" rotations=\"" + this.Rotations + "\"");
			if(this.Visible)
				S.Append(" visible=\"" + this.Visible + "\"");
			
			S.Append(" transition=\"" + MyTransition + "\"");
			
			if(!Play)
				S.Append(" play=\"" + this.Play + "\"");

			if(this.Loop)
				S.Append(" loop=\"" + this.Loop + "\"");

			if(this.CAngle != 0)
				S.Append(" cangle=\"" + Tools.ToMoney(this.CAngle) + "\"");
			if(this.CRadius != 0)
				S.Append(" cradius=\"" + this.CRadius + "\"");
			S.Append(" />\r\n");
			return S.ToString();
		}

		
		
		public HCImage GetEditorImage()
		{
			return ImageManager.Get("Frame");
		}
		/// <summary>
		/// Builds its key from the type name with the same "~" prefix as the Help texts on the
		/// editable properties.
		/// </summary>
		public LangText GetEditorName()
		{
			return new LangText("~" + this.GetType().Name);
		}
		public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
		{
		}
		#endregion
	}
}
