/*
 * Builds a plus-sign outline on a 0 to 100 grid. The Size percentage sets the arm width, and it is
 * loaded from, copied between and saved to the shape's custom XML values.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class Plus : Shape
   {
       /// <summary>
       /// Field initializers run before the base constructor, so this default of 66 is in place
       /// before any base-class code runs. A missing size attribute leaves it unchanged.
       /// </summary>
       private Percent MySize = new Percent(66);

       public Plus() 
        {
        }
        public Plus(XmlNode N)
            : base(N)
        {
        }
        public Plus(Shape NewPlus)
            : base(NewPlus)
        {
        }
		public override LibraryItemTypes Type { get { return LibraryItemTypes.Plus; } }
		public override ILibraryItem Duplicate() { return new Plus(this); }
        public override HCImage GetEditorImage() {return ImageManager.Get("Plus"); }
        public override List<ShapeElement> GetElements(double Ratio)
       {
            // T is the amount cut from each corner, and the integer division truncates. The
            // default Size 66 gives T=33, so each arm is 100-2*33=34 wide. Size 99 gives T=49 and
            // arms 2 wide, while Size 1 gives T=0 and a full square.
            int T = (int)Size / 2;
            List<ShapeElement> Points = new List<ShapeElement>();
            // The twelve lines go in order around the outline, each starting where the last ended,
            // and ShapeClose ends the path.
            Points.Add(new ShapeLine(T, 0, 100 - T, 0));
            Points.Add(new ShapeLine(100 - T, 0, 100 - T, T));
            Points.Add(new ShapeLine(100 - T, T, 100, T));
            Points.Add(new ShapeLine(100, T, 100, 100 - T));
            Points.Add(new ShapeLine(100, 100 - T, 100 - T, 100 - T));
            Points.Add(new ShapeLine(100 - T, 100 - T, 100 - T, 100));
            Points.Add(new ShapeLine(100 - T, 100, T, 100));
            Points.Add(new ShapeLine(T, 100, T, 100 - T));
            Points.Add(new ShapeLine(T, 100 - T, 0, 100 - T));
            Points.Add(new ShapeLine(0, 100 - T, 0, T));
            Points.Add(new ShapeLine(0, T, T, T));
            Points.Add(new ShapeLine(T, T, T, 0));
            Points.Add(new ShapeClose());
            return Points;
         }
       [Editable( Min = 1, Max = 99, Help = "~SizeHelp")]
       public Percent Size { get { return MySize; } set { if (MySize != value) { MySize = value; GlobalChange.ChangeValue(this, "Size"); } } }
       protected internal override void LoadCustomValues(XmlNode N)
       {
            if(N["size"]!=null){MySize=new Percent(Tools.ToInt(N["size"].Value));}
       }

       protected internal override void CopyCustomValues(Shape NewShape)
       {
            // The cast throws InvalidCastException if the argument is not a Plus.
            Plus Copy=(Plus)NewShape;
            MySize=Copy.Size;
       }

       protected internal override string SaveCustomValues()
       {
            HCStringBuilder Out=new HCStringBuilder();
            Out.Append(" size=\""+Size+"\"");
            return Out.ToString();
       }
   }
}
