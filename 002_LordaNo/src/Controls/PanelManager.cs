/*
 * Lays out four panels in a two-by-two grid split by one vertical and two horizontal splitters,
 * storing each splitter position as a fraction of the control size under settings keys prefixed
 * with the manager's name. A saved order string maps grid slots to the A–D panels passed to
 * SetControls. Panels report drag-and-drop swaps to DoSwapPanel, which exchanges slots and saves
 * the new order. Missing panels get flagged placeholders, around which Arrange and OnResize
 * collapse splitters and stretch neighbours. Splitter drags update fractions live and save all
 * three when a drag completes.
 */
using System;
using PeldeLia;
using PeldeLia.Utilities;

namespace LordaNo.Controls
{
	public class PanelManager: HCControl
	{
		private Split VSplit = new Split();
		private Split HSplitLeft = new Split();
		private Split HSplitRight = new Split();
		private string MyName;
		/// <summary>
		/// Order[i] names which SetControls argument, A to D, fills slot i. Slots run top-left,
		/// top-right, bottom-left, bottom-right, matching the bounds set in OnResize.
		/// </summary>
		private string[] Order = new string[]{"A", "B", "C", "D"};
		/// <summary>
		/// These are fractions of the height for the left and right horizontal splitters and of the
		/// width for the vertical one. Drag handlers keep them between 0.1 and 0.9.
		/// </summary>
		private double MyTopLeftHeight;
		private double MyTopRightHeight;
		private double MyLeftWidth;
		private EditPanel[] COrder = new EditPanel[4];
		private bool[] EOrder = new bool[4];

		public PanelManager(string NewName, double LeftWidth)
		{
			MyName = NewName;
			Controls.Add(VSplit);
			Controls.Add(HSplitLeft);
			Controls.Add(HSplitRight);

			MyTopLeftHeight = SoftwareSettings.GetDouble(NewName + "SplitVLeft", 0.25);
			MyTopRightHeight = SoftwareSettings.GetDouble(NewName + "SplitVRight", 0.25);
			MyLeftWidth = SoftwareSettings.GetDouble(NewName + "SplitH", LeftWidth);

			var S = SoftwareSettings.GetString(NewName + "Order", "A,B,C,D");
			// Only a seven-character string, four letters and three commas, replaces the default
			// order; anything else keeps A,B,C,D.
			if (!String.IsNullOrEmpty(S) && S.Length == 7)
				Order = S.Split(new char[]{','});

			VSplit.OnMove += new VPoint(VSplit_OnMove);
			HSplitLeft.OnMove += new VPoint(HSplitLeft_OnMove);
			HSplitRight.OnMove += new VPoint(HSplitRight_OnMove);

			VSplit.OnComplete += new VEmpty(Split_OnComplete);
			HSplitLeft.OnComplete += new VEmpty(Split_OnComplete);
			HSplitRight.OnComplete += new VEmpty(Split_OnComplete);
		}

		public PanelManager(string NewName)
		{
			MyName = NewName;
			Controls.Add(VSplit);
			Controls.Add(HSplitLeft);
			Controls.Add(HSplitRight);

			MyTopLeftHeight = SoftwareSettings.GetDouble(NewName + "SplitVLeft", 0.25);
			MyTopRightHeight = SoftwareSettings.GetDouble(NewName + "SplitVRight", 0.25);
			MyLeftWidth = SoftwareSettings.GetDouble(NewName + "SplitH", 0.8);

			var S = SoftwareSettings.GetString(NewName + "Order", "A,B,C,D");
			if (!String.IsNullOrEmpty(S) && S.Length == 7)
				Order = S.Split(new char[]{','});

			VSplit.OnMove += new VPoint(VSplit_OnMove);
			HSplitLeft.OnMove += new VPoint(HSplitLeft_OnMove);
			HSplitRight.OnMove += new VPoint(HSplitRight_OnMove);

			VSplit.OnComplete += new VEmpty(Split_OnComplete);
			HSplitLeft.OnComplete += new VEmpty(Split_OnComplete);
			HSplitRight.OnComplete += new VEmpty(Split_OnComplete);
		}

		public string Name	
		{
			get { return MyName; }
		}

		public void SetControls(EditPanel ControlA, EditPanel ControlB, EditPanel ControlC, EditPanel ControlD)
		{
			// Each missing panel is replaced by a blank panel so every slot has a control, and it
			// is flagged so the layout can give its space to a neighbour.
			bool[] EmptyLookup = new bool[4];

			if (ControlA == null)
			{
				ControlA = new EditPanel();
				EmptyLookup[0] = true;
			}
			else
				EmptyLookup[0] = false;

			if (ControlB == null)
			{
				ControlB = new EditPanel();
				EmptyLookup[1] = true;
			}
			else
				EmptyLookup[1] = false;

			if (ControlC == null)
			{
				ControlC = new EditPanel();
				EmptyLookup[2] = true;
			}
			else
				EmptyLookup[2] = false;

			if (ControlD == null)
			{
				ControlD = new EditPanel();
				EmptyLookup[3] = true;
			}
			else
				EmptyLookup[3] = false;
			
			// Each slot takes the argument its saved letter names; for example, order B,A,C,D puts
			// ControlB top-left and ControlA top-right.
			switch (Order[0])
			{
				case "A": COrder[0] = ControlA; EOrder[0] = EmptyLookup[0]; break;
				case "B": COrder[0] = ControlB; EOrder[0] = EmptyLookup[1]; break;
				case "C": COrder[0] = ControlC; EOrder[0] = EmptyLookup[2]; break;
				case "D": COrder[0] = ControlD; EOrder[0] = EmptyLookup[3]; break;
			}
			switch (Order[1])
			{
				case "A": COrder[1] = ControlA; EOrder[1] = EmptyLookup[0]; break;
				case "B": COrder[1] = ControlB; EOrder[1] = EmptyLookup[1]; break;
				case "C": COrder[1] = ControlC; EOrder[1] = EmptyLookup[2]; break;
				case "D": COrder[1] = ControlD; EOrder[1] = EmptyLookup[3]; break;
			}
			switch (Order[2])
			{
				case "A": COrder[2] = ControlA; EOrder[2] = EmptyLookup[0]; break;
				case "B": COrder[2] = ControlB; EOrder[2] = EmptyLookup[1]; break;
				case "C": COrder[2] = ControlC; EOrder[2] = EmptyLookup[2]; break;
				case "D": COrder[2] = ControlD; EOrder[2] = EmptyLookup[3]; break;
			}
			switch (Order[3])
			{
				case "A": COrder[3] = ControlA; EOrder[3] = EmptyLookup[0]; break;
				case "B": COrder[3] = ControlB; EOrder[3] = EmptyLookup[1]; break;
				case "C": COrder[3] = ControlC; EOrder[3] = EmptyLookup[2]; break;
				case "D": COrder[3] = ControlD; EOrder[3] = EmptyLookup[3]; break;
			}

			if (COrder[0] != null)
			{
				COrder[0].AllowDrag = true;
				COrder[0].AllowDrop = true;
				COrder[0].SwapPanel += new VObjectObject(DoSwapPanel);
				Controls.Add(COrder[0]);
			}

			if (COrder[1] != null)
			{
				COrder[1].AllowDrag = true;
				COrder[1].AllowDrop = true;
				COrder[1].SwapPanel += new VObjectObject(DoSwapPanel);
				Controls.Add(COrder[1]);
			}

			if (COrder[2] != null)
			{
				COrder[2].AllowDrag = true;
				COrder[2].AllowDrop = true;
				COrder[2].SwapPanel += new VObjectObject(DoSwapPanel);
				Controls.Add(COrder[2]);
			}

			if (COrder[3] != null)
			{
				COrder[3].AllowDrag = true;
				COrder[3].AllowDrop = true;
				COrder[3].SwapPanel += new VObjectObject(DoSwapPanel);
				Controls.Add(COrder[3]);
			}

			Arrange();
		}

		void DoSwapPanel(object Value1, object Value2)
		{
			// A panel not found in slots 1–3 resolves to slot 0, so the top-left panel needs no
			// explicit check.
			int Index1 = 0; 
			int Index2 = 0;

			if (Value1 == COrder[1]) 
				Index1 = 1;
			if (Value1 == COrder[2]) 
				Index1 = 2;
			if (Value1 == COrder[3]) 
				Index1 = 3;

			if (Value2 == COrder[1]) 
				Index2 = 1;
			if (Value2 == COrder[2]) 
				Index2 = 2;
			if (Value2 == COrder[3]) 
				Index2 = 3;

			// Letter, panel and empty flag are swapped together so the three slot arrays stay
			// aligned.
			if (Index1 != Index2)
			{
				var TC = Order[Index1];
				var TO = COrder[Index1];
				var TE = EOrder[Index1];
				Order[Index1] = Order[Index2];
				COrder[Index1] = COrder[Index2];
				EOrder[Index1] = EOrder[Index2];
				Order[Index2] = TC;
				COrder[Index2] = TO;
				EOrder[Index2] = TE;

				OnResize();
				for (int I = 0; I < 4; I++)
				{
					if (COrder[I] != null)
						Controls.Remove(COrder[I]);
				}
				for (int I = 0; I < 4; I++)
				{
					if (COrder[I] != null)
						Controls.Add(COrder[I]);
				}

				SoftwareSettings.SetString(MyName + "Order", String.Join(",", Order));
				SoftwareSettings.Save();
				Arrange();
				OnResize();
			}
		}

		void VSplit_OnMove(HCPoint Value)
		{
			Rendering = false;
			// The new divider is the splitter's centre plus the drag offset. For example, a
			// splitter at left 395 and 10 wide, dragged +50 in an 800-wide control, gives L = 450
			// and a fraction of 0.5625.
			int L = VSplit.Left + VSplit.Width / 2 + Value.X;
			MyLeftWidth = (double)L / (double)Width;
			if (MyLeftWidth < 0.1)
				MyLeftWidth = 0.1;
			if (MyLeftWidth > 0.9)
				MyLeftWidth = 0.9;
			OnResize();
			Rendering = true;
		}

		void Split_OnComplete()
		{
			SoftwareSettings.SetDouble(MyName + "SplitVLeft", MyTopLeftHeight);
			SoftwareSettings.SetDouble(MyName + "SplitVRight", MyTopRightHeight);
			SoftwareSettings.SetDouble(MyName + "SplitH", MyLeftWidth);
			SoftwareSettings.Save();
		}

		void HSplitLeft_OnMove(HCPoint Value)
		{
			int T = HSplitLeft.Top + HSplitLeft.Height / 2 + Value.Y;
			// The same centre-plus-offset rule applies against the height. For example, a splitter
			// at top 95 and 10 high, dragged -20 in a 400-high control, gives T = 80 and 0.2.
			MyTopLeftHeight = (double)T / (double)Height;
			if (MyTopLeftHeight < 0.1)
				MyTopLeftHeight = 0.1;
			if (MyTopLeftHeight > 0.9)
				MyTopLeftHeight = 0.9;
			OnResize();
		}

		void HSplitRight_OnMove(HCPoint Value)
		{
			Rendering = false;
			int T = HSplitRight.Top + HSplitRight.Height / 2 + Value.Y;
			MyTopRightHeight = (double)T / (double)Height;
			if (MyTopRightHeight < 0.1)
				MyTopRightHeight = 0.1;
			if (MyTopRightHeight > 0.9)
				MyTopRightHeight = 0.9;
			OnResize();
			Rendering = true;
		}

		void Arrange()
		{
			// A horizontal splitter shows only when both panels in its column are real. The
			// vertical one shows when each column has at least one real panel.
			HSplitLeft.Visible = !EOrder[0] && !EOrder[2];
			HSplitRight.Visible = !EOrder[1] && !EOrder[3];
			VSplit.Visible = (!EOrder[0] || !EOrder[2]) && (!EOrder[1] || !EOrder[3]);
		}

		protected override void OnResize()
		{
			if (Width > 0 && Height > 0)
			{
				Rendering = false;
				var T = (int)(Height * MyTopLeftHeight);
				var T2 = (int)(Height * MyTopRightHeight);
				var L = (int)(Width * MyLeftWidth);
				var C1 = COrder[0];
				var C2 = COrder[1];
				var C3 = COrder[2];
				var C4 = COrder[3];
				int O1 = Art.SplitWidth / 2;
				int O2 = O1;
				int O3 = O1;
				int O4 = O1;

				// When one panel in the left column is empty, the inset is dropped and the divider
				// moves to the edge so the other panel fills the column. An empty top-left puts T
				// at 2, and an empty bottom-left puts it at Height - 2.
				if (EOrder[0] || EOrder[2])
				{
					O2 = 0;
					if (EOrder[0] && !EOrder[2])
						T = 2;
					if (EOrder[2] && !EOrder[0])
						T = Height - 2;
				}
				if (EOrder[1] || EOrder[3])
				{
					O3 = 0;
					if (EOrder[1] && !EOrder[3])
						T2 = 2;
					if (EOrder[3] && !EOrder[1])
						T2 = Height - 2;
				}

				// A fully empty column pushes the vertical divider against its edge, giving the
				// other column the whole width. If both columns are fully empty, L keeps its
				// fraction.
				if ((EOrder[0] && EOrder[2]) || (EOrder[1] && EOrder[3]))
				{
					O4 = 0;
					if ((EOrder[0] && EOrder[2]))
						if (!EOrder[1] || !EOrder[3])
							L = 2;
					if (!EOrder[0] || !EOrder[2])
						if ((EOrder[1] && EOrder[3]))
							L = Width - 2;
				}

				// Example: in an 800x400 control at fractions 0.25, 0.25 and 0.5, with a
				// SplitWidth of 6 and all panels present, the top-left panel is 397x97 and the
				// bottom-left panel starts at y 103.
				if (C1 != null)
					C1.Bounds = new HCRectangle(0, 0, L - O4, T - O2);
				if (C2 != null)
					C2.Bounds = new HCRectangle(L + O4, 0, Width - L - O4, T2 - O3);
				if (C3 != null)
					C3.Bounds = new HCRectangle(0, T + O2, L - O4, Height - T - O2);
				if (C4 != null)
					C4.Bounds = new HCRectangle(L + O4, T2 + O3, Width - L - O4, Height - T2 - O3);

				VSplit.Bounds = new HCRectangle(L - O1, 0, Art.SplitWidth, Height);
				HSplitLeft.Bounds = new HCRectangle(0, T - O1, L - O1, Art.SplitWidth);
				HSplitRight.Bounds = new HCRectangle(L + O1, T2 - O1, Width - L - O1, Art.SplitWidth);
				
				Rendering = true;
			}
		}
	}
}
