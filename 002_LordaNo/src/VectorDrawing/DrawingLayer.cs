/*
 * Holds one vector layer: an ordered list of shapes sharing one fill and border style, which is
 * loaded from and saved to XML, exported as an SVG path and drawn as an editor preview. Shapes
 * arrive through the XML constructor, Add, AddItem or the copy constructor, and Clean, LightClean
 * and Scale change them in place. Refresh must run after the shapes change. It caches Bounds and
 * rebuilds the normalised element list that GetElements, GetPath and RenderPreview read. The style
 * setters report each real change to GlobalChange under the property name, and Refresh reports
 * "Bounds" on every call after its first.
 */
using LordaNo.CustomValues;
using LordaNo.Animation;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Xml;
using System;
using System.Collections.Generic;

namespace LordaNo.VectorDrawing
{
    public class DrawingLayer : IEditableObject, IUndoItemList, LordaNo.Controls.INestChoose
    {
        /// <summary>
        /// These field defaults match the fallbacks LoadStyle passes and the values ToXml leaves
        /// out, so an attribute missing from the XML and a default left unwritten mean the same
        /// value.
        /// </summary>
        FillTypes MyFillType = FillTypes.Solid;
        string MyName;
        bool MyChosen;
        List<IDrawingShape> MyShapes = new List<IDrawingShape>();
        PeldeLia.HCColor MyColor = IconColors.Blue;
        PeldeLia.HCColor MyBorderColor = IconColors.DarkBlue;
        PeldeLia.HCColor MyGradientColor = IconColors.LightBlue;
        BorderTypes MyBorderType = BorderTypes.None;
        int MyBorderWidth = 1;
        /// <summary>
        /// Cached by Refresh; it stays an empty rectangle until then, and again after a refresh
        /// with no shapes.
        /// </summary>
        HCRectangleD MyBounds = new HCRectangleD(0, 0, 0, 0);
        /// <summary>
        /// Rebuilt by Refresh in a 0 to 100 coordinate space relative to MyBounds; GetElements
        /// hands out this same list, not a copy.
        /// </summary>
        List<ShapeElement> MyElements = new List<ShapeElement>();
        Degrees MyGradientAngle = new Degrees(0);
        bool MyIsClosed = true;
        /// <summary>
        /// Lets Refresh skip the Bounds change notice on its first call only.
        /// </summary>
        bool MyIsFirstRefresh = true;
        Easing MyGradientCenterX = new Easing(0);
        Easing MyGradientCenterY = new Easing(0);

        public DrawingLayer()
        {
        }
        
        /// <summary>
        /// Reads the style attributes, then the layer type and name, then one shape for each Shape
        /// or Lines child node; children with other names are skipped. Bounds and elements stay
        /// empty until Refresh is called.
        /// </summary>
        public DrawingLayer(XmlNode N)
        {
            // MyIsClosed is assigned directly below, skipping the IsClosed setter, so an open
            // layer keeps the border type read here rather than being forced to Solid.
            LoadStyle(N);

            //Load the type
            if (N["type"] != null)
                if (N["type"].Value != "Shape")
                    MyIsClosed = false;

            //Load the name
            if (N["name"] != null)
                MyName = N["name"].Value;

            //Load the shapes
            for (var Child = N.FirstChild; Child != null; Child = Child.NextSibling)
            {
                // A Shape child becomes a DrawingShape and a Lines child a DrawingLines, whatever
                // the layer's own open or closed type is.
                if (Child.Name == "Shape")
                    MyShapes.Add(new DrawingShape(Child));
                else if (Child.Name == "Lines")
                    MyShapes.Add(new DrawingLines(Child));
            }
        }

        /// <summary>
        /// Makes a deep copy: each shape is duplicated, so edits to the copy's shapes leave the
        /// source untouched. Fields are assigned directly, so no GlobalChange notice is sent and
        /// the IsClosed setter's border rule is not applied. Bounds, elements and Chosen are not
        /// carried over; call Refresh on the copy before drawing it.
        /// </summary>
        public DrawingLayer(DrawingLayer NewLayer)
        {
            //Load the shapes            
            for (var I = 0; I < NewLayer.Count; I++)
                Add(NewLayer[I].Duplicate());

            MyName = NewLayer.Name;
            MyColor = NewLayer.Color;
            MyBorderColor = NewLayer.BorderColor;
            MyGradientColor = NewLayer.GradientColor;
            MyBorderWidth = NewLayer.BorderWidth;
            MyFillType = NewLayer.FillType;
            MyBorderType = NewLayer.BorderType;
            MyGradientAngle = NewLayer.GradientAngle;
            MyIsClosed = NewLayer.IsClosed;
            MyGradientCenterX = NewLayer.GradientCenterX;
            MyGradientCenterY = NewLayer.GradientCenterY;
        }


        /// <summary>
        /// Each attribute is optional, and a missing one leaves its field as it was. Colours fall
        /// back to the field defaults when Tools.ToColor cannot read them. An unknown fill or
        /// border type name makes Enum.Parse throw, and the empty catch keeps the previous value;
        /// this Enum.Parse overload is case-sensitive, so the name must match the enum member
        /// exactly.
        /// </summary>
        public void LoadStyle(XmlNode N)
        {
            if (N["color"] != null)
                MyColor = Tools.ToColor(N["color"].Value, IconColors.Blue);

            if (N["bordercolor"] != null)
                MyBorderColor = Tools.ToColor(N["bordercolor"].Value, IconColors.DarkBlue);

            if (N["gradientcolor"] != null)
                MyGradientColor = Tools.ToColor(N["gradientcolor"].Value, IconColors.LightBlue);

            if (N["gradientangle"] != null)
                MyGradientAngle = new Degrees(N["gradientangle"].Value);

            if (N["borderwidth"] != null)
                MyBorderWidth = Tools.ToInt(N["borderwidth"].Value);

            if (N["gradientcenterx"] != null)
                MyGradientCenterX = new Easing(Tools.ToDouble(N["gradientcenterx"].Value));

            if (N["gradientcentery"] != null)
                MyGradientCenterY = new Easing(Tools.ToDouble(N["gradientcentery"].Value));

            if (N["filltype"] != null)
                try
                {
                    MyFillType = (FillTypes)Enum.Parse(typeof(FillTypes), N["filltype"].Value);
                }
                catch { }

            if (N["bordertype"] != null)
                try
                {
                    MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N["bordertype"].Value);
                }
                catch { }            
        }

        /// <summary>
        /// True only when NewLayer has a Solid or None fill and the same fill type, border colour,
        /// border type, border width, fill colour and open or closed state. Gradient colour, angle,
        /// centres and name are not compared; ToSVG and RenderPreview read the gradient fields only
        /// for gradient fills.
        /// </summary>
        public bool MatchStyle(DrawingLayer NewLayer)
        {
            if (NewLayer.FillType != FillTypes.Solid && NewLayer.FillType != FillTypes.None)
                return false;
            if (NewLayer.FillType != FillType || NewLayer.BorderColor != this.BorderColor || NewLayer.BorderType != this.BorderType || NewLayer.BorderWidth != this.BorderWidth || NewLayer.Color != Color || NewLayer.IsClosed != IsClosed)
                return false;
            return true;
        }

        /// <summary>
        /// Compares bounding boxes only, not the exact outlines, so two shapes whose boxes
        /// intersect count as overlapping even if their paths never cross. It stops at the first
        /// intersecting pair and returns false when either layer has no shapes.
        /// </summary>
        public bool Overlap(DrawingLayer NewLayer)
        {
            //see if this new layer intercepts any existing layer
            for (var I = 0; I < NewLayer.Count; I++)
            {
                for (var J = 0; J < MyShapes.Count; J++)
                    if (NewLayer[I].GetBounds().IntersectsWith(MyShapes[J].GetBounds()))
                        return true;
            }
            return false;
        }

        public void Scale(double ScaleX, double ScaleY)
        {
            // The border is scaled by the square root of the area scale, as an SVG transform scales
            // a stroke. For example, scaling by 0.5,0.5 makes a width of 10 into 5; 1,1 keeps it.
            MyBorderWidth = (int)Math.Round(MyBorderWidth * Math.Sqrt(Math.Abs(ScaleX * ScaleY)));
            // Each shape scales its own points; Bounds and elements keep their old values until
            // the next Refresh.
            for (var I = 0; I < MyShapes.Count; I++)
                MyShapes[I].Scale(ScaleX, ScaleY);
        }

        /// <summary>
        /// A plain field: unlike the style properties below, changing the name sends no
        /// GlobalChange notice.
        /// </summary>
        public string Name
        {
            get
            {
                return MyName;
            }
            set
            {
                MyName = value;
            }
        }

        /// <summary>
        /// A closed layer is a filled path and an open layer is bare lines. This setter sends no
        /// GlobalChange notice.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return MyIsClosed;
            }
            set
            {
                MyIsClosed = value;
                // An open layer is never filled, so a Solid border is forced on to keep its lines
                // visible; a later BorderType assignment can still set it back to None.
                if (value == false)
                {
                    MyBorderType = BorderTypes.Solid;
                }
            }
        }

        [Editable (Requires = new string[] { "IsClosed" }, Help="~FillTypeHelp")]
        public FillTypes FillType
        {
            get
            {
                return MyFillType;
            }
            set
            {
                // Comparing first means assigning the same value again sends no change notice;
                // every style setter below follows this pattern.
                if (MyFillType != value)
                {
                    MyFillType = value;
                    GlobalChange.ChangeValue(this, "FillType");
                }
            }
        }
        
        /// <summary>
        /// Read by ToSVG and RenderPreview only for a linear Gradient fill, and both add 90 degrees
        /// before use.
        /// </summary>
        [Editable(RequiresValue = new string[] { "FillType", "Gradient" }, Help = "~GradientAngleHelp")]
        public Degrees GradientAngle
        {
            get
            {
                return MyGradientAngle;
            }
            set
            {
                if (MyGradientAngle != value)
                {
                    MyGradientAngle = value;
                    GlobalChange.ChangeValue(this, "GradientAngle");
                }
            }
        }
        
        /// <summary>
        /// Horizontal offset of the radial gradient's focus, in percent of the box. ToSVG adds 50
        /// to write it as the SVG fx position, so 0 is the middle and -50 the left edge.
        /// </summary>
        [Editable(Min = -50, Max = 50, RequiresValue = new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterXHelp")]
        public Easing GradientCenterX
        {
            get
            {
                return MyGradientCenterX;
            }
            set
            {
                if (MyGradientCenterX != value)
                {
                    MyGradientCenterX = value;
                    GlobalChange.ChangeValue(this, "GradientCenterX");
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of GradientCenterX, written as fy; -50 puts the focus at the top
        /// edge.
        /// </summary>
        [Editable(Min = -50, Max = 50, RequiresValue = new string[] { "FillType", "RadialGradient" }, Help = "~GradientCenterYHelp")]
        public Easing GradientCenterY
        {
            get
            {
                return MyGradientCenterY;
            }
            set
            {
                if (MyGradientCenterY != value)
                {
                    MyGradientCenterY = value;
                    GlobalChange.ChangeValue(this, "GradientCenterY");
                }
            }
        }

        /// <summary>
        /// Fill colour and the first gradient stop; its alpha becomes the SVG fill or stop opacity.
        /// </summary>
        [Editable(AllowAlpha = true, Requires = new string[] {  "IsClosed" }, Help="~ColorHelp")]
        public HCColor Color
        {
            get
            {
                return MyColor;
            }
            set
            {
                if (MyColor != value)
                {
                    MyColor = value;
                    GlobalChange.ChangeValue(this, "Color");
                }
            }
        }
        /// <summary>
        /// True only for a closed layer with a linear or radial gradient; the GradientColor editor
        /// field is tied to it.
        /// </summary>
        public bool IsGradientFill
        {
            get
            {
                return (FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient) && IsClosed;
            }
        }

        /// <summary>
        /// Second gradient stop, placed at 100 percent in both SVG gradient kinds.
        /// </summary>
        [Editable(AllowAlpha = true, Requires = new string[] { "IsGradientFill" }, Help = "~GradientColorHelp")]
        public HCColor GradientColor
        {
            get
            {
                return MyGradientColor;
            }
            set
            {
                if (MyGradientColor != value)
                {
                    MyGradientColor = value;
                    GlobalChange.ChangeValue(this, "GradientColor");
                }
            }
        }
        
        /// <summary>
        /// None drops the stroke in both ToSVG and RenderPreview, while Dotted and Dashed also add
        /// a dash pattern in the SVG.
        /// </summary>
        [Editable(Help="~BorderTypeHelp")]
        public BorderTypes BorderType
        {
            get
            {
                return MyBorderType;
            }
            set
            {
                if (MyBorderType != value)
                {
                    MyBorderType = value;
                    GlobalChange.ChangeValue(this, "BorderType");
                }
            }
        }

        [Editable(AllowAlpha = true, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
        public HCColor BorderColor
        {
            get
            {
                return MyBorderColor;
            }
            set
            {
                if (MyBorderColor != value)
                {
                    MyBorderColor = value;
                    GlobalChange.ChangeValue(this, "BorderColor");
                }
            }
        }
        
        /// <summary>
        /// Stroke width in drawing units, changed by Scale. ToSVG writes it unchanged, while
        /// RenderPreview maps it to 1 to 3 pixels.
        /// </summary>
        [Editable(Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
        public int BorderWidth
        {
            get
            {
                return MyBorderWidth;
            }
            set
            {
                if (MyBorderWidth != value)
                {
                    MyBorderWidth = value;
                    GlobalChange.ChangeValue(this, "BorderWidth");
                }
            }
        }

        /// <summary>
        /// Returns the box cached by the last Refresh; it is not recomputed here.
        /// </summary>
        public HCRectangleD Bounds
        {
            get
            {
                return MyBounds;
            }
        }

        /// <summary>
        /// Builds the union of the shapes' boxes, starting from the first shape's box. It grows
        /// right and down by extending width and height, and left and up by moving X or Y and
        /// adding the difference to the size, so the far edge stays put. For example, a box at X 0
        /// with width 10 merged with one starting at X -5 becomes X -5 with width 15, still ending
        /// at 10. Shapes after the first that have no segments are skipped.
        /// </summary>
        HCRectangleD GetBounds()
        {
            var Out = new HCRectangleD();

            if (MyShapes.Count > 0) Out = MyShapes[0].GetBounds();
            for (var I = 1; I < MyShapes.Count; I++)
                if (MyShapes[I].Count > 0)
                {
                    var OtherBox = MyShapes[I].GetBounds();
                    if (OtherBox.Right > Out.Right) Out.Width += (OtherBox.Right - Out.Right);
                    if (OtherBox.Bottom > Out.Bottom) Out.Height += (OtherBox.Bottom - Out.Bottom);
                    if (OtherBox.Left < Out.Left)
                    {
                        Out.Width += (Out.Left - OtherBox.Left);
                        Out.X = OtherBox.Left;
                    }
                    if (OtherBox.Top < Out.Top)
                    {
                        Out.Height += (Out.Top - OtherBox.Top);
                        Out.Y = OtherBox.Top;
                    }
                }
            // A zero size is raised to 1 so that Refresh can divide by it.
            if (Out.Width == 0) Out.Width = 1;
            if (Out.Height == 0) Out.Height = 1;
            return Out;
        }

        public DrawingLayer Duplicate()
        {
            return new DrawingLayer(this);
        }

        /// <summary>
        /// Equality check: same shape count, name and every style field, then each shape matched by
        /// index. The same shapes in another order therefore do not match. Bounds, elements and
        /// Chosen are ignored.
        /// </summary>
        public bool Match(DrawingLayer NewData)
        {
            //Match the shape count
            if (MyShapes.Count != NewData.Count)
                return false;

            //Match the name
            if (Name != NewData.Name)
                return false;

            //Match the style
            if (NewData.Color != Color || NewData.BorderColor != BorderColor || NewData.GradientColor != GradientColor || NewData.BorderWidth != BorderWidth || NewData.FillType != FillType || NewData.BorderType != BorderType || NewData.GradientCenterX != GradientCenterX || NewData.GradientCenterY != GradientCenterY || NewData.GradientAngle != GradientAngle || NewData.IsClosed != IsClosed)
                return false;

            //Compare the shapes
            for (var I = 0; I < MyShapes.Count; I++)
                if (!MyShapes[I].Match(NewData[I]))
                    return false;
            return true;
        }

        public int Count
        {
            get
            {
                return MyShapes.Count;
            }
        }

        /// <summary>
        /// Total number of segments over all shapes, whereas Count counts shapes.
        /// </summary>
        public int CountLines
        {
            get
            {
                var Out = 0;
                for (var I = 0; I < MyShapes.Count; I++)
                    Out += MyShapes[I].Count;
                return Out;
            }
        }
        
        /// <summary>
        /// Added or removed shapes show up in Bounds and elements only after the next Refresh.
        /// </summary>
        public void Add(IDrawingShape NewShape)
        {
            MyShapes.Add(NewShape);
        }

        public void Remove(int Index)
        {
            MyShapes.RemoveAt(Index);
        }
        
        /// <summary>
        /// A read-only indexer, but the returned shape is the stored instance, so changing it
        /// changes the layer.
        /// </summary>
        public IDrawingShape this[int Index]
        {
            get
            {
                return MyShapes[Index];
            }
        }

        /// <summary>
        /// Walks backwards so that removing an emptied shape does not shift the shapes not yet
        /// visited. Any shape that Clean leaves with no segments is dropped.
        /// </summary>
        public void Clean()
        {
            //Clean each shape
            IDrawingShape Shape = null;
            for (var I = MyShapes.Count - 1; I >= 0; I--)
            {
                Shape = MyShapes[I];
                Shape.Clean();

                if (Shape.Count == 0)
                    MyShapes.RemoveAt(I);
            }
        }

        /// <summary>
        /// Uses the same backward walk as Clean but passes Quality to each shape's lighter cleanup;
        /// Bounds are not refreshed here.
        /// </summary>
        public void LightClean(int Quality)
        {
            //Light clean, to optimize vector data
            IDrawingShape Shape = null;
            for (var I = MyShapes.Count - 1; I >= 0; I--)
            {
                Shape = MyShapes[I];
                Shape.LightClean(Quality);

                if (Shape.Count == 0)
                    MyShapes.RemoveAt(I);
            }
        }

        /// <summary>
        /// Rebuilds the cached box and the element list. Every coordinate is mapped so that the
        /// layer box spans 0 to 100 on both axes, whatever its real size. GetPath later maps that
        /// range onto any target rectangle.
        /// </summary>
        public void Refresh()
        {
            //Refresh the bounding box
            if (MyShapes.Count == 0)
                MyBounds = new HCRectangleD();
            else
                MyBounds = GetBounds();

            //Refresh the elements
            MyElements.Clear();
            if (MyShapes.Count > 0)
            {
                IDrawingShape Shape = null;
                DrawingLine Line = null;
                var ArcBox = new HCRectangleD();

                //Convert our drawing shapes to animation shapes
                var ScaleX = 100 / MyBounds.Width;
                // GetBounds never returns a zero size, so these divisions are defined. For
                // example, a box starting at X 10 with width 50 gives ScaleX 2, and a point at X
                // 35 becomes (35 - 10) * 2 = 50, the middle.
                var ScaleY = 100 / MyBounds.Height;
                for (var I = 0; I < MyShapes.Count; I++)
                {
                    Shape = MyShapes[I];
                    // Each open shape after the first is preceded by a ShapeOpen element; the
                    // first shape and closed shapes get none.
                    if (I > 0)
                        if (Shape.IsClosed == false)
                            MyElements.Add(new ShapeOpen());

                    for (var J = 0; J < Shape.Count; J++)
                    {
                        // A segment with Adjust 0 is a straight line; any other value is emitted
                        // as an arc, built from its arc bounds and angles.
                        Line = Shape[J];
                        
                        //Get a line or arc
                        if (Line.Adjust == 0)
                            MyElements.Add(new ShapeLine((Line.A.X - MyBounds.Left) * ScaleX,
                                    (Line.A.Y - MyBounds.Top) * ScaleY,
                                    (Line.B.X - MyBounds.Left) * ScaleX,
                                    (Line.B.Y - MyBounds.Top) * ScaleY));
                        else
                        {
                            // The arc box corner is shifted and scaled like a line point, while
                            // its width and height are sizes and are only scaled.
                            ArcBox = Line.GetArcBounds();
                            MyElements.Add(new ShapeArc((ArcBox.Left - MyBounds.Left) * ScaleX,
                                (ArcBox.Top - MyBounds.Top) * ScaleY,
                                ArcBox.Width * ScaleX,
                                ArcBox.Height * ScaleY,
                                Line.GetStartAngle(),
                                Line.GetSweepAngle()));
                        }
                    }


                    //If this is a closed shape, then close of the path
                    if (Shape.IsClosed)
                        MyElements.Add(new ShapeClose());

                }
            }

            // The first Refresh sends no notice; every later one reports a Bounds change.
            if (MyIsFirstRefresh == false)
                GlobalChange.ChangeValue(this, "Bounds");
            else
                MyIsFirstRefresh = false;
        }

        /// <summary>
        /// Writes an optional gradient definition and one path element. Left and Top are subtracted
        /// from every coordinate. Index names the gradient Gradient plus Index, so each layer in
        /// one SVG document needs its own Index for its fill reference to resolve.
        /// </summary>
        public string ToSVG(int Left, int Top, int Index)
        {
            //Build the SVG string for the layer
            var Out = new HCStringBuilder();
            // The defs block is opened for either gradient type even on an open layer, which then
            // gets an empty block and no fill.
            if (FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient)
            {
                //Declare the gradient
                Out.Append("<defs>\r\n");

                if (IsClosed && FillType == FillTypes.Gradient)
                {
                    //Create string value for gradient (rotates clockwise 90deg to make Standard "Forward" angle of 0deg)
                    double AngleRadians = (Math.PI / 180) * (double)(GradientAngle + 90);
                    // Worked example for angle 0: the radians are pi/2, giving x1 50, y1 100, x2
                    // 50 and y2 0 after the int casts truncate toward zero. The gradient is
                    // written from the second point to the first, so Color sits at the top and
                    // GradientColor at the bottom.
                    int x1 = 50 + (int)(50.0 * Math.Cos(AngleRadians));
                    int y1 = 50 + (int)(50.0 * Math.Sin(AngleRadians));
                    int x2 = 50 + (int)(50.0 * Math.Cos(AngleRadians + Math.PI));
                    int y2 = 50 + (int)(50.0 * Math.Sin(AngleRadians + Math.PI));

                    // Each stop's alpha goes separately into stop-opacity as A / 255, so 255 gives
                    // 1 and 0 gives 0.
                    Out.Append("<linearGradient id=\"Gradient" + Index + "\" x1=\"" + x2 + "%\" y1=\"" + y2 + "%\" x2=\"" + x1 + "%\" y2=\"" + y1 + "%\" >" + "<stop offset=\"0%\" style=\"stop-color:" + Tools.FromSolidColor(Color) + ";stop-opacity:" + Tools.ToMoney(((double)Color.A) / 255.0) + ";\"/>" + "<stop offset=\"100%\" style=\"stop-color:" + Tools.FromSolidColor(GradientColor) + ";stop-opacity:" + Tools.ToMoney(((double)GradientColor.A) / 255.0) + ";\"/>" + "</linearGradient>\r\n");
                }
                else if (IsClosed && FillType == FillTypes.RadialGradient)
                {
                    // The square root of 5000 is about 70.7 and truncates to 70, roughly the
                    // distance from the centre to a corner of a 100 by 100 box, so the gradient
                    // reaches close to the corners.
                    int CircleSize = (int)Math.Sqrt(50 * 100);
                    Out.Append("<radialGradient id=\"Gradient" + Index + "\" cx=\"50%\" cy=\"50%\" r=\"" + CircleSize + "%\" fx=\"" + Tools.ToDoubleOrInt((double)GradientCenterX + 50) + "%\" fy=\"" + Tools.ToDoubleOrInt((double)GradientCenterY + 50) + "%\">" + "<stop offset=\"0%\" style=\"stop-color:" + Tools.FromSolidColor(Color) + ";stop-opacity:" + Tools.ToMoney(((double)Color.A) / 255.0) + ";\"/>" + "<stop offset=\"100%\" style=\"stop-color:" + Tools.FromSolidColor(GradientColor) + ";stop-opacity:" + Tools.ToMoney(((double)GradientColor.A) / 255.0) + ";\"/>" + "</radialGradient>\r\n");
                    
                }

                Out.Append("</defs>\r\n");
            }

            //Create the path data
            Out.Append("<path id=\"" + Tools.AttEncode(Name) + "\" d=\"");
            // All shapes share one d attribute, so the layer is a single path with each shape as a
            // subpath.
            for (var I = 0; I < MyShapes.Count; I++)
                Out.Append(GetSVGPathData(Left, Top, MyShapes[I]));  
            Out.Append("\"");

            //Add in the styles
            if (IsClosed && FillType != FillTypes.None)
            {
                // With evenodd, a shape nested inside another shape of the same layer cuts a hole
                // instead of filling over it.
                Out.Append(" fill-rule=\"evenodd\"");
                if (FillType == FillTypes.Gradient || FillType == FillTypes.RadialGradient)
                    Out.Append(" fill=\"url(#Gradient" + Index + ")\"");
                else
                {
                    Out.Append(" fill=\"" + Tools.FromSolidColor(Color) + "\"");
                    Out.Append(" fill-opacity=\"" + Tools.ToMoney(((double)Color.A) / 255.0) + "\"");
                }
            }
            else
                Out.Append(" fill=\"none\"");

            //Add in the border type
            if (BorderType != BorderTypes.None)
            {
                Out.Append(" stroke=\"" + Tools.FromSolidColor(BorderColor) + "\"");
                Out.Append(" stroke-opacity=\"" + Tools.ToMoney(((double)BorderColor.A) / 255.0) + "\"");
                Out.Append(" stroke-width=\"" + ToDoubleString(BorderWidth) + "\"");
                // Dotted uses dashes and gaps equal to the width and Dashed twice the width; for
                // width 3 that is 3-unit and 6-unit dashes and gaps.
                if (BorderType == BorderTypes.Dotted)
                    Out.Append(" stroke-dasharray=\"" + ToDoubleString(BorderWidth) + " " + ToDoubleString(BorderWidth) + "\"");
                if (BorderType == BorderTypes.Dashed)
                    Out.Append(" stroke-dasharray=\"" + ToDoubleString(BorderWidth * 2) + " " + ToDoubleString(BorderWidth * 2) + "\"");
            }
            else
                Out.Append(" stroke=\"none\"");

            //Close
            Out.Append(" />\r\n");

            //Return the result
            return Out.ToString();
        }

        string GetSVGPathData(int Left, int Top, IDrawingShape Shape)
        {
            //Loop through each line
            var LastPos = new HCPointD(-1, -1);
            var Out = new HCStringBuilder();
            for (var J = 0; J < Shape.Count; J++)
            {
                // For a straight line, the end point is written as a V, H or full L command
                // depending on which coordinate matches LastPos.
                var Line = Shape[J];

                //If a regular line, then add the lines up!
                if (Line.Adjust == 0)
                {
                    //Move there
                    if (Tools.ToDoubleOrInt(Line.A.X) != Tools.ToDoubleOrInt(LastPos.X) || Tools.ToDoubleOrInt(Line.A.Y) != Tools.ToDoubleOrInt(LastPos.Y))
                        if (LastPos.X == -1 && LastPos.Y == -1)
                            Out.Append(" M" + Tools.ToDoubleOrInt(Line.A.X - Left) + "," + Tools.ToDoubleOrInt(Line.A.Y - Top));
                        else
                            Out.Append(" L" + Tools.ToDoubleOrInt(Line.A.X - Left) + "," + Tools.ToDoubleOrInt(Line.A.Y - Top));

                    //Line there
                    if (Tools.ToDoubleOrInt(Line.B.X) == Tools.ToDoubleOrInt(LastPos.X))
                        Out.Append(" V" + Tools.ToDoubleOrInt(Line.B.Y - Top));
                    else if (Tools.ToDoubleOrInt(Line.B.Y) == Tools.ToDoubleOrInt(LastPos.Y))
                        Out.Append(" H" + Tools.ToDoubleOrInt(Line.B.X - Left));
                    else
                        Out.Append(" L" + Tools.ToDoubleOrInt(Line.B.X - Left) + "," + Tools.ToDoubleOrInt(Line.B.Y - Top));

                    // The position is kept in drawing units; Left and Top are subtracted only when
                    // text is written.
                    LastPos = new HCPointD(Line.B.X, Line.B.Y);
                }
                else
                {
                    //Then adding an arc
                    var Box = Line.GetArcBounds();
                    if (Bounds.Width <= 0 && Bounds.Height <= 0)
                        continue;

                    //Find the bounding box of that line
                    var StartAngle = Line.GetStartAngle() * (Math.PI / 180);
                    // Angles are stored in degrees and converted to radians for the trigonometry
                    // below.
                    var SweepAngle = Line.GetSweepAngle() * (Math.PI / 180);

                    //Find the Points
                    var x1 = Box.Left + Box.Width * 0.5 + Box.Width * 0.5 * Math.Cos(StartAngle);
                    var y1 = Box.Top + Box.Height * 0.5 + Box.Height * 0.5 * Math.Sin(StartAngle);
                    // Both points lie on the ellipse inscribed in Box, whose centre is the box
                    // middle and whose radii are half its width and height; the end point sits at
                    // start plus sweep.
                    var x2 = Box.Left + Box.Width * 0.5 + Box.Width * 0.5 * Math.Cos(StartAngle + SweepAngle);
                    // The arc written below has radii of half the box size and no rotation. Its
                    // large-arc flag is set when the sweep is at least pi in either direction, and
                    // its sweep flag is set for a non-negative sweep. For example, a 270-degree
                    // sweep writes 1 1 and a -90-degree sweep writes 0 0.
                    var y2 = Box.Top + Box.Height * 0.5 + Box.Height * 0.5 * Math.Sin(StartAngle + SweepAngle);

                    //Move there
                    if (Tools.ToDoubleOrInt(x1) != Tools.ToDoubleOrInt(LastPos.X) || Tools.ToDoubleOrInt(y1) != Tools.ToDoubleOrInt(LastPos.Y))
                        if (LastPos.X == -1 && LastPos.Y == -1)
                            Out.Append(" M" + Tools.ToDoubleOrInt(x1 - Left) + "," + Tools.ToDoubleOrInt(y1 - Top));
                        else
                            Out.Append(" L" + Tools.ToDoubleOrInt(x1 - Left) + "," + Tools.ToDoubleOrInt(y1 - Top));

                    //Start Arc
                    Out.Append(" A" + Tools.ToDoubleOrInt(Box.Width * 0.5) + "," + Tools.ToDoubleOrInt(Box.Height * 0.5) + " 0");

                    //Is it big or small?
                    if (SweepAngle >= Math.PI || SweepAngle <= -Math.PI)
                        Out.Append(" 1");
                    else
                        Out.Append(" 0");

                    //Set to Clockwise or Counter
                    if (SweepAngle < 0)
                        Out.Append(" 0");
                    else
                        Out.Append(" 1");

                    //And to where
                    Out.Append(" " + Tools.ToDoubleOrInt(x2 - Left) + "," + Tools.ToDoubleOrInt(y2 - Top));
                    // The arc's end becomes the position that the next segment is compared
                    // against.
                    LastPos = new HCPointD(x2, y2);
                }
            }

            //Close the shape
            if (IsClosed)
                if (LastPos.X != -1 || LastPos.Y != -1)
                    Out.Append(" Z");

            //Return the result
            return Out.ToString();
        }

        /// <summary>
        /// Removes every ".00" from ToMoney's text, so a whole width written with two zero decimals
        /// prints bare.
        /// </summary>
        static string ToDoubleString(double Value)
        {
            return Tools.ToMoney(Value).Replace(".00", string.Empty);
        }

        /// <summary>
        /// Writes a Layer element whose attributes match what the XmlNode constructor and LoadStyle
        /// read. Only values that differ from the field defaults are written, and fill and gradient
        /// attributes only for closed layers, so an open layer reloads with default fill settings.
        /// Each shape then appends its own XML inside the element.
        /// </summary>
        public string ToXml()
        {
            //Convert a Layer to XML for saving
            var Out = new HCStringBuilder();
            Out.Append("\t\t<Layer name=\"" + Tools.AttEncode(Name) + "\"");

            //Write in the type
            if (IsClosed)
                Out.Append(" type=\"Shape\"");
            else
                Out.Append(" type=\"Lines\"");

            //Write in the styles
            if (IsClosed)
            {
                if (FillType != FillTypes.Solid || !IsClosed)
                    Out.Append(" filltype=\"" + FillType.ToString() + "\"");
                if (Color != IconColors.Blue)
                    Out.Append(" color=\"" + Tools.FromColor(Color) + "\"");
                if (GradientColor != IconColors.LightBlue)
                    Out.Append(" gradientcolor=\"" + Tools.FromColor(GradientColor) + "\"");

                if ((double)MyGradientAngle != 0)
                    Out.Append(" gradientangle=\"" + MyGradientAngle.ToString() + "\"");

                if ((double)MyGradientCenterX != 0)
                    Out.Append(" gradientcenterx=\"" + Tools.ToDoubleOrInt(MyGradientCenterX.Value) + "\"");

                if ((double)MyGradientCenterY != 0)
                    Out.Append(" gradientcentery=\"" + Tools.ToDoubleOrInt(MyGradientCenterY.Value) + "\"");


            }

            //Border style
            if (BorderColor != IconColors.DarkBlue)
                Out.Append(" bordercolor=\"" + Tools.FromColor(BorderColor) + "\"");
            if (BorderType != BorderTypes.None)
                Out.Append(" bordertype=\"" + BorderType.ToString() + "\"");
            if (BorderWidth != 1)
                Out.Append(" borderwidth=\"" + BorderWidth.ToString() + "\"");

            //And close
            Out.Append(">\r\n");

            //Now go and save all shapes
            for (var I = 0; I < MyShapes.Count; I++)
                Out.Append(MyShapes[I].ToXml());

            //Close
            Out.Append("\t\t</Layer>\r\n");
            return Out.ToString();
        }
    
        public override string ToString()
        {
            return "DrawingLayer[" + MyShapes.Count + " Shapes]";
        }

        /// <summary>
        /// Returns the cached list itself, which is empty until Refresh has run with at least one
        /// shape.
        /// </summary>
        public List<ShapeElement> GetElements()
        {
            return MyElements;
        }

        /// <summary>
        /// Turns the 0 to 100 element list into a path fitted to Box. X maps to Box.Left + X / 100
        /// * Box.Width, so 50 in a box at 10 with width 40 lands at 30. Arcs are drawn as chains of
        /// straight lines.
        /// </summary>
        public HCPath GetPath(HCRectangle Box)
        {
            //Get a portion of the points, and put them into a rectangle
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width, Box.Height);
            var Elements = GetElements();
            var Path = new HCPath();

            //Plot the path
            ShapeLine Line;
            ShapeArc Arc;
            for (var I = 0; I < Elements.Count; I++)
            {
                var Type = Elements[I].Type;
                switch (Type)
                {
                    case ShapeElementTypes.Start:
                        Path.StartFigure();
                        break;
                    case ShapeElementTypes.Line:
                        Line = (ShapeLine)Elements[I];
                        Path.AddLine(Box.Left + (float)(Line.X1 / 100.0 * Box.Width), Box.Top + (float)(Line.Y1 / 100.0 * Box.Height), Box.Left + (float)(Line.X2 / 100.0 * Box.Width), Box.Top + (float)(Line.Y2 / 100.0 * Box.Height));
                        break;
                    case ShapeElementTypes.Arc:
                        Arc = (ShapeArc)Elements[I];
                        var ArcBox = new HCRectangleD(Box.Left + (float)(Arc.Left / 100.0 * Box.Width), Box.Top + (float)(Arc.Top / 100.0 * Box.Height), (float)(Arc.Width / 100.0 * Box.Width), (float)(Arc.Height / 100.0 * Box.Height));
                        var StartAngle = Arc.StartAngle * (Math.PI / 180);
                        var SweepAngle = Arc.SweepAngle * (Math.PI / 180);
                        double LastX;
                        double LastY;
                        double X;
                        double Y;
                        // Arcs are stepped in 0.1 radian increments, about 5.7 degrees, and each
                        // new point is joined to the previous one by a line.
                        var ArcStep = 0.1F;

                        //Add in lines
                        X = ArcBox.Left + ArcBox.Width * 0.5 + ArcBox.Width * 0.5 * Math.Cos(StartAngle);
                        Y = ArcBox.Top + ArcBox.Height * 0.5 + ArcBox.Height * 0.5 * Math.Sin(StartAngle);

                        // A negative sweep steps the angle downward and a positive one upward,
                        // each loop stopping before it passes start plus sweep.
                        if (SweepAngle < 0)
                        {
                            for (var A = (float)StartAngle - ArcStep; A > StartAngle + SweepAngle; A -= ArcStep)
                            {
                                LastX = X;
                                LastY = Y;
                                X = ArcBox.Left + ArcBox.Width * 0.5 + ArcBox.Width * 0.5 * Math.Cos(A);
                                Y = ArcBox.Top + ArcBox.Height * 0.5 + ArcBox.Height * 0.5 * Math.Sin(A);
                                Path.AddLine((float)LastX, (float)LastY, (float)X, (float)Y);
                            }
                        }
                        else
                        {
                            X = ArcBox.Left + ArcBox.Width * 0.5 + ArcBox.Width * 0.5 * Math.Cos(StartAngle);
                            Y = ArcBox.Top + ArcBox.Height * 0.5 + ArcBox.Height * 0.5 * Math.Sin(StartAngle);
                            for (var A = (float)StartAngle + ArcStep; A < StartAngle + SweepAngle; A += ArcStep)
                            {
                                LastX = X;
                                LastY = Y;
                                X = ArcBox.Left + ArcBox.Width * 0.5 + ArcBox.Width * 0.5 * Math.Cos(A);
                                Y = ArcBox.Top + ArcBox.Height * 0.5 + ArcBox.Height * 0.5 * Math.Sin(A);
                                Path.AddLine((float)LastX, (float)LastY, (float)X, (float)Y);
                            }
                        }
                        break;

                    case ShapeElementTypes.Close:
                        Path.CloseFigure();
                        break;
                }
            }

            //Return the result
            return Path;
        }
        
        /// <summary>
        /// A layer has no editor image.
        /// </summary>
        public HCImage GetEditorImage()
        {
            return null;
        }

        /// <summary>
        /// The editor name is the type name prefixed with a tilde, the same form as the Help keys
        /// on the properties.
        /// </summary>
        public LangText GetEditorName()
        {
            return new LangText("~" + GetType().Name);
        }

        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Draws a square icon of the layer at the left of Box, Box.Height minus 2 on each side,
        /// and the name to its right. A ScriptId, when given, is added on a second line in quotes.
        /// GetPath reads the elements, so Refresh must have run for the icon to show anything.
        /// </summary>
        public void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, PeldeLia.HCBrush TextBrush, object State)
        {
            //Render a preview of the drawing path
            if (String.IsNullOrEmpty(ScriptId) == false)
                Name = Name + "\r\n\"" + ScriptId + "\"";

            //Create the path
            var CanvasBox = new HCRectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2);
            HCPath Path = null;

            //Draw the shadow
            if (IsClosed)
            {
                // A closed layer first gets a shadow: the same path filled with the shadow brush,
                // two pixels further right and down than the real drawing, which is then built at
                // +1,+1.
                Path = GetPath(CanvasBox);
                Canvas.FillPath(ArtColors.ShadowBrush, Path);
                CanvasBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            }
            else
                CanvasBox = new HCRectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);

            //And switch to the real drawing path
            Path = GetPath(CanvasBox);

            //Draw the fill?
            if (IsClosed && FillType != FillTypes.None)
            {
                PeldeLia.HCBrush FillBrush = null;
                // Solid uses a plain brush and RadialGradient uses the centre offsets. Every other
                // fill type reaching here gets a linear gradient turned by 90 plus the angle, the
                // same offset ToSVG adds. The gradient box is one pixel larger than the icon in
                // each direction.
                if (FillType == FillTypes.Solid)
                    FillBrush = new PeldeLia.HCBrush(Color);
                else if (FillType == FillTypes.RadialGradient)
                    FillBrush = Art.CreateRadialGradient(new HCRectangle(CanvasBox.Left, CanvasBox.Top, CanvasBox.Width + 1, CanvasBox.Height + 1), Color, GradientColor, GradientCenterX.Value, GradientCenterY.Value);
                else
                    FillBrush = new PeldeLia.HCBrush(new HCRectangle(CanvasBox.Left, CanvasBox.Top, CanvasBox.Width + 1, CanvasBox.Height + 1), Color, GradientColor, 90 + (float)(double)GradientAngle);


                Canvas.FillPath(FillBrush, Path);
                // Each call makes its own brush and pen, so both are disposed as soon as they have
                // drawn.
                FillBrush.Dispose();
            }

            //Draw the stroke?
            if (BorderType != BorderTypes.None)
            {
                //Scale the border width down a bit, but don't go overboard
                int NewBorderWidth = 0;
                // The preview icon is small, so widths 1 to 3 draw at 1 pixel, 4 to 7 at 2, and
                // any other width at 3.
                if (BorderWidth > 0 && BorderWidth < 4)
                    NewBorderWidth = 1;
                else if (BorderWidth >= 4 && BorderWidth < 8)
                    NewBorderWidth = 2;
                else
                    NewBorderWidth = 3;
                var Pen = new PeldeLia.HCPen(BorderColor, NewBorderWidth);
                Pen.LineJoin = LineJoin.Round;
                Pen.MiterLimit = 1;
                Pen.DashStyle = BorderType;
                Canvas.DrawPath(Pen, Path);
                Pen.Dispose();
            }

            //Draw the text
            if (Name != null)
                Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new HCRectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }
        
        /// <summary>
        /// Inserts at Index without a Refresh. An item that is not an IDrawingShape makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            MyShapes.Insert(Index, (IDrawingShape)NewItem);
        }

        /// <summary>
        /// List.Remove drops the first item equal to this shape and does nothing when none is
        /// found.
        /// </summary>
        public void RemoveItem(object NewItem)
        {
            MyShapes.Remove((IDrawingShape)NewItem);
        }

        /// <summary>
        /// A layer reports no parent, and assignments to ParentItem are ignored.
        /// </summary>
        public object ParentItem
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public bool AllowMultiChoose
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A selection flag kept only in memory: neither ToXml nor the copy constructor carries it.
        /// </summary>
        public bool Chosen
        {
            get
            {
                return MyChosen;
            }
            set
            {
                MyChosen = value;
            }
        }

    }
}
