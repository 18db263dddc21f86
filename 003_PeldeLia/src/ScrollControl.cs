using System.Collections.Generic;

namespace PeldeLia
{
	public class ScrollControl:HCControl,IKeyControl
	{
		#region Variables
		ScrollControlBars MyBars=ScrollControlBars.Both;
		public event VObject OnUserChanged;
		private void vScrollBar1_OnUserChanged(object Value)
		{
			if(OnUserChanged!=null){OnUserChanged(this);}
		}
		private void hScrollBar1_OnUserChanged(object Value)
		{
			if(OnUserChanged!=null){OnUserChanged(this);}
		}
		#endregion Variables
		#region Public Methods
		public ScrollControl()
		{
			IsSolid=true;
			hScrollBar1=new ScrollPlus();
			vScrollBar1=new ScrollPlus();
			hScrollBar1.OnValueChanged+=new VObject(hScrollBar1_ValueChanged);
			vScrollBar1.OnValueChanged+=new VObject(vScrollBar1_ValueChanged);
			hScrollBar1.OnUserChanged+=new VObject(hScrollBar1_OnUserChanged);
			vScrollBar1.OnUserChanged+=new VObject(vScrollBar1_OnUserChanged);

			Box=new ControlNoSelect();
			Box.ClipBounds = true;
			Controls.Add(hScrollBar1);
			Controls.Add(vScrollBar1);
			Controls.Add(Box);
			hScrollBar1.Minimum=0;
			vScrollBar1.Minimum=0;

			BackColor=Utilities.ArtColors.Window;

			Box.MouseDown+=new VObjectMouse(Box_MouseDown);
			AllowWheel=true;
		}
		#endregion Public Methods

		
		#region Variables
		ScrollPlus hScrollBar1,vScrollBar1;
		ControlNoSelect Box;
		#endregion Variables

		HCControl MyControl;
		private VObject EH;

		private bool MyAutoCenter;
		private bool MyHasRulers;
		public bool HasRulers
		{
			get
			{
				return MyHasRulers;
			}
			set
			{
				MyHasRulers=value;
			}
		}
		
		#region Public Methods

		public void ShowBox(HCRectangle Bounds)
		{
			// The vertical scroll is changed only when the rectangle lies below or above the
			// visible box. It is then aligned to the bottom or the top edge.
			if(Bounds.Top-vScrollBar1.Value>Box.Height-Bounds.Height)
			{
				vScrollBar1.Value=Bounds.Bottom-Box.Height;
			}
			else if(Bounds.Bottom-vScrollBar1.Value<0)
			{
				vScrollBar1.Value=Bounds.Top;
			}
		}

		protected override void OnGotFocus()
		{
			if(MyControl!=null)
			{
				MyControl.Focus();
			}
		}
		public bool AutoCenter
		{
			get
			{
				return MyAutoCenter;
			}
			set
			{
				MyAutoCenter=value;
				if(value)
				{
					if(MyControl!=null)
					{
						hScrollBar1.Value=hScrollBar1.Maximum/2;
						vScrollBar1.Value=vScrollBar1.Maximum/2;
					}
				}
			}
		}
		public ScrollControlBars Bars
		{
			get
			{
				return MyBars;
			}
			set
			{
				MyBars=value;
				if(MyControl!=null)
				{
					OnResize();
				}
			}
		}

		void Box_MouseDown(object sender, HCMouseEvent e)
		{
			if(MyControl!=null)
			{
				MyControl.Focus();
			}
			OnMouseDown(e);
		}

		#endregion Public Methods

		#region Rendering

		public override void OnRender(HCEvent e)
		{
			e.Graphics.FillFlatRectangle(PeldeLia.Utilities.ArtColors.ControlBrush,Width-vScrollBar1.Width,Height-hScrollBar1.Height,vScrollBar1.Width,hScrollBar1.Height);
			base.OnRender(e);
		}
		#endregion Rendering

		public HCControl Control
		{
			get
			{
				return MyControl;
			}
			set
			{
				if(MyControl!=null)
				{
					MyControl.MouseDrag-=new VObjectMouse(MyControl_MouseDrag);
					RemoveControl();
				}

				MyControl=value;

				if(MyControl!=null)
				{
					MyControl.MouseDrag+=new VObjectMouse(MyControl_MouseDrag);
					AddControl();
				}
			}
		}
		
		void MyControl_MouseDrag(object Value, HCMouseEvent e)
		{
			// This is the visible part of the content in the content's own coordinates.
			HCRectangle rect=new HCRectangle(-MyControl.Left,-MyControl.Top,Box.Width,Box.Height);
			if(e.X<rect.Left || e.Y<rect.Top || e.X>rect.Right || e.Y>rect.Bottom)
			{
				Rendering=false;
				// Auto-scroll happens only within 20 pixels outside an edge, at half the distance
				// per drag event. Rendering is paused so the two axes repaint once.
				if(e.Y<rect.Top && e.Y>rect.Top-20)
				{
					VerticalValue-=(rect.Top-e.Y)/2;
				}
				if(e.X<rect.Left && e.X>rect.Left-20)
				{
					HorizontalValue-=(rect.Left-e.X)/2;
				}
				if(e.Y>rect.Bottom && e.Y<rect.Bottom+20)
				{
					VerticalValue+=(e.Y-rect.Bottom)/2;
				}
				if(e.X>rect.Right && e.X<rect.Right+20)
				{
					HorizontalValue+=(e.X-rect.Right)/2;
				}
				Rendering=true;
			}
		}
		
		
		private void AddControl()
		{
			if(MyControl!=null)
			{
				Box.Controls.Add(MyControl);
				MyControl.Location=new HCPoint(0,0);
				EH=new VObject(MyControl_Resize);
				MyControl.SizeChanged+=EH;
				OnResize();
				if(AutoCenter)
				{
					if(MyControl!=null)
					{
						hScrollBar1.Value=hScrollBar1.Maximum/2;
						vScrollBar1.Value=vScrollBar1.Maximum/2;
					}
				}
			}
		}
		
		private void RemoveControl()
		{
			if(MyControl!=null)
			{
				Box.Controls.Remove(MyControl);
				MyControl.SizeChanged-=EH;
			}
		}
		public override void OnMouseWheel(HCMouseEvent e)
		{
			// Each 12 units of wheel delta moves one SmallChange. Integer division drops deltas
			// below 12.
			VerticalValue -= (e.Delta/12)*vScrollBar1.SmallChange;
		}

		private void hScrollBar1_ValueChanged(object sender)
		{
			Rendering=false;
			// This compares Left with the positive value while Left is stored negated. It only
			// skips the update when both are zero.
			if(MyControl.Left!=hScrollBar1.Value)
			{
				MyControl.Left=-hScrollBar1.Value;
				Invalidate();
			}
			Rendering=true;
		}

		private void vScrollBar1_ValueChanged(object sender)
		{
			Rendering=false;
			if(MyControl.Top!=vScrollBar1.Value)
			{
				MyControl.Top=-vScrollBar1.Value;
				Invalidate();
			}
			Rendering=true;
		}

		private void MyControl_Resize(object sender)
		{
			OnResize();
		}

		protected override void OnResize()
		{
			if(MyControl==null)
			{
				hScrollBar1.Visible=false;
				vScrollBar1.Visible=false;
				return;
			}

			// The size handler is detached while the layout runs, so that Refresh or resizing the
			// content does not call OnResize again.
			MyControl.SizeChanged-=EH;
			int hm=0;
			int vm=0;
			int W=Width;
			int H=Height;
			bool VB=false;
			bool HB=false;
			double vs=0,hs=0;
			// Two passes let an IScrollControl resize itself through Refresh. The second pass then
			// measures bars against the new size.
			for(int cp=0;cp<2;cp++)
			{
				// The scroll fraction is kept so AutoCenter can restore the same relative position
				// after Maximum changes. A Maximum of zero gives NaN or infinity here.
				vs=(double)vScrollBar1.Value/(double)vScrollBar1.Maximum;
				hs=(double)hScrollBar1.Value/(double)hScrollBar1.Maximum;
				W=Width;
				H=Height;
				VB=false;
				HB=false;
				if((Bars==ScrollControlBars.Both||Bars==ScrollControlBars.Vertical) && MyControl.Height>H)
				{
					W-=Tools.VScrollWidth;
					VB=true;
				}
				if((Bars==ScrollControlBars.Both||Bars==ScrollControlBars.Horizontal) && MyControl.Width>W)
				{
					H-=Tools.HScrollHeight;
					HB=true;
				}
				// The vertical bar is checked again because adding the horizontal bar may have
				// made the content too tall.
				if((Bars==ScrollControlBars.Both||Bars==ScrollControlBars.Vertical) && !VB && MyControl.Height>H)
				{
					W-=Tools.VScrollWidth;
					VB=true;
				}
				if(W<0)W=0;
				if(H<0)H=0;

				hm=0;
				vm=0;
				if(Bars==ScrollControlBars.Both||Bars==ScrollControlBars.Horizontal)
				{
					// The bar maximums are the overflow in pixels, for example 800 wide content in
					// a 600 wide box gives 200.
					hm=MyControl.Width-W;
				}
				if(Bars==ScrollControlBars.Both||Bars==ScrollControlBars.Vertical)
				{
					vm=MyControl.Height-H;
				}

				if(hm<0)hm=0;
				if(vm<0)vm=0;
				

				if(MyControl is IScrollControl)
				{
					((IScrollControl)MyControl).Refresh(W,H);
				}
			}
			Box.Size=new HCSize(W,H);
			hScrollBar1.Visible=HB;
			vScrollBar1.Visible=VB;
			if(HB)
			{
				hScrollBar1.Maximum=hm;
				hScrollBar1.Bounds=new HCRectangle(0,H,W,Tools.HScrollHeight);
				if(hScrollBar1.Value>hm)
				{
					hScrollBar1.Value=hm;
				}
				// With AutoCenter, the earlier fraction is reapplied, for example 0.5 of a new
				// maximum of 300 gives 150.
				if(AutoCenter)
				{
					hScrollBar1.Value=(int)(hs*hScrollBar1.Maximum);
						
				}
				MyControl.Left=-hScrollBar1.Value;
			}
			else if(AutoCenter)
			{
				// Content that fits is centred against the full control size, not the box size.
				MyControl.Left=(Size.Width-MyControl.Width)/2;
			}
			else
			{
				MyControl.Left=0;
			}
			if(VB)
			{
				vScrollBar1.Maximum=vm;
				vScrollBar1.Bounds=new HCRectangle(W,0,Tools.VScrollWidth,H);
				if(vScrollBar1.Value>vm)
				{
					vScrollBar1.Value=vm;
				}
				if(AutoCenter)
				{
					vScrollBar1.Value=(int)(vs*vScrollBar1.Maximum);
				}
				MyControl.Top=-vScrollBar1.Value;
			}
			else if(AutoCenter)
			{
				MyControl.Top=(Size.Height-MyControl.Height)/2;
			}
			else
			{
				MyControl.Top=0;
			}
			MyControl.SizeChanged+=EH;
		}

		#region Properties
		public int HorizontalCenter
		{
			get
			{
				return -MyControl.Left+Box.Width/2;
			}
		}
		public int VerticalCenter
		{
			get
			{
				return -MyControl.Top+Box.Height/2;
			}
		}
		public int HorizontalMax
		{
			get
			{
				return hScrollBar1.Maximum;
			}
		}
		public int VerticalMax
		{
			get
			{
				return vScrollBar1.Maximum;
			}
		}
		public int HorizontalValue
		{
			get
			{
				return hScrollBar1.Value;
			}
			set
			{
				if(value<0)value=0;
				if(value>hScrollBar1.Maximum)value=hScrollBar1.Maximum;
				// A hidden bar forces the value to zero, so scrolling is ignored when the content
				// fits.
				if(!hScrollBar1.Visible)value=0;
				hScrollBar1.Value=value;
			}
		}
		public int VerticalValue
		{
			get
			{
				return vScrollBar1.Value;
			}
			set
			{
				if(value<0)value=0;
				if(value>vScrollBar1.Maximum)value=vScrollBar1.Maximum;
				if(!vScrollBar1.Visible)value=0;
				vScrollBar1.Value=value;
			}
		}
		#endregion

		#region IKeyControl Members

		private static Dictionary<string,int> Shortcuts;

		public bool RunShortcut(string NewId)
		{
			if(NewId!=null)
			{
				// The table is built once on the first call and shared by all instances. Unknown
				// or null ids return false.
				if(Shortcuts==null)
				{
					Shortcuts=new Dictionary<string,int>(10);
					Shortcuts.Add("MoveLeft",1);
					Shortcuts.Add("MoveRight",2);
					Shortcuts.Add("MoveUp",3);
					Shortcuts.Add("MoveDown",4);
					Shortcuts.Add("MoveFastLeft",5);
					Shortcuts.Add("MoveFastRight",6);
					Shortcuts.Add("MoveFastUp",7);
					Shortcuts.Add("MoveFastDown",8);
					Shortcuts.Add("PageUp",9);
					Shortcuts.Add("PageDown",10);
				}
				int Id;
				if(Shortcuts.TryGetValue(NewId,out Id))
				{
					switch(Id)
					{
						case 1:
						{
							HorizontalValue-=5;
							return true;
						}
						case 2:
						{
							HorizontalValue+=5;
							return true;
						}
						case 3:
						{
							VerticalValue-=5;
							return true;
						}
						case 4:
						{
							VerticalValue+=5;
							return true;
						}
						case 5:
						{
							HorizontalValue-=25;
							return true;
						}
						case 6:
						{
							HorizontalValue+=25;
							return true;
						}
						case 7:
						{
							VerticalValue-=25;
							return true;
						}
						case 8:
						{
							VerticalValue+=25;
							return true;
						}
						case 9:
						{
							VerticalValue-=200;
							return true;
						}
						case 10:
						{
							VerticalValue+=200;
							return true;
						}
					}
				}
			}
			return false;
		}

		#endregion

		#region IKeyControl Members


		public KeyControlTypes AllowedKeyTypes
		{
			get { return KeyControlTypes.Move; }
		}

		#endregion
	}
}
