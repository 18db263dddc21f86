/*
 * Produces a regular polygon border on a 0 to 100 grid: an outer polygon of radius 50 and a
 * smaller one around the same centre, each closed as its own sub-path. Points and InnerRadius
 * drive the geometry and round-trip through the custom XML values.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class RegularBorder : Shape
   {
       private int MyPoints=6;
       private Percent MyInnerRadius=new Percent(50);

       public RegularBorder() 
        {
        }
        public RegularBorder(XmlNode N)
            : base(N)
        {
        }
        public RegularBorder(Shape NewShape)
            : base(NewShape)
        {
        }
		public override LibraryItemTypes Type { get { return LibraryItemTypes.RegularBorder; } }
		public override ILibraryItem Duplicate() { return new RegularBorder(this); }
        public override HCImage GetEditorImage() {return ImageManager.Get("RegularBorder"); }
        public override List<ShapeElement> GetElements(double Ratio)
       {
            List<ShapeElement> Points=new List<ShapeElement>();
            double x1, y1, x2, y2;
            // Theta is the angle between neighbouring vertices; 6 points gives 60 degrees.
            double Theta=Math.PI*2/MyPoints;
            double Sign=0;
				
            // InnerRadius is a percentage of the outer diameter, halved into a radius and
            // truncated. The default 50 gives radius 25, and 51 also gives 25.
            int InnerRadius=(int)this.InnerRadius/2;
				
            for(int i=0; i<MyPoints; i++)
            {
                // The start offset of 0.75 turns is 270 degrees, where cosine is about 0 and sine
                // is -1. Vertex 0 therefore lands at about (50, 0), the top middle of the grid.
                Sign=i*Theta+(0.75)*2*Math.PI;
                x1=50+Tools.RoundDouble(50*Math.Cos(Sign));
                y1=50+Tools.RoundDouble(50*Math.Sin(Sign));
                x2=50+Tools.RoundDouble(50*Math.Cos(Sign+Theta));
                y2=50+Tools.RoundDouble(50*Math.Sin(Sign+Theta));
                Points.Add(new ShapeLine(x1, y1, x2, y2));
            }
            Points.Add(new ShapeClose());
            // This loop uses the same angles as the outer one, so each inner vertex lies on the
            // same spoke as an outer vertex.
            for (int i = 0; i < MyPoints; i++)
            {
                Sign = i * Theta + (0.75) * 2 * Math.PI;
                x1 = 50 + Tools.RoundDouble(InnerRadius * Math.Cos(Sign));
                y1 = 50 + Tools.RoundDouble(InnerRadius * Math.Sin(Sign));
                x2 = 50 + Tools.RoundDouble(InnerRadius * Math.Cos(Sign + Theta));
                y2 = 50 + Tools.RoundDouble(InnerRadius * Math.Sin(Sign + Theta));
                Points.Add(new ShapeLine(x1, y1, x2, y2));
            }
            Points.Add(new ShapeClose());
            return Points;
         }
		 [Editable( Min = 3, Max = 40, Help = "~PointsHelp")]
		 public int Points { get { return MyPoints; } set { if (MyPoints != value) { MyPoints = value; GlobalChange.ChangeValue(this, "Points"); } } }
       [Editable( Min = 1, Max = 99, Help = "~InnerRadiusHelp")]
       public Percent InnerRadius { get { return MyInnerRadius; } set { if (MyInnerRadius != value) { MyInnerRadius = value; GlobalChange.ChangeValue(this, "InnerRadius"); } } }
       protected internal override void LoadCustomValues(XmlNode N)
       {
		   // Values read from XML replace the defaults of 6 points and 50 percent. Absent
		   // attributes keep those defaults.
		   if(N[ "points"]!=null){MyPoints=Tools.ToInt(N[ "points"].Value);}
		   if(N[ "innerradius"]!=null){MyInnerRadius=new Percent(Tools.ToInt(N[ "innerradius"].Value));}
       }

       protected internal override void CopyCustomValues(Shape NewShape)
       {
            RegularBorder Copy=(RegularBorder)NewShape;
            MyPoints=Copy.Points;
            MyInnerRadius=Copy.InnerRadius;
       }

       protected internal override string SaveCustomValues()
       {
            HCStringBuilder Out=new HCStringBuilder();
			// Both attributes are always written, even when they hold the defaults.
			Out.Append(" points=\""+Points+"\"");
			Out.Append(" innerradius=\""+InnerRadius+"\"");
            return Out.ToString();
       }
	}
}
