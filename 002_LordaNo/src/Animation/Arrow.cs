/*
 * Right-pointing arrow shape whose outline is built from straight lines in a 0..100 box, with one
 * percentage setting that scales both the shaft thickness and the head. Size is copied, loaded and
 * saved as a size attribute through the custom-value hooks that Shape lets it override.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Xml;
using PeldeLia.Utilities;

namespace LordaNo.Animation
{
	public class Arrow: Shape
	{
		// Fields
		private LordaNo.CustomValues.Percent MySize = new LordaNo.CustomValues.Percent(50);

		// Constructors
		public Arrow()
			: base()
		{
		}

		public Arrow(XmlNode N)
			: base(N)
		{
		}

		public Arrow(Shape NewArrow)
			: base(NewArrow)
		{
		}

		// Properties
		public override LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.Arrow;
			}
		}

		[LordaNo.CustomValues.Editable(Min = 5, Max = 99, Help = "~SizeHelp")]
		public LordaNo.CustomValues.Percent Size
		{
			get
			{
				return this.MySize;
			}
			set
			{
				// Notifies GlobalChange only on a real change, so assigning the same value reports
				// no edit.
				if (this.MySize != value)
				{
					this.MySize = value;
					GlobalChange.ChangeValue(this, "Size");
				}
			}
		}

		// Methods
		public override ILibraryItem Duplicate()
		{
			return new Arrow(this);
		}

		public override HCImage GetEditorImage()
		{
			return ImageManager.Get("Arrow");
		}

		public override List<ShapeElement> GetElements(double Ratio)
		{
			// sze is the shaft's half-thickness, lward the head's length back from the tip, and
			// ward the head's half-height capped at 50 to stay inside the box; Size 50 gives 17,
			// 37 and 37.
			int sze = (int)((int)this.Size * .35);
			int lward = (int)((int)this.Size * .75);
			int ward = (int)Math.Min(50, (int)this.Size * .75);

			List<ShapeElement> list = new List<ShapeElement>();
			// The outline runs from the tip (100, 50) down the head, along the shaft's bottom to x
			// 0, then back along its top and up the head to the tip.
			list.Add(new ShapeLine(100, 50, 100 - lward, 50 + ward));
			list.Add(new ShapeLine(100 - lward, 50 + ward, 100 - lward, 50 + sze));
			list.Add(new ShapeLine(100 - lward, 50 + sze, 0, 50 + sze));
			list.Add(new ShapeLine(0, 50 + sze, 0, 50 - sze));
			list.Add(new ShapeLine(0, 50 - sze, 100 - lward, 50 - sze));
			list.Add(new ShapeLine(100 - lward, 50 - sze, 100 - lward, 50 - ward));
			list.Add(new ShapeLine(100 - lward, 50 - ward, 100, 50));
			list.Add(new ShapeClose());
			return list;
		}

		protected internal override void CopyCustomValues(Shape NewShape)
		{
			// Copies from the given shape into this one; the cast throws if that shape is not an
			// Arrow.
			Arrow NS = (Arrow)NewShape;
			this.MySize = NS.Size;
		}

		protected internal override void LoadCustomValues(XmlNode N)
		{
			// Without a size attribute the current value is kept.
			if (N["size"] != null)
			{
				this.MySize = new LordaNo.CustomValues.Percent(N["size"].Value.ToInt());
			}
		}

		protected internal override string SaveCustomValues()
		{
			HCStringBuilder SB = new HCStringBuilder();

			SB.Append(" size=\"" + this.Size + "\"");

			return SB.ToString();
		}
	}
}
