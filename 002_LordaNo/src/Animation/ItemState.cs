using System;
using LordaNo.Scripting.Objects;
using PeldeLia.Languages;
namespace LordaNo.Animation
{
	/// <summary>
	/// An item state holds all the transformations applied to an object or
	/// item on the screen at one timeline position.
	/// </summary>
	[Declared]
    public class ItemState : LordaNo.Scripting.Objects.IDeclaredName
    {
        /// <summary>
        /// The circular angle of this object. This is only used for
        /// doing a wavy text effect currently.
        /// </summary>
        private double MyCAngle;
        /// <summary>
        /// The circular radius of this object. This is only used for
        /// doing a wavy text effect currently.
        /// </summary>
        private double MyCRadius;
        /// <summary>
        /// Angle of rotation in degrees.
        /// </summary>
		private double MyAngle;
        /// <summary>
        /// X Position on the Stage.  Position reflects regestration,
        /// rotation and skew but not scale.
        /// </summary>
		private double MyX;
        /// <summary>
        /// Y Position on the Stage.  Position reflects regestration,
        /// rotation and skew but not scale.
        /// </summary>
		private double MyY;
        /// <summary>
        /// Width.  Width reflects regestration,
        /// rotation, skew and scale.
        /// </summary>
        private double MyWidth = 1;
        /// <summary>
        /// Height.  Height reflects regestration,
        /// rotation, skew and scale.
        /// </summary>
		private double MyHeight = 1;
        /// <summary>
        /// Opacity percent.  0 means entirly invisible, 100 is
        /// entirly visible.  Any number in between translates to
        /// different values of the item being visible.
        /// </summary>
        private double MyOpacity = 100;
        /// <summary>
        /// The X skew in degrees.
        /// </summary>
		private double MySkewX;
        /// <summary>
        /// The Y skew in degrees.
        /// </summary>
        private double MySkewY;
        /// <summary>
        /// Specifies if the object is visible or not.
        /// </summary>
		private bool MyVisible = true;
        /// <summary>
        /// The scene whose timeline that this belongs to.  0 means
        /// attached to the movie timeline, and the rest are each scene.
        /// </summary>
        private int MyScene;
        /// <summary>
        /// The sprite that this belongs to.
        /// </summary>
        private Sprite MySprite;
        /// <summary>
        /// Make a new item state from an actual item.
        /// </summary>
        /// <param name="NewSprite">The sprite in the library that this item belongs to.
        /// This tells how what kind of item it really is.</param>
        /// <param name="NewScene">The scene whose timeline this state belongs to.</param>
        public ItemState(Sprite NewSprite, int NewScene)
        {
            // Values are seeded from the sprite's first frame only when that frame sits at time 0.
            // Otherwise, or when the sprite has no frames, the field defaults stay: width and
            // height 1, opacity 100, visible true, everything else 0. NewSprite must not be null,
            // because its Count is read.
            MyScene = NewScene;
            MySprite = NewSprite;
            if (NewSprite.Count > 0)
            {
                Frame F = NewSprite[0];
                if (F.Time == 0)
                {
                    // The frame zoom is scaled by 100, so a ZoomX of 1.5 becomes a width of 150
                    // and a ZoomY of 0.25 a height of 25.
                    MyWidth = F.ZoomX * 100;
                    MyHeight = F.ZoomY * 100;
                    MyX = F.X;
                    MyY = F.Y;
                    MyCAngle = F.CAngle;
                    MyCRadius = F.CRadius;
                    MyAngle = F.Angle;
                    // The cast drops the fraction, so a frame opacity of 49.7 starts as 49. The 0
                    // to 100 check in the Opacity setter is not applied here.
                    MyOpacity = (int)F.Opacity;
                    MyVisible = F.Visible;
                    // Skew is taken from the frame only when the sprite allows it. Otherwise both
                    // skews stay 0 even if the frame holds other values.
                    if (NewSprite.AllowSkew)
                    {
                        MySkewX = F.SkewX;
                        MySkewY = F.SkewY;
                    }
                }
            }
        }
        /// <summary>
        /// Copy an ItemState object to make a new one.
        /// </summary>
        /// <param name="NewSprite">The sprite in the library it refers to.
        /// Remember that ItemState references an actual item</param>
        /// <param name="NewState">The ItemState object to copy values from</param>
        public ItemState(Sprite NewSprite, ItemState NewState)
        {
            // The sprite is replaced by the one given. Every other copied value, Scene included,
            // comes from NewState, which must not be null.
            MySprite = NewSprite;
            MyWidth = NewState.Width;
			MyHeight = NewState.Height;
			MyAngle = NewState.Angle;
			MyX = NewState.X;
			MyY = NewState.Y;
            MyOpacity = NewState.Opacity;
			MySkewX = NewState.SkewX;
			MySkewY = NewState.SkewY;
            MyVisible = NewState.Visible;
            MyScene = NewState.Scene;
            MyCAngle = NewState.CAngle;
            MyCRadius = NewState.CRadius;
        }
        /// <summary>
        /// Make a new ItemState that is a duplicate of this one.
        /// </summary>
        /// <param name="NewSprite">The sprite the new state refers to.</param>
        public ItemState Duplicate(Sprite NewSprite)
        {
            // All copied fields are value types, so later changes to either state do not reach the
            // other.
            return new ItemState(NewSprite, this);
        }

        /// <summary>
        /// Which sprite we reference
        /// </summary>
        public Sprite Sprite
        {
            get
            {
                return MySprite;
            }
        }
        /// <summary>
        /// Which scene that this state belongs to.  0 means attached
        /// to the movie timeline, and the rest are each scene.
        /// </summary>
        public int Scene
        {
            // Set only in the constructors; no member changes it afterwards.
            get
            {
                return MyScene;
            }
        }

        /// <summary>
        /// Set the bounding box of this object.  This sets the width,
        /// height, X, and Y.
        /// </summary>
        /// <param name="NewLeft">the left edge in pixels</param>
        /// <param name="NewTop">the top edge in pixels</param>
        /// <param name="NewWidth">the width in pixels</param>
        /// <param name="NewHeight">the height in pixels</param>
        [LordaNo.Scripting.Objects.Declared(Foreign = true)]
        public void SetBounds(double NewLeft, double NewTop, double NewWidth, double NewHeight)
        {
            MyWidth = NewWidth;
            MyHeight = NewHeight;
            // X and Y hold the centre, not the corner, so half the size is added to each edge.
            // Width and height are stored first because the centre uses the new values: left 10
            // with width 40 gives X 30.
            MyX = NewLeft + (MyWidth / 2);
            MyY = NewTop + (MyHeight / 2);
        }
        /// <summary>
        /// Set X and Y.
        /// </summary>
        /// <param name="NewX">The new X coordinate in pixels</param>
        /// <param name="NewY">The new Y coordinate in pixels</param>
        [LordaNo.Scripting.Objects.Declared(Foreign = true)]
        public void SetCenter(double NewX, double NewY)
        {
            // Only the centre moves. Width and height are kept, so the bounding box shifts without
            // resizing.
            MyX = NewX;
            MyY = NewY;
        }
        /// <summary>
        /// Horizontal position of the object on the screen in pixels, note that
        /// this does not include any kinf of skew or rotation in the measurment.
        /// The X value is the registration point of the object that is of the
        /// sprite currently.  If you change the registration, this value
        /// can change as well.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
		public double X
		{
			get
			{
				return MyX;
			}
			set
			{
				MyX = value;
			}
		}
        /// <summary>
        /// Vertical position of the object on the screen in pixels, note that
        /// this does not include any kinf of skew or rotation in the measurment.
        /// The Y value is the registration point of the object that is of the
        /// sprite currently.  If you change the registration, this value
        /// can change as well.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double Y
		{
			get
			{
				return MyY;
			}
			set
			{
				MyY = value;
			}
		}
        /// <summary>
        /// The width of the object in pixels. This width reflects
        /// the current scale, but not the skew or rotation of object.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double Width
		{
			get
			{
                return MyWidth;
			}
			set
			{
                MyWidth = value;
			}
		}
        /// <summary>
        /// The height of the object in pixels. This width reflects
        /// the current scale, but not the skew or rotation of object.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double Height
		{
			get
			{
                return MyHeight;
			}
			set
			{
                MyHeight = value;
			}
		}
        /// <summary>
        /// Angle of rotation of the object in degrees.  A rotation of 90
        /// will make the object rotate 90 degrees clockwise from its original
        /// graphic.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
		public double Angle
		{
			get
			{
				return MyAngle;
			}
			set
			{
				MyAngle = value;
			}
		}
        /// <summary>
        /// A percentage of opacity where 0 is entirly transparent, and
        /// 100 is entirly opaque.  In mid points the object will be
        /// more or less visible. 50% means that the object will show up
        /// as being half as bright as opacity of 100%.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double Opacity
        {
            get
            {
                return MyOpacity;
            }
            set
            {
                // Both ends are allowed. NaN fails both comparisons and so throws as well. On
                // failure the stored opacity is left unchanged.
                if (value >= 0 && value <= 100)
                    MyOpacity = value;
                else
                    throw new Exception(Lang.Get("ErrorPropertySet", new object[] { Lang.Get("Opacity") }));
            }
        }
        /// <summary>
        /// Specifies if the object is visible (true) or not (false).
        /// Making an object visible = false is also a way of
        /// controling objects with some game engines.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true)]
        public bool Visible
        {
            get
            {
                return MyVisible;
            }
            set
            {
                MyVisible = value;
            }
        }
        /// <summary>
        /// The horizontal skew of the object in degrees. If you
        /// look at engine definition loaded in scripting, you can see
        /// that this property is hidden in the engine which means that
        /// it's information is not available on the script side, except
        /// for when working with JavaScript or ActionScript flash
        /// engines that have stripped out the ability to change this
        /// value.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double SkewX
		{
			get
			{
				return MySkewX;
			}
			set
			{
				MySkewX = value;
			}
		}
        /// <summary>
        /// The vertical skew of the object in degrees. If you
        /// look at engine definition loaded in scripting, you can see
        /// that this property is hidden in the engine which means that
        /// it's information is not available on the script side, except
        /// for when working with JavaScript or ActionScript flash
        /// engines that have stripped out the ability to change this
        /// value.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double SkewY
        {
            get
            {
                return MySkewY;
            }
            set
            {
                MySkewY = value;
            }
        }
        /// <summary>
        /// The circular angle of this object in degrees with
        /// respect to the circular center. This is only used for
        /// doing a wavy text effect currently.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double CAngle
        {
            get
            {
                return MyCAngle;
            }
            set
            {
                MyCAngle = value;
            }
        }
        /// <summary>
        /// How far away this object is from the center of a circular effect
        /// on an object. This is only used for doing a wavy text effect. This
        /// is in pixels.
        /// </summary>
        [LordaNo.Scripting.Objects.Declared(Foreign = true, Finite = true)]
        public double CRadius
        {
            get
            {
                return MyCRadius;
            }
            set
            {
                MyCRadius = value;
            }
        }

        /// <summary>
        /// Every item state reports the same declared name, whichever sprite it belongs to.
        /// </summary>
        public string Name
        {
            get
            {
                return "Object";
            }
        }
    }
}
