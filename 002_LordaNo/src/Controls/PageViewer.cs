/*
 * Shows a URL in a transparent control through one of two hosts, chosen on each navigation by the
 * "ShowWebBrowser" setting: an embedded browser, or a viewer paired with a separate scroll
 * control. Navigate loads only when the URL differs from the remembered one, so ForceUrl and
 * Reload clear that URL first to make the same address load again. Each host is created on first
 * use and kept, and the unused one is hidden. OnResize sizes whichever host the setting selects
 * and, for the viewer, sets the scroll range from the viewer's content height.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using ControlStyles = System.Windows.Forms.ControlStyles;

namespace LordaNo.Controls
{
	public class PageViewer: BaseControl
	{
		private WebViewer MyViewer;
		private BaseWebBrowser MyBrowser;
		private string MyScriptId;
		private string MyUrl;
		private ScrollPlusControl MyScroll;
		private bool MyShowScrollbars;
		private string MyFrame;
		private Dictionary<string, string> MyPost;

		public PageViewer(string NewBaseUrl)
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = HCColors.Transparent;
		}

		void MyScroll_OnValueChanged(object Value)
		{
			// Scrolling moves the viewer up rather than its content: a scroll value of 120 puts
			// the viewer's top at -120, bringing lower content into view.
			MyViewer.Top = -MyScroll.Value;
		}
		
		public string ScriptId
		{
			get { return MyScriptId; }
			set { MyScriptId = value; }
		}

		public bool ShowScrollbars
		{
			get { return MyShowScrollbars; }
			set
			{
				if (MyShowScrollbars != value)
				{
					MyShowScrollbars = value;

					if (MyScroll != null)
						MyScroll.Visible = value;
					
					OnResize(null);
				}
			}
		}

		public string FrameName
		{
			get { return MyFrame; }
			set
			{
				MyFrame = value;

				if (MyViewer != null)
					MyViewer.FrameName = value;
			}
		}

		public void Reload()
		{
			var Url = MyUrl;
			// Clearing the remembered URL makes Navigate treat the same address as new, and the
			// last post data is passed again.
			MyUrl = null;
			ForceUrl(Url, MyPost);
		}

		public void ForceUrl(string NewUrl)
		{
			MyUrl = null;
			Navigate(NewUrl, null);
		}

		public void ForceUrl(string NewUrl, Dictionary<string, string> Post)
		{
			MyUrl = null;
			Navigate(NewUrl, Post);
		}

		public void Navigate(string value, Dictionary<string, string> Post)
		{
			MyPost = Post;

			if (MyUrl != value)
			{
				MyUrl = value;
				
				// The setting is read on every new URL, and OnResize reads it too, so a change
				// takes effect on the next navigation.
				if (SoftwareSettings.GetBoolean("ShowWebBrowser", false))
				{
					if (MyBrowser == null)
					{
						MyBrowser = new BaseWebBrowser();
						MyBrowser.Visible = false;
						MyBrowser.ScrollBarsEnabled = ShowScrollbars;
						Controls.Add(MyBrowser);
					}
					if (MyViewer != null)
						MyViewer.Visible = false;
					if (MyScroll != null)
						MyScroll.Visible = false;

					if (!String.IsNullOrEmpty(MyUrl))
					{
						if (Post != null)
						{
							MyBrowser.Navigate(MyUrl, Post);
						}
						else
						{
							// Without post data, the address is wrapped in a full-page transparent
							// iframe whose scrolling attribute follows ShowScrollbars. The URL is
							// attribute-encoded because it goes inside a quoted src.
							var Html = new HCStringBuilder();
							Html.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n");
							Html.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" style=\"overflow:hidden;\">");
							Html.Append("<body style=\"overflow:hidden;border:0;background-color:transparent;\">");
							Html.Append("<iframe src=\"" + Tools.AttEncode(MyUrl) + "\" frameborder=0" +
								" style=\"position:absolute;left:0;top:0;width:100%;height:100%;overflow:hidden;border:0;background-color:transparent;\" allowtransparency=\"true\"");
							Html.Append(" allowfullscreen webkitallowfullscreen mozallowfullscreen oallowfullscreen msallowfullscreen");
							if (ShowScrollbars)
								Html.Append(" scrolling=\"auto\"");
							else
								Html.Append(" scrolling=\"no\"");
							Html.Append(" ></iframe></body></html>");
							MyBrowser.DocumentText = Html.ToString();
						}
					}
					else
					{
						MyBrowser.DocumentText = "<html></html>";
					}

					if (MyUrl == null || Tools.StringToLower(MyUrl) == "about:blank")
						MyBrowser.Visible = false;
					else
						MyBrowser.Visible = true;
				}
				else
				{
					if (MyBrowser != null)
						MyBrowser.Visible = false;

					if (MyViewer == null)
					{
						MyViewer = new WebViewer();
						MyScroll = new ScrollPlusControl();
						// The range starts at zero, and OnResize sets the real maximum once the
						// viewer's height is known.
						MyScroll.Maximum = 0;
						MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
						MyScroll.Visible = ShowScrollbars;
						MyViewer.FrameName = MyFrame;
						Controls.Add(MyViewer);
						Controls.Add(MyScroll);
					}
					MyViewer.Url = MyUrl;
					MyViewer.Post(Post);

					if (MyUrl == null || Tools.StringToLower(MyUrl) == "about:blank")
						MyViewer.Visible = false;
					else
						MyViewer.Visible = true;
				}
				

				if (MyScroll != null)
					MyScroll.Value = 0;

				OnResize(null);
			}
		}

		public void Open(string NewUrl, bool NewShowScrollbars)
		{
			ShowScrollbars = NewShowScrollbars;
			Navigate(NewUrl, null);
		}

		protected override void OnResize(EventArgs e)
		{
			int W = Tools.VScrollWidth;

			if (SoftwareSettings.GetBoolean("ShowWebBrowser", false))
			{
				if (MyBrowser != null)
					MyBrowser.Size = Size;
			}
			else
			{
				if (MyViewer != null)
				{
					// With scrollbars, the viewer loses the scrollbar width W and is at least as
					// tall as the control. For example, 400 wide, W 17, and content 900 high in a
					// 300-high control gives a 383 x 900 viewer.
					if (ShowScrollbars)
						MyViewer.Size = new HCSize(Width - W, Math.Max(Height, MyViewer.GetHeight(Width - W)));
					else
						MyViewer.Size = new HCSize(Width, Height);
				}

				if (MyScroll != null)
				{
					// The scroll range is the overflow: a 900-high viewer in a 300-high control
					// gives a maximum of 600, moving the viewer top down to -600.
					if (MyViewer.Height > Height)
						MyScroll.Maximum = MyViewer.Height - Height;
					else
						MyScroll.Maximum = 0;

					MyScroll.Bounds = new HCRectangle(Width - W, 0, W, Height);
				}
			}
		}
	}
}
