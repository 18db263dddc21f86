using System;
using System.Collections.Generic;
using System.Globalization;

namespace PeldeLia.Utilities
{
	/// <summary>
	/// Builds the path of a symbol scaled into a box. Each shape is drawn on a 10 by 10 grid as
	/// figures split by '|': "x,y x,y ..." is a closed polygon, "E x y w h" an ellipse and "S n r" a
	/// star of n points whose inner radius is r times the outer one. The paths are filled even-odd,
	/// so a figure inside another cuts a hole.
	/// </summary>
	public class ArtSymbols
	{
		private static Dictionary<Symbols, string> Shapes = new Dictionary<Symbols, string>
		{
			{ Symbols.BarChart, "1,6 3,6 3,10 1,10|4,3 6,3 6,10 4,10|7,0 9,0 9,10 7,10" },
			{ Symbols.Basket, "0,3 10,3 8.5,10 1.5,10|3,0 4,0 2.5,3 1.5,3|6,0 7,0 8.5,3 7.5,3" },
			{ Symbols.Bottom, "0,8.5 10,8.5 10,10 0,10|0,1 10,1 5,7" },
			{ Symbols.BottomLeft, "0,2 0,10 8,10" },
			{ Symbols.BottomRight, "10,2 10,10 2,10" },
			{ Symbols.Boy, "E 3.5 0 3 3|3,3.5 7,3.5 7,7 6,7 6,10 4,10 4,7 3,7" },
			{ Symbols.Card, "0,2 10,2 10,8 0,8|0,3.5 10,3.5 10,4.5 0,4.5" },
			{ Symbols.CD, "E 0 0 10 10|E 4 4 2 2" },
			{ Symbols.Children, "E 1.5 2 2.5 2.5|1,5 4.5,5 4.5,10 1,10|E 6 2 2.5 2.5|5.5,5 9,5 9,10 5.5,10" },
			{ Symbols.Close, "1,0 5,4 9,0 10,1 6,5 10,9 9,10 5,6 1,10 0,9 4,5 0,1" },
			{ Symbols.Cog, "S 8 0.72|E 3.5 3.5 3 3" },
			{ Symbols.Cursor, "1,0 1,8 3,6 4.5,9.5 6,9 4.5,5.5 7.5,5.5" },
			{ Symbols.CutHorizontal, "0,4.5 3,4.5 3,5.5 0,5.5|3.5,4.5 6.5,4.5 6.5,5.5 3.5,5.5|7,4.5 10,4.5 10,5.5 7,5.5" },
			{ Symbols.CutVertical, "4.5,0 5.5,0 5.5,3 4.5,3|4.5,3.5 5.5,3.5 5.5,6.5 4.5,6.5|4.5,7 5.5,7 5.5,10 4.5,10" },
			{ Symbols.Delete, "3,1 10,1 10,9 3,9 0,5|5,3.5 6,3 7,4 8,3 9,3.5 8,5 9,6.5 8,7 7,6 6,7 5,6.5 6,5" },
			{ Symbols.Divide, "E 4 0.5 2 2|0,4.25 10,4.25 10,5.75 0,5.75|E 4 7.5 2 2" },
			{ Symbols.Down, "3,1 7,1 7,4 10,4 5,9 0,4 3,4" },
			{ Symbols.Download, "4,0 6,0 6,4 8.5,4 5,7.5 1.5,4 4,4|0,8.5 10,8.5 10,10 0,10" },
			{ Symbols.Enter, "8,0 10,0 10,7 3,7 3,9.5 0,6 3,2.5 3,5 8,5" },
			{ Symbols.Eye, "0,5 2,2.5 5,1.5 8,2.5 10,5 8,7.5 5,8.5 2,7.5|E 3.25 3.25 3.5 3.5|E 4.25 4.25 1.5 1.5" },
			{ Symbols.Family, "E 1 0 2.5 2.5|0.5,3 4,3 4,10 0.5,10|E 6.5 0 2.5 2.5|6,3 9.5,3 9.5,10 6,10|E 4.25 4 1.5 1.5|4.2,6 5.8,6 5.8,10 4.2,10" },
			{ Symbols.FastForward, "0,0 5,5 0,10|5,0 10,5 5,10" },
			{ Symbols.File, "1,0 6.5,0 9,2.5 9,10 1,10|6,1 6,3 8,3" },
			{ Symbols.FirstChapter, "0,0 1.5,0 1.5,10 0,10|1.5,5 6,0 6,10|6,5 10,0 10,10" },
			{ Symbols.Folder, "0,1.5 4,1.5 5,3 10,3 10,9 0,9" },
			{ Symbols.Girl, "E 3.5 0 3 3|4,3.5 6,3.5 8,8 6,8 6,10 4,10 4,8 2,8" },
			{ Symbols.Help, "E 0 0 10 10|3.5,3.5 3.8,2.3 5,1.8 6.5,2.3 6.8,3.6 6,4.8 5.6,5.3 5.6,6.3 4.4,6.3 4.4,5 5.2,4 5.6,3.4 5,2.9 4.6,3.5|E 4.4 7 1.2 1.2" },
			{ Symbols.Home, "5,0 10,5 8.5,5 8.5,10 6,10 6,7 4,7 4,10 1.5,10 1.5,5 0,5" },
			{ Symbols.Info, "E 0 0 10 10|E 4.3 1.8 1.4 1.4|4.3,4 5.7,4 5.7,8.2 4.3,8.2" },
			{ Symbols.Left, "1,5 6,0 6,3 9,3 9,7 6,7 6,10" },
			{ Symbols.Lock, "1.5,4.5 8.5,4.5 8.5,10 1.5,10|2.5,1 7.5,1 7.5,4.5 6.3,4.5 6.3,2.2 3.7,2.2 3.7,4.5 2.5,4.5" },
			{ Symbols.Key, "E 0 2.5 5 5|E 1.5 4 2 2|5,4 10,4 10,6.5 8.5,6.5 8.5,5.5 7.5,5.5 7.5,6.5 6.5,6.5 6.5,5.5 5,5.5" },
			{ Symbols.Keyboard, "0,2 10,2 10,8 0,8|1,3 2.5,3 2.5,4.5 1,4.5|3.5,3 5,3 5,4.5 3.5,4.5|6,3 7.5,3 7.5,4.5 6,4.5|8,3 9,3 9,4.5 8,4.5|2,5.5 8,5.5 8,7 2,7" },
			{ Symbols.LastChapter, "10,0 8.5,0 8.5,10 10,10|8.5,5 4,0 4,10|4,5 0,0 0,10" },
			{ Symbols.LeftRight, "0,5 4,1 4,9|6,1 10,5 6,9" },
			{ Symbols.List, "0,1 2,1 2,3 0,3|3,1.5 10,1.5 10,2.5 3,2.5|0,4 2,4 2,6 0,6|3,4.5 10,4.5 10,5.5 3,5.5|0,7 2,7 2,9 0,9|3,7.5 10,7.5 10,8.5 3,8.5" },
			{ Symbols.Loop, "E 0.5 1 9 9|E 2.5 3 5 5|5.5,0 9,2.5 5.5,5" },
			{ Symbols.MacAlt, "0,2 3.5,2 6.5,8 10,8 10,9.5 5.5,9.5 2.5,3.5 0,3.5|6,2 10,2 10,3.5 6,3.5" },
			{ Symbols.MacCommand, "E 0 0 4 4|E 6 0 4 4|E 0 6 4 4|E 6 6 4 4|E 1 1 2 2|E 7 1 2 2|E 1 7 2 2|E 7 7 2 2|3,3 7,3 7,7 3,7|4,4 6,4 6,6 4,6" },
			{ Symbols.MacShift, "5,0 10,5 7,5 7,10 3,10 3,5 0,5|5,2 7.5,4 5.8,4 5.8,8.8 4.2,8.8 4.2,4 2.5,4" },
			{ Symbols.Mail, "0,2 10,2 10,8 0,8|1,3 9,3 5,6" },
			{ Symbols.Man, "E 3.5 0 3 3|2.5,3.5 7.5,3.5 7.5,7 6.5,7 6.5,10 3.5,10 3.5,7 2.5,7" },
			{ Symbols.Maximize, "0,0 10,0 10,10 0,10|1.5,3 8.5,3 8.5,8.5 1.5,8.5" },
			{ Symbols.Minus, "0,4 10,4 10,6 0,6" },
			{ Symbols.Moon, "6,0 3.5,0.5 1.5,2 0.5,4 0.5,6 1.5,8 3.5,9.5 6,10 8.5,9.5 6.5,8.5 5,7 4.3,5 5,3 6.5,1.5 8.5,0.5" },
			{ Symbols.More, "E 0 4 2.4 2.4|E 3.8 4 2.4 2.4|E 7.6 4 2.4 2.4" },
			{ Symbols.Mountain, "0,10 3.5,3 5.5,6 7,4 10,10" },
			{ Symbols.Movie, "0,1 10,1 10,9 0,9|1,2 2,2 2,3 1,3|1,7 2,7 2,8 1,8|8,2 9,2 9,3 8,3|8,7 9,7 9,8 8,8|3,2.5 7,2.5 7,7.5 3,7.5" },
			{ Symbols.Music, "E 0 7 4 3|3,1 10,0 10,7.5 9,7.5 9,2 4,3 4,8.5 3,8.5|E 6 6.5 4 3" },
			{ Symbols.Mute, "0,3 3,3 6,0 6,10 3,7 0,7|7,3.2 8,3.2 8.5,4.3 9,3.2 10,3.2 9.2,5 10,6.8 9,6.8 8.5,5.7 8,6.8 7,6.8 7.8,5" },
			{ Symbols.Next, "2,0 5,0 10,5 5,10 2,10 7,5" },
			{ Symbols.NextChapter, "10,0 8,0 8,10 10,10|8,5 0,0 0,10" },
			{ Symbols.Padlock, "1.5,4.5 8.5,4.5 8.5,10 1.5,10|2.5,1 7.5,1 7.5,4.5 6.3,4.5 6.3,2.2 3.7,2.2 3.7,4.5 2.5,4.5|E 4.3 6 1.4 1.4" },
			{ Symbols.Parent, "5,0 9,4 6,4 6,10 0,10 0,8 4,8 4,4 1,4" },
			{ Symbols.ParentFolder, "0,1.5 4,1.5 5,3 10,3 10,9 0,9|5,4 7.5,6.5 6,6.5 6,8 4,8 4,6.5 2.5,6.5" },
			{ Symbols.Pause, "1,0 4,0 4,10 1,10|6,0 9,0 9,10 6,10" },
			{ Symbols.Play, "2,0 10,5 2,10" },
			{ Symbols.Plus, "4,0 6,0 6,4 10,4 10,6 6,6 6,10 4,10 4,6 0,6 0,4 4,4" },
			{ Symbols.Previous, "8,0 5,0 0,5 5,10 8,10 3,5" },
			{ Symbols.PreviousChapter, "0,0 2,0 2,10 0,10|2,5 10,0 10,10" },
			{ Symbols.Print, "2,0 8,0 8,3 2,3|0,3.5 10,3.5 10,7.5 8,7.5 8,6 2,6 2,7.5 0,7.5|2.5,6.5 7.5,6.5 7.5,10 2.5,10" },
			{ Symbols.Record, "E 1 1 8 8" },
			{ Symbols.Refresh, "E 0.5 1 9 9|E 2.5 3 5 5|5.5,0 9,2.5 5.5,5" },
			{ Symbols.Rewind, "5,0 5,10 0,5|10,0 10,10 5,5" },
			{ Symbols.Right, "9,5 4,0 4,3 1,3 1,7 4,7 4,10" },
			{ Symbols.RotateCW, "E 0.5 1 9 9|E 2.5 3 5 5|5.5,0 9,2.5 5.5,5" },
			{ Symbols.RotateACW, "E 0.5 1 9 9|E 2.5 3 5 5|4.5,0 1,2.5 4.5,5" },
			{ Symbols.RoundTick, "E 0 0 10 10|2.5,5 3.5,4 4.5,5.5 7,3 8,4 4.5,7.5" },
			{ Symbols.RoundClose, "E 0 0 10 10|3,2 5,4 7,2 8,3 6,5 8,7 7,8 5,6 3,8 2,7 4,5 2,3" },
			{ Symbols.RSS, "E 0 7.5 2.5 2.5|0,4 6,10 4,10 0,6|0,0 10,10 8,10 0,2" },
			{ Symbols.Search, "E 0 0 7 7|E 1.3 1.3 4.4 4.4|5.6,6.6 6.6,5.6 10,9 9,10" },
			{ Symbols.Shutdown, "E 0.5 1 9 9|E 2 2.5 6 6|4,0 6,0 6,5.5 4,5.5" },
			{ Symbols.Size, "0,0 4,0 2.8,1.2 8.8,7.2 10,6 10,10 6,10 7.2,8.8 1.2,2.8 0,4" },
			{ Symbols.Sound, "0,3 3,3 7,0 7,10 3,7 0,7|8,3 9,3 9,7 8,7" },
			{ Symbols.SpaceShip, "5,0 7,3 7,7 9,10 6.5,8.5 3.5,8.5 1,10 3,7 3,3|E 4.2 3.2 1.6 1.6" },
			{ Symbols.Speech, "E 0 0 10 7.5|2.3,6.8 4,7.4 1,10" },
			{ Symbols.Spike, "S 4 0.3" },
			{ Symbols.Staff, "E 3.5 0 3 3|2.5,3.5 7.5,3.5 7.5,10 2.5,10|4.5,3.5 5.5,3.5 5.5,6 4.5,6" },
			{ Symbols.Star, "S 5 0.45" },
			{ Symbols.Star8, "S 8 0.5" },
			{ Symbols.Star16, "S 16 0.6" },
			{ Symbols.Stop, "1,1 9,1 9,9 1,9" },
			{ Symbols.Sun, "S 12 0.7" },
			{ Symbols.Tick, "0,5 1.5,3.5 4,6 8.5,1.5 10,3 4,9" },
			{ Symbols.Time, "E 0 0 10 10|E 1 1 8 8|4.5,2 5.5,2 5.5,4.6 7.5,6 7,6.8 4.5,5.3" },
			{ Symbols.Top, "0,0 10,0 10,1.5 0,1.5|5,3 10,9 0,9" },
			{ Symbols.TopLeft, "0,0 8,0 0,8" },
			{ Symbols.TopRight, "2,0 10,0 10,8" },
			{ Symbols.Up, "5,1 10,6 7,6 7,9 3,9 3,6 0,6" },
			{ Symbols.UpDown, "5,0 9,4 1,4|1,6 9,6 5,10" },
			{ Symbols.Woman, "E 3.5 0 3 3|4,3.5 6,3.5 8,8 6,8 6,10 4,10 4,8 2,8" },
			{ Symbols.ZoomIn, "E 0 0 7 7|E 1.3 1.3 4.4 4.4|5.6,6.6 6.6,5.6 10,9 9,10|2.5,3 3,3 3,2.5 4,2.5 4,3 4.5,3 4.5,4 4,4 4,4.5 3,4.5 3,4 2.5,4" },
			{ Symbols.ZoomOut, "E 0 0 7 7|E 1.3 1.3 4.4 4.4|5.6,6.6 6.6,5.6 10,9 9,10|2.3,3 4.7,3 4.7,4 2.3,4" },
			{ Symbols.UpDelta, "5,2 10,8 0,8" },
			{ Symbols.DownDelta, "0,2 10,2 5,8" },
			{ Symbols.LeftDelta, "2,5 8,0 8,10" },
			{ Symbols.RightDelta, "8,5 2,0 2,10" },
			{ Symbols.Link, "E 0 2.5 6 5|E 1.3 3.8 3.4 2.4|E 4 2.5 6 5|E 5.3 3.8 3.4 2.4" },
		};

		public static HCPath Get(Symbols Symbol, HCRectangle Box)
		{
			return Get(Symbol, Box.ToRectangleD());
		}

		/// <summary>
		/// A symbol with no shape (None) gives an empty path.
		/// </summary>
		public static HCPath Get(Symbols Symbol, HCRectangleD Box)
		{
			HCPath Path = new HCPath();
			string Shape;
			if (!Shapes.TryGetValue(Symbol, out Shape))
			{
				return Path;
			}
			double U = Box.Width / 10;
			double V = Box.Height / 10;
			foreach (string Figure in Shape.Split('|'))
			{
				string[] Parts = Figure.Split(' ');
				if (Parts[0] == "E")
				{
					Path.AddEllipse(Box.Left + Number(Parts[1]) * U, Box.Top + Number(Parts[2]) * V, Number(Parts[3]) * U, Number(Parts[4]) * V);
					continue;
				}
				List<HCPointD> Points = new List<HCPointD>();
				if (Parts[0] == "S")
				{
					int Count = (int)Number(Parts[1]) * 2;
					for (int i = 0; i < Count; i++)
					{
						double Radius = (i % 2 == 0) ? 5 : 5 * Number(Parts[2]);
						double Angle = Math.PI * 2 * i / Count - Math.PI / 2;
						Points.Add(new HCPointD(5 + Radius * Math.Cos(Angle), 5 + Radius * Math.Sin(Angle)));
					}
				}
				else
				{
					foreach (string Part in Parts)
					{
						string[] XY = Part.Split(',');
						Points.Add(new HCPointD(Number(XY[0]), Number(XY[1])));
					}
				}
				for (int i = 0; i < Points.Count - 1; i++)
				{
					Path.AddLine(Box.Left + Points[i].X * U, Box.Top + Points[i].Y * V, Box.Left + Points[i + 1].X * U, Box.Top + Points[i + 1].Y * V);
				}
				Path.CloseFigure();
			}
			return Path;
		}

		private static double Number(string Text)
		{
			return double.Parse(Text, CultureInfo.InvariantCulture);
		}
	}
}
