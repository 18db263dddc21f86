/*
 * Records path pieces as a list of part structs and turns them into a CoreGraphics path on the
 * first call to GetCGPath, which then caches it. Parts are replayed in order with a shared Start
 * flag. Lines and arcs begin a new subpath with a move when the flag is set and otherwise join the
 * current one. Closes, rectangles, ellipses and explicit starts set the flag, so the next line or
 * arc begins afresh. Once built, the cached path is returned as is, so parts added after the first
 * GetCGPath or GetBounds call do not appear in it.
 */
using System;
using System.Collections.Generic;
using MonoMac.CoreGraphics;

namespace PeldeLia
{
	public class HCPath
	{
		private CGPath MyCGPath;
		private List<IHCPathPart> MyParts=new List<IHCPathPart>();

		public HCPath ()
		{
		}

		public CGPath GetCGPath()
		{
			if (MyCGPath==null)
			{
				MyCGPath=new CGPath();
				// Starts true so the first line or arc opens with a move and not with a line from
				// wherever the path stood.
				bool Start=true;
				for (int i=0;i<MyParts.Count;i++)
					MyParts[i].AddToCGPath(MyCGPath,ref Start);
			}
			return MyCGPath;
		}

		public HCRectangleD GetBounds()
		{
			return new HCRectangleD(GetCGPath().BoundingBox);
		}

		public void AddLine(double NewX1,double NewY1,double NewX2,double NewY2)
		{
			MyParts.Add(new HCPathLine(NewX1,NewY1,NewX2,NewY2));
		}

		public void AddArc(double NewLeft,double NewTop,double NewWidth,double NewHeight,double NewStart,double NewSweep)
		{
			MyParts.Add(new HCPathArc(NewLeft,NewTop,NewWidth,NewHeight,NewStart,NewSweep));
		}

		public void AddArc(HCRectangleD NewBox,double NewStart,double NewSweep)
		{
			MyParts.Add(new HCPathArc(NewBox.Left,NewBox.Top,NewBox.Width,NewBox.Height,NewStart,NewSweep));
		}

		public void AddEllipse(double NewLeft,double NewTop,double NewWidth,double NewHeight)
		{
			MyParts.Add(new HCPathEllipse(NewLeft,NewTop,NewWidth,NewHeight));
		}

		public void AddEllipse(HCRectangleD NewBox)
		{
			MyParts.Add(new HCPathEllipse(NewBox.Left,NewBox.Top,NewBox.Width,NewBox.Height));
		}

		public void AddEllipse(HCRectangle NewBox)
		{
			MyParts.Add(new HCPathEllipse(NewBox.Left,NewBox.Top,NewBox.Width,NewBox.Height));
		}

		public void AddRectangle(double NewLeft,double NewTop,double NewWidth,double NewHeight)
		{
			MyParts.Add(new HCPathRectangle(NewLeft,NewTop,NewWidth,NewHeight));
		}

		public void AddRectangle(HCRectangle NewBox)
		{
			MyParts.Add(new HCPathRectangle(NewBox.Left,NewBox.Top,NewBox.Width,NewBox.Height));
		}

		public void AddRectangle(HCRectangleD NewBox)
		{
			MyParts.Add(new HCPathRectangle(NewBox.Left,NewBox.Top,NewBox.Width,NewBox.Height));
		}

		/// <summary>
		/// Adds the same single close part as CloseFigure, which closes only the current subpath.
		/// </summary>
		public void CloseAllFigures()
		{
			MyParts.Add(new HCPathClose());
		}

		public void CloseFigure()
		{
			MyParts.Add(new HCPathClose());
		}

		public void StartFigure()
		{
			MyParts.Add(new HCPathStart());
		}
	}

	struct HCPathClose: IHCPathPart
	{
		public HCPathPartTypes Type {get {return HCPathPartTypes.Close;}}
		
		public void AddToCGPath(CGPath Path,ref bool Start)
		{
			Path.CloseSubpath();
			Start=true;
		}
	}
	struct HCPathStart: IHCPathPart
	{
		public HCPathPartTypes Type {get {return HCPathPartTypes.Start;}}
		
		public void AddToCGPath(CGPath Path,ref bool Start)
		{
			Start=true;
		}
	}

	struct HCPathLine: IHCPathPart
	{
		private double X1,Y1,X2,Y2;
		
		public HCPathPartTypes Type {get {return HCPathPartTypes.Line;}}
		
		public HCPathLine(double NewX1,double NewY1,double NewX2,double NewY2)
		{
			X1=NewX1;
			X2=NewX2;
			Y1=NewY1;
			Y2=NewY2;
		}
	/// <summary>
	/// The start point is added as a move when a subpath begins and otherwise as a line from the
	/// previous point, so consecutive lines stay joined; for example, (0,0)-(10,0) then
	/// (10,0)-(10,10) gives one polyline.
	/// </summary>
	public void AddToCGPath(CGPath Path,ref bool Start)
		{
			if (Start)
			{
				Path.MoveToPoint((float)X1,(float)Y1);
				Start=false;
			}
			else
				Path.AddLineToPoint((float)X1,(float)Y1);
			Path.AddLineToPoint((float)X2,(float)Y2);
		}
	
	}

	struct HCPathEllipse: IHCPathPart
	{
		private double Left,Top,Width,Height;
		
		public HCPathPartTypes Type {get {return HCPathPartTypes.Ellipse;}}
		
		public HCPathEllipse(double NewLeft,double NewTop,double NewWidth,double NewHeight)
		{
			Left=NewLeft;
			Width=NewWidth;
			Top=NewTop;
			Height=NewHeight;
		}
		public void AddToCGPath(CGPath Path,ref bool Start)
		{
			// An ellipse forms its own closed subpath, so Start is set for whatever part follows.
			Path.AddElipseInRect(new System.Drawing.RectangleF((float)Left,(float)Top,(float)Width,(float)Height));
			Start=true;
		}
	}

	struct HCPathRectangle: IHCPathPart
	{
		private double Left,Top,Width,Height;
		
		public HCPathPartTypes Type {get {return HCPathPartTypes.Rectangle;}}
		
		public HCPathRectangle(double NewLeft,double NewTop,double NewWidth,double NewHeight)
		{
			Left=NewLeft;
			Width=NewWidth;
			Top=NewTop;
			Height=NewHeight;
		}
		public void AddToCGPath(CGPath Path,ref bool Start)
		{
			Path.AddRect(new System.Drawing.RectangleF((float)Left,(float)Top,(float)Width,(float)Height));
			Start=true;
		}
	}
	struct HCPathArc: IHCPathPart
	{
		private double X1,Y1,X2,Y2;
		private double Start,Sweep;
		public HCPathPartTypes Type {get {return HCPathPartTypes.Arc;}}
		
		public HCPathArc(double NewX1,double NewY1,double NewX2,double NewY2,double NewStart,double NewSweep)
		{
			X1=NewX1;
			X2=NewX2;
			Y1=NewY1;
			Y2=NewY2;
			Start=NewStart;
			Sweep=NewSweep;
		}
		/// <summary>
		/// Angles arrive in degrees; for example, Start 90 becomes pi/2. The circle is centred in
		/// the box with a radius of half the box height, so the opening move lands at the centre
		/// plus radius times (cos S, sin S). A positive sweep passes false for the clockwise
		/// argument and a negative one passes true, and the arc ends at S+SW.
		/// </summary>
		public void AddToCGPath(CGPath Path,ref bool StartLine)
		{
			double S=Start/180*Math.PI;
			double SW=Sweep/180*Math.PI;
			if (StartLine)
			{
				double XX=X1+X2/2+(Y2/2)*Math.Cos(S);
				double YY=Y1+Y2/2+(Y2/2)*Math.Sin(S);
				Path.MoveToPoint((float)XX,(float)YY);
				StartLine=false;
			}
			if (Sweep>0)
				Path.AddArc((float)(X1+X2/2),(float)(Y1+Y2/2),(float)(Y2/2),(float)S,(float)(S+SW),false);
			else
				Path.AddArc((float)(X1+X2/2),(float)(Y1+Y2/2),(float)(Y2/2),(float)S,(float)(S+SW),true);
			StartLine=false;
					
		}
	
	}


}
