/*
 * Generates a closed regular polygon with a chosen number of vertices, inscribed at radius 50
 * around (50, 50) on the 0 to 100 grid. The vertex count is loaded from, copied between and saved
 * to the custom XML values.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class RegularShape : Shape
   {
       private int MyPoints=6;

       public RegularShape() 
        {
        }
        public RegularShape(XmlNode N)
            : base(N)
        {
        }
        public RegularShape(Shape NewShape)
            : base(NewShape)
        {
        }
		public override LibraryItemTypes Type { get { return LibraryItemTypes.RegularShape; } }
		public override ILibraryItem Duplicate() { return new RegularShape(this); }
        public override HCImage GetEditorImage() {return ImageManager.Get("RegularShape"); }
        public override List<ShapeElement> GetElements(double Ratio)
       {
            List<ShapeElement> Points=new List<ShapeElement>();
            double x1, y1, x2, y2;
            double Theta=Math.PI*2/MyPoints;
            double Sign=0;
				
            for(int i=0; i<MyPoints; i++)
            {
                // Starting at 270 degrees puts the first vertex at the top middle. For example, 4
                // points gives Theta of 90 degrees and vertices (50,0), (100,50), (50,100) and
                // (0,50), which form a diamond.
                Sign=i*Theta+(0.75)*2*Math.PI;
                x1=50+Tools.RoundDouble(50*Math.Cos(Sign));
                y1=50+Tools.RoundDouble(50*Math.Sin(Sign));
                x2=50+Tools.RoundDouble(50*Math.Cos(Sign+Theta));
                y2=50+Tools.RoundDouble(50*Math.Sin(Sign+Theta));
                // Each line ends where the next begins, and the last one wraps back to the first
                // vertex.
                Points.Add(new ShapeLine(x1, y1, x2, y2));
            }
            Points.Add(new ShapeClose());
            return Points;
         }
       [Editable( Min = 3, Max = 40, Help = "~PointsHelp")]
       public int Points { get { return MyPoints; } set { if (MyPoints != value) { MyPoints = value; GlobalChange.ChangeValue(this, "Points"); } } }
       protected internal override void LoadCustomValues(XmlNode N)
       {
            if(N[ "points"]!=null){MyPoints=Tools.ToInt(N[ "points"].Value);}
       }

       protected internal override void CopyCustomValues(Shape NewShape)
       {
            RegularShape Copy=(RegularShape)NewShape;
            MyPoints=Copy.Points;
       }

       protected internal override string SaveCustomValues()
       {
            HCStringBuilder Out=new HCStringBuilder();
			// The count is always written, so a saved shape keeps it even at the default of 6.
			Out.Append(" points=\""+Points+"\"");
            return Out.ToString();
       }
   }
}
