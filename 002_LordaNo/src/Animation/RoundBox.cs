/*
 * Builds a rectangle with four separately sized rounded corners, drawn as four 90-degree arcs on
 * the 0 to 100 grid and closed into one path. Each corner is a percentage from 0 to 50, so an arc
 * can span at most half the grid. GetElements uses Ratio to squeeze the arcs along one axis. Only
 * corners that differ from the default of 10 are saved, and missing attributes reload as 10.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using LordaNo.CustomValues;

namespace LordaNo.Animation
{
   public class RoundBox : Shape
   {
       private Percent MyTopLeftCorner=new Percent(10);
       private Percent MyTopRightCorner=new Percent(10);
       private Percent MyBottomLeftCorner=new Percent(10);
       private Percent MyBottomRightCorner=new Percent(10);

       public RoundBox()
        {
        }
        public RoundBox(XmlNode N)
            : base(N)
        {
        }
        public RoundBox(Shape NewShape)
            : base(NewShape)
        {
        }
		public override LibraryItemTypes Type { get { return LibraryItemTypes.RoundBox; } }
		public override ILibraryItem Duplicate() { return new RoundBox(this); }
        public override HCImage GetEditorImage() {return ImageManager.Get("RoundRectangle"); }
        public override List<ShapeElement> GetElements(double Ratio)
       {
            List<ShapeElement> Points = new List<ShapeElement>();
            // When Ratio is above 1 it is inverted, so the scale factor is never more than 1. This
            // branch scales the first and third arc arguments, the horizontal ones as the right
            // corners' 100 - 2*corner shows; the other branch scales the second and fourth. For
            // example, corner 10 with Ratio 2 gives a factor of 0.5: the top-left arc is 10 by 20,
            // and the top-right arc starts at 100 - 20*0.5 = 90.
            if (Ratio > 1)
            {
                //its too high (wide) so the height must be lengthend
                Ratio = 1 / Ratio;
                // The arcs go top-left, top-right, bottom-right, bottom-left, each starting a
                // quarter turn after the last (180, 270, 0, 90).
                Points.Add(new ShapeArc(0, 0, (int)MyTopLeftCorner * 2 * Ratio, (int)MyTopLeftCorner * 2, 180, 90));
                Points.Add(new ShapeArc(100 - (2 * (int)MyTopRightCorner) * Ratio, 0, (int)MyTopRightCorner * 2 * Ratio, (int)MyTopRightCorner * 2, 270, 90));
                Points.Add(new ShapeArc(100 - (2 * (int)MyBottomRightCorner) * Ratio, 100 - (2 * (int)MyBottomRightCorner), (int)MyBottomRightCorner * 2 * Ratio, (int)MyBottomRightCorner * 2, 0, 90));
                Points.Add(new ShapeArc(0, 100 - (2 * (int)MyBottomLeftCorner), (int)MyBottomLeftCorner * 2 * Ratio, (int)MyBottomLeftCorner * 2, 90, 90));
            }
            else
            {
                // When Ratio is at or below 1, the vertical extents are scaled instead. At exactly
                // 1 every arc's width and height both equal twice the corner value.
                Points.Add(new ShapeArc(0, 0, (int)MyTopLeftCorner * 2, (int)MyTopLeftCorner * 2 * Ratio, 180, 90));
                Points.Add(new ShapeArc(100 - (2 * (int)MyTopRightCorner), 0, (int)MyTopRightCorner * 2, (int)MyTopRightCorner * 2 * Ratio, 270, 90));
                Points.Add(new ShapeArc(100 - (2 * (int)MyBottomRightCorner), 100 - (2 * (int)MyBottomRightCorner * Ratio), (int)MyBottomRightCorner * 2, (int)MyBottomRightCorner * 2 * Ratio, 0, 90));
                Points.Add(new ShapeArc(0, 100 - (2 * (int)MyBottomLeftCorner * Ratio), (int)MyBottomLeftCorner * 2, (int)MyBottomLeftCorner * 2 * Ratio, 90, 90));
            }
            Points.Add(new ShapeClose());
            return Points;
       }
       /// <summary>
       /// At 50 an arc spans 100, so two such corners on one side meet with no straight edge
       /// between them.
       /// </summary>
       [Editable( Min = 0, Max = 50, Help = "~TopLeftCornerHelp")]
       public Percent TopLeftCorner { get { return MyTopLeftCorner; } set { if (MyTopLeftCorner != value) { MyTopLeftCorner = value; GlobalChange.ChangeValue(this, "TopLeftCorner"); } } }
       [Editable( Min = 0, Max = 50, Help = "~TopRightCornerHelp")]
       public Percent TopRightCorner { get { return MyTopRightCorner; } set { if (MyTopRightCorner != value) { MyTopRightCorner = value; GlobalChange.ChangeValue(this, "TopRightCorner"); } } }
       [Editable( Min = 0, Max = 50, Help = "~BottomLeftCornerHelp")]
       public Percent BottomLeftCorner { get { return MyBottomLeftCorner; } set { if (MyBottomLeftCorner != value) { MyBottomLeftCorner = value; GlobalChange.ChangeValue(this, "BottomLeftCorner"); } } }
       [Editable( Min = 0, Max = 50, Help = "~BottomRightCornerHelp")]
       public Percent BottomRightCorner { get { return MyBottomRightCorner; } set { if (MyBottomRightCorner != value) { MyBottomRightCorner = value; GlobalChange.ChangeValue(this, "BottomRightCorner"); } } }
       protected internal override void LoadCustomValues(XmlNode N)
       {
            if(N[ "topleftcorner"]!=null){MyTopLeftCorner=new Percent(Tools.ToInt(N[ "topleftcorner"].Value));}
            if(N[ "toprightcorner"]!=null){MyTopRightCorner=new Percent(Tools.ToInt(N[ "toprightcorner"].Value));}
            if(N[ "bottomleftcorner"]!=null){MyBottomLeftCorner=new Percent(Tools.ToInt(N[ "bottomleftcorner"].Value));}
            if(N[ "bottomrightcorner"]!=null){MyBottomRightCorner=new Percent(Tools.ToInt(N[ "bottomrightcorner"].Value));}
       }

       protected internal override void CopyCustomValues(Shape NewShape)
       {
            // The cast throws InvalidCastException if the source shape is not a RoundBox.
            RoundBox Copy=(RoundBox)NewShape;
            MyTopLeftCorner=Copy.TopLeftCorner;
            MyTopRightCorner=Copy.TopRightCorner;
            MyBottomLeftCorner=Copy.BottomLeftCorner;
            MyBottomRightCorner=Copy.BottomRightCorner;
       }

       protected internal override string SaveCustomValues()
       {
            HCStringBuilder Out=new HCStringBuilder();
			// The value 10 matches the field defaults, so skipping it still reloads the same
			// corner and keeps the XML shorter.
			if((int)MyTopLeftCorner!=10){Out.Append(" topleftcorner=\""+MyTopLeftCorner.ToString()+"\"");}
			if((int)MyTopRightCorner!=10){Out.Append(" toprightcorner=\""+MyTopRightCorner.ToString()+"\"");}
			if((int)MyBottomLeftCorner!=10){Out.Append(" bottomleftcorner=\""+MyBottomLeftCorner.ToString()+"\"");}
			if((int)MyBottomRightCorner!=10){Out.Append(" bottomrightcorner=\""+MyBottomRightCorner.ToString()+"\"");}
            return Out.ToString();
       }
   }
}
