/*
 * Defines a four-cornered outline in a 100 by 100 box whose left and right corners move up or down
 * by an editable Size. Size is read, copied and written as a size attribute.
 */
using System;
using System.Collections.Generic;

using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

using LordaNo.CustomValues;

namespace LordaNo.Animation
{
    public class Diamond : Shape
    {
        private Easing MySize = new Easing(0);

        public Diamond()
        {
        }

        public Diamond(XmlNode N)
            : base(N)
        {
        }

        public Diamond(Shape NewDiamond)
            : base(NewDiamond)
        {
        }

        public override LibraryItemTypes Type
        {
            get { return LibraryItemTypes.Diamond; }
        }

        public override ILibraryItem Duplicate()
        {
            return new Diamond(this);
        }

        public override HCImage GetEditorImage()
        {
            return ImageManager.Get("Diamond");
        }

        /// <summary>
        /// The top corner stays at (50,0) and the bottom at (50,100), while both side corners sit
        /// at height 50 + Size. Size 20 puts them at y 70, and -50 lifts them to the top edge.
        /// Ratio is not used.
        /// </summary>
        public override List<ShapeElement> GetElements(double Ratio)
        {
            List<ShapeElement> Elements = new List<ShapeElement>();
            Elements.Add(new ShapeLine(50, 0, 100, 50 + Size));
            Elements.Add(new ShapeLine(100, 50 + Size, 50, 100));
            Elements.Add(new ShapeLine(50, 100, 0, 50 + Size));
            Elements.Add(new ShapeLine(0, 50 + Size, 50, 0));
            Elements.Add(new ShapeClose());
            return Elements;
        }

        [Editable(Min = -50, Max = 50, Help = "~SizeHelp")]
        public Easing Size
        {
            get { return MySize; }
            set
            {
                if (MySize != value)
                {
                    MySize = value;
                    GlobalChange.ChangeValue(this, "Size");
                }
            }
        }

        /// <summary>
        /// Reads size as an integer into a new Easing. Without the attribute the default of 0 keeps
        /// the side corners at mid-height.
        /// </summary>
        protected internal override void LoadCustomValues(XmlNode N)
        {
            if (N["size"] != null) MySize = new Easing(Tools.ToInt(N["size"].Value));
        }

        /// <summary>
        /// The shape passed in must be a Diamond, or the cast throws InvalidCastException.
        /// </summary>
        protected internal override void CopyCustomValues(Shape NewShape)
        {
            Diamond D = (Diamond)NewShape;
            MySize = D.Size;
        }

        /// <summary>
        /// Writes the size attribute with a leading space, using Size's string form.
        /// </summary>
        protected internal override string SaveCustomValues()
        {
            HCStringBuilder Out = new HCStringBuilder();
            Out.Append(" size=\"" + Size + "\"");
            return Out.ToString();
        }
    }
}
