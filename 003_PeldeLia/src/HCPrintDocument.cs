/*
 * Prints pages on macOS through an NSPrintOperation built from this view, with a caller-supplied
 * BoolDrawPage drawing one page per call until it returns false. UpdateMargins reads margins and
 * paper size from the running print operation, or from this view's own operation when none is
 * running. With ResizeView set, it does a dry run onto a 1×1 offscreen image to count the pages
 * and sizes the view to hold them all. DrawRect then draws onto the current graphics context,
 * moving each page down by one inner page height, and the view reports itself flipped so Y grows
 * downward to match those offsets.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;

namespace PeldeLia
{
    public class HCPrintDocument : NSView, IDisposable
    {
        int MyMLeft;
        int MyMTop;
        int MyMRight;
        int MyMBottom;
        Size MyPageSize = new Size();
        Size MyInnerPageSize = new Size();
        int MyPages;

        BoolDrawPage df;

        NSPrintOperation MyPrinter;

        /// <summary>
        /// Handles used to send currentContext to the NSGraphicsContext class, giving DrawRect the
        /// context the print system is drawing into.
        /// </summary>
        static IntPtr selCurrentContext = MonoMac.ObjCRuntime.Selector.GetHandle("currentContext");
        static IntPtr classNSGraphicsContext = MonoMac.ObjCRuntime.Class.GetHandle("NSGraphicsContext");
        /// <summary>
        /// A shared 1×1 image that CreateGraphics draws onto, so the page-count dry run has a
        /// canvas without drawing anywhere visible.
        /// </summary>
        static HCImage B = new HCImage(1, 1);

        public HCPrintDocument(HCForm NewParent, string NewName, BoolDrawPage NewDel)
        {
            df = NewDel;

            MyPrinter = NSPrintOperation.FromView(this);

            // Pages are counted here during construction, so the handler passed in must already be
            // able to draw.
            UpdateMargins(true);
        }

        // Use a event
        public event BoolDrawPage OnDrawPage
        {
            add
            {
                // Lock-free add: the compare-exchange retries until df was not replaced by another
                // thread between reading it and storing the combined delegate.
                BoolDrawPage handler = df;
                BoolDrawPage oldHandler;
                do
                {
                    oldHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref df, (BoolDrawPage)System.Delegate.Combine(oldHandler, value), oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                BoolDrawPage handler = df;
                BoolDrawPage oldHandler;
                do
                {
                    oldHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref df, (BoolDrawPage)System.Delegate.Remove(oldHandler, value), oldHandler);
                } while (handler != oldHandler);
            }
        }

        public override bool IsFlipped
        {
            get
            {
                return true;
            }
        }

        void UpdateMargins(bool ResizeView)
        {
            NSPrintOperation Op = NSPrintOperation.CurrentOperation;
            NSPrintInfo Info = null;

            if (Op != null)
            {
                Info = Op.PrintInfo;
            }
            else
            {
                Info = MyPrinter.PrintInfo;
            }

            MyMLeft = (int)Info.LeftMargin;
            MyMTop = (int)Info.TopMargin;
            MyMRight = (int)Info.RightMargin;
            MyMBottom = (int)Info.BottomMargin;
            MyPageSize = new Size((int)Info.PaperSize.Width, (int)Info.PaperSize.Height);
            // Example: 612×792 paper with 72-point margins on every side gives an inner size of
            // 468×648.
            MyInnerPageSize = new Size((int)Info.PaperSize.Width - MyMLeft - MyMRight, (int)Info.PaperSize.Height - MyMTop - MyMBottom);

            if (ResizeView)
            {
                // Dry run to see how many pages we have
                HCGraphics Graphics = CreateGraphics();
                int p = 0;
                if (df != null)
                {
                    while (df(this, Graphics, new Rectangle(0, 0, MyInnerPageSize.Width, MyInnerPageSize.Height), p))
                    {
                        p++;
                    }
                }
                // A handler that returns false at page 0 still yields one page. One that returns
                // true for pages 0 and 1 and false at 2 leaves p at 2, giving three pages.
                MyPages = p + 1;
                Graphics.Dispose();

                // The frame is the paper width by the inner height times the page count. For
                // example, three pages with a 648 inner height make the view 1944 tall.
                SetFrameSize(new SizeF(MyPageSize.Width, MyInnerPageSize.Height * MyPages));
            }
        }

        public HCGraphics CreateGraphics()
        {
            return HCGraphics.FromImage(B);
        }

        public DialogResult Print(HCForm NewParent)
        {
            // A true result from RunOperation maps to OK and a false one to Cancel.
            if (MyPrinter.RunOperation())
            {
                return DialogResult.OK;
            }

            return DialogResult.Cancel;
        }

        public override void DrawRect(RectangleF dirtyRect)
        {
            NSGraphicsContext Graphics = new NSGraphicsContext(MonoMac.ObjCRuntime.Messaging.IntPtr_objc_msgSend(classNSGraphicsContext, selCurrentContext));
            HCGraphics G = new HCGraphics(Graphics);

            // Margins are refreshed without a dry run or resize, so they match the operation now
            // printing.
            UpdateMargins(false);

            int p = 0;
            // Page p gets bounds moved down by p inner page heights. For example, page 2 with a
            // 648 inner height starts at Y 1296.
            while (df(this, G, new Rectangle(0, p * MyInnerPageSize.Height, MyInnerPageSize.Width, MyInnerPageSize.Height), p))
            {
                p++;

                // Drawing stops once p passes the print operation's current page.
                if (p > NSPrintOperation.CurrentOperation.CurrentPage)
                {
                    break;
                }
            }

            G.Dispose();

            base.DrawRect(dirtyRect);
        }

        public int MarginLeft
        {
            get
            {
                return MyMLeft;
            }
        }

        public int MarginTop
        {
            get
            {
                return MyMTop;
            }
        }

        public int MarginRight
        {
            get
            {
                return MyMRight;
            }
        }

        public int MarginBottom
        {
            get
            {
                return MyMBottom;
            }
        }

        public Size PageSize
        {
            get
            {
                return MyPageSize;
            }
        }

        public Size InnerPageSize
        {
            get
            {
                return MyInnerPageSize;
            }
        }

        public void Dispose()
        {
            // The operation is released and cleared, so a second Dispose call does nothing.
            if (MyPrinter != null)
            {
                MyPrinter.Dispose();
                MyPrinter = null;
            }
        }
    }
}
