/*
 * A library item whose shapes all come from one DrawingData object in the MyData field, with every
 * per-index query (elements, colours, border, gradient, fill, bounds) answered by the entry
 * MyData[Index]. That field is filled in one of three ways: from a "Data" XML child when loading,
 * by duplicating another Drawing's data when copying, or through the DrawingData setter, which
 * also raises change notices. Saving picks SVG or an XML wrapper by file extension. Rendering
 * rasterises the item through PNGRender, with the Library passed in as the state object.
 */
using System;
using System.Collections.Generic;
using LordaNo;
using LordaNo.Controls;
using LordaNo.CustomValues;
using LordaNo.Utilities;
using LordaNo.VectorDrawing;
using PeldeLia;
using PeldeLia.Utilities;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
  [Editable]
	public class Drawing : Shapes, IPropertyPreview
	{
		#region Class Variables
    /// <summary>
    /// May be null; DefaultSize, SaveSVG, SaveHippo and SaveCustomContent check for that before
    /// using it.
    /// </summary>
    DrawingData MyData;
		#endregion

    #region Constructors
    public Drawing() : base()
    {
    }
    public Drawing(XmlNode N) : base(N)
    {
    }
    public Drawing(Shapes NewDrawing) : base(NewDrawing)
    {
    }
    #endregion

    #region ILibraryItem Members
    public override LibraryItemTypes Type
    {
      get { return LibraryItemTypes.Drawing; }
    }

    public override ILibraryItem Duplicate()
    {
      return new Drawing(this);
    }

    public override HCSize DefaultSize
    {
      get 
      {
        // With no data this falls back to 100×100; otherwise it uses the width and height of the
        // whole drawing's bounds.
        if(MyData == null) 
          return new HCSize(100, 100);
        HCRectangle R = MyData.GetBounds();
        return new HCSize(R.Width, R.Height);
      }
    }

    public override HCImage GetEditorImage()
    {
      return ImageManager.Get("Drawing");
    }

    #endregion
 
    #region Public Methods
    /// <summary>
    /// Ratio is ignored, and the elements come straight from the indexed DrawingData entry.
    /// </summary>
    public override List<ShapeElement> GetElements(int Index, double Ratio)
    {
      return MyData[Index].GetElements();
    }

    public override bool IsClosed(int Index)
    {
      return MyData[Index].IsClosed;
    }

    public override bool IsEmpty(int Index)
    {
      return(MyData[Index].Count == 0);
    }

    public override HCColor BorderColor(int Index)
    {
      return MyData[Index].BorderColor;
    }

    public override HCColor GradientColor(int Index)
    {
      return MyData[Index].GradientColor;
    }

    public override HCColor Color(int Index)
    {
      return MyData[Index].Color;
    }

    public override BorderTypes BorderType(int Index)
    {
      return MyData[Index].BorderType;
    }

    public override int BorderWidth(int Index)
    {
      return MyData[Index].BorderWidth;
    }

    public override Degrees GradientAngle(int Index)
    {
      return MyData[Index].GradientAngle;
    }

    public override Easing GradientCenterX(int Index)
    {
      return MyData[Index].GradientCenterX;
    }

    public override Easing GradientCenterY(int Index)
    {
      return MyData[Index].GradientCenterY;
    }

    public override FillTypes FillType(int Index)
    {
      return MyData[Index].FillType;
    }

    public override HCRectangle Bounds(int Index)
    {
      HCRectangleD B = MyData[Index].Bounds;
      // Each double is cast to int, which truncates toward zero, so a Left of 3.7 becomes 3 and
      // -2.5 becomes -2.
      return new HCRectangle((int)B.Left, (int)B.Top, (int)B.Width, (int)B.Height);
    }

    public override HCRectangle AllBounds
    {
      get { return MyData.GetBounds(); }
    }

    #endregion

    #region Properties
    public DrawingData DrawingData
    {
      get { return MyData; }
      set 
      { 
        // Notices are raised only when a different object is assigned, and Size is notified too
        // because it is computed from the data's bounds.
        if(MyData != value) 
        {
          MyData = value;
          GlobalChange.ChangeValue(this, "DrawingData");
          GlobalChange.ChangeValue(this, "Size");
        }
      }
    }

    [Editable(ReadOnly = true, Help="~SizeHelp")]
    public PixelSize Size
    {
      get 
      {
        HCRectangle R = MyData.GetBounds();
        return new PixelSize(R.Width, R.Height);
      }
    }

    public override int Count
    {
      get 
      {
        return MyData.Count;
      }
    }
    #endregion

    #region Saving Methods
    public void Save(string Filename)
    {
			// The extension check is case-insensitive, so "a.SVG" saves as SVG, and any other name
			// gets the XML form.
			if(Tools.StringToLower(Filename).EndsWith(".svg"))
				SaveSVG(Filename);
			else
				SaveHippo(Filename);
    }

    void SaveSVG(string Filename)
    {
      if(MyData != null)
        MyData.SaveSVG(Filename);
    }

    void SaveHippo(string Filename)
    {
      if(MyData != null)
      {
        HCStringBuilder SB = new HCStringBuilder();
        // Wraps the data's XML in a Drawing root element, with each tag ending in CRLF.
        SB.Append("<Drawing>\r\n");
        SB.Append(MyData.ToXml());
        SB.Append("</Drawing>\r\n");
        HCIO.Save(Filename, SB.ToString());
      }
    }

		protected internal override void LoadCustomValues(XmlNode N)
		{
			// Only the first child named Data is read, and finding it returns early, so
			// base.LoadCustomValues runs only when there is no Data child.
			for(XmlNode Child = N.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if(Child.Name == "Data")
				{
					MyData = new DrawingData(Child);
					return;
				}
			}
			base.LoadCustomValues(N);
		}

    protected internal override void CopyCustomValues(Shapes NewShape)
    {
      // The cast needs the source to be a Drawing, and this item takes its own Duplicate() of the
      // data rather than the same reference.
      Drawing SD = (Drawing)NewShape;
      if(SD.DrawingData == null)
        MyData = null;
      else
        MyData = SD.DrawingData.Duplicate();
      base.CopyCustomValues(NewShape);
    }

    protected internal override string SaveCustomContent()
		{
      if(MyData != null) 
        return MyData.ToXml();
      else
        return null;
		}
		#endregion

		#region Rendering
    public override void RenderPreview(HCGraphics Canvas, HCRectangle Box, string Name, string ScriptId, HCBrush TextBrush, object State)
    {
      // Draws a square thumbnail of side Box.Height-2, inset by one pixel, so a 200×24 box gives a
      // 22×22 image; the text starts at Box.Left+Box.Height+4.
      HCRectangle R = new HCRectangle(Box.Left+1, Box.Top+1, Box.Height-2, Box.Height-2);
      HCImage PNG = PNGRender.Drawing((Library)State, this, new HCSize(R.Width, R.Height));
      Canvas.DrawImage(PNG, R);
      PNG.Dispose();
      Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush,new HCRectangle(Box.Left+Box.Height+4, Box.Top, Box.Width-4-Box.Height, Box.Height));
    }

    public void Render(HCGraphics Canvas, HCRectangle Box, PushButtonState Mouse, object State)
    {
      // Renders at the drawing's own bounds size and centres the image in Box, and State must be a
      // Library.
      HCImage PNG = PNGRender.Drawing(((Library)State), this, MyData.GetBounds().Size);
      Art.DrawImageInCentre(Canvas, PNG, Box);
      PNG.Dispose();
    }

    #endregion
  }
}
