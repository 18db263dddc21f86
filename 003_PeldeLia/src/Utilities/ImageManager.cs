/*
 * Keeps two static registries, one of images and one of icons, each keyed by string id, and builds
 * a set of custom cursors from registered images. Each cursor getter looks up a fixed image id
 * through Get, so that image must be added with Add before the getter is first called. The cursor
 * is then cached in its public field. GetIconFromImage links the two registries: it wraps a
 * registered image in an icon and stores it in the icon registry under the same id.
 */
using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.Collections.Generic;
using System.Drawing;
using MonoMac.ObjCRuntime;
using PeldeLia;

namespace PeldeLia.Utilities
{
    public class ImageManager
    {
        /// <summary>
        /// Cursor caches stay null until their getter first runs; because they are public, setting
        /// one back to null makes the next getter call rebuild it from the current image.
        /// </summary>
        public static NSCursor MySizeAllCursor = null;
        public static NSCursor MySizeNSCursor = null;
        public static NSCursor MySizeWECursor = null;
        public static NSCursor MySizeSWNECursor = null;
        public static NSCursor MySizeNWSECursor = null;
        public static NSCursor MyDragCopyCursor = null;
        public static NSCursor MyDragNoneCursor = null;
        public static NSCursor MyNoneCursor = null;
        //Images
        private static Dictionary<string, HCImage> MyImages = new Dictionary<string, HCImage>();
        /// <summary>
        /// Filled either directly through AddIcon or as a cache by GetIconFromImage, which can
        /// leave icon and image registered under the same id.
        /// </summary>
        private static Dictionary<string, HCIcon> MyIcons = new Dictionary<string, HCIcon>();

        public ImageManager()
        {
        }

        public static NSCursor GetSizeAllCursor()
        {
            if (MySizeAllCursor == null)
            {
                // Builds the cursor from the native form of the registered image, with opaque
                // white and a fully transparent colour as the foreground and background colour
                // hints, and the hot spot 11 pixels in on each axis; every getter below uses these
                // same values.
                MySizeAllCursor = new NSCursor(ImageManager.Get("Resize").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MySizeAllCursor;
        }

        public static NSCursor GetSizeNSCursor()
        {
            if (MySizeNSCursor == null)
            {
                MySizeNSCursor = new NSCursor(ImageManager.Get("ResizeNS").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MySizeNSCursor;
        }

        public static NSCursor GetSizeWECursor()
        {

            if (MySizeWECursor == null)
            {
                MySizeWECursor = new NSCursor(ImageManager.Get("ResizeWE").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MySizeWECursor;
        }

        public static NSCursor GetSizeSWNECursor()
        {
            if (MySizeSWNECursor == null)
            {
                MySizeSWNECursor = new NSCursor(ImageManager.Get("ResizeSWNE").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MySizeSWNECursor;
        }

        public static NSCursor GetSizeNWSECursor()
        {
            if (MySizeNWSECursor == null)
            {
                MySizeNWSECursor = new NSCursor(ImageManager.Get("ResizeNWSE").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MySizeNWSECursor;
        }

        public static NSCursor GetDragNoneCursor()
        {
            if (MyDragNoneCursor == null)
            {
                MyDragNoneCursor = new NSCursor(ImageManager.Get("DragNone").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MyDragNoneCursor;
        }

        public static NSCursor GetDragCopyCursor()
        {
            if (MyDragCopyCursor == null)
            {
                MyDragCopyCursor = new NSCursor(ImageManager.Get("DragCopy").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MyDragCopyCursor;
        }

        public static NSCursor GetNoneCursor()
        {
            if (MyNoneCursor == null)
            {
                MyNoneCursor = new NSCursor(ImageManager.Get("MacNone").ToNative(),
                    NSColor.FromCalibratedRgba(1, 1, 1, 1), NSColor.FromCalibratedRgba(1, 0, 0, 0), new PointF(11, 11));
            }
            return MyNoneCursor;
        }

        /// <summary>
        /// First registration wins: a second Add with an id already present is silently ignored, so
        /// it cannot replace an image. A null id throws from Dictionary.ContainsKey.
        /// </summary>
        public static void Add(string NewId, HCImage NewImage)
        {
            if (!MyImages.ContainsKey(NewId))
            {
                MyImages.Add(NewId, NewImage);
            }
        }

        /// <summary>
        /// A null or unknown id is logged to the console and gives null, so callers such as the
        /// cursor getters receive null when an image was never registered.
        /// </summary>
        public static HCImage Get(string NewId)
        {
            if ((NewId != null) && (MyImages.ContainsKey(NewId)))
            {
                return MyImages[NewId];
            }
            Console.WriteLine("Image not found : " + NewId);
            return null;
        }

        public static void AddIcon(string NewId, HCIcon NewImage)
        {
            if (!MyIcons.ContainsKey(NewId))
            {
                MyIcons.Add(NewId, NewImage);
            }
        }

        /// <summary>
        /// Reads only the icon registry and never builds an icon from an image; a miss returns null
        /// without logging.
        /// </summary>
        public static HCIcon GetIcon(string NewId)
        {
            if (MyIcons.ContainsKey(NewId))
            {
                return MyIcons[NewId];
            }
            return null;
        }

        /// <summary>
        /// The icon cache is checked first, so an icon already built or added for this id is
        /// returned unchanged. Otherwise a registered image is wrapped and stored. For example, the
        /// first call for an id that has only an image creates and caches a new icon, and a second
        /// call returns that same instance.
        /// </summary>
        public static HCIcon GetIconFromImage(string NewId)
        {
            if (MyIcons.ContainsKey(NewId))
            {
                return MyIcons[NewId];
            }
            if (MyImages.ContainsKey(NewId))
            {
                HCImage MyImage = MyImages[NewId];
                HCIcon T = new HCIcon(MyImage);
                MyIcons.Add(NewId, T);
                return T;
            }
            Console.WriteLine("Icon not found : " + NewId);
            return null;
        }

        /// <summary>
        /// On a cache miss, NewSmallId must also name a registered image, because it is read with
        /// the indexer, which throws KeyNotFoundException for an unknown id. The icon is cached
        /// under NewId only.
        /// </summary>
        public static HCIcon GetIconFromImage(string NewId, string NewSmallId)
        {
            if (MyIcons.ContainsKey(NewId))
            {
                return MyIcons[NewId];
            }
            if (MyImages.ContainsKey(NewId))
            {
                HCImage MyImage = MyImages[NewId];
            HCImage MyImageSmall = MyImages[NewSmallId];
                HCIcon T = new HCIcon(MyImage);
                MyIcons.Add(NewId, T);
                return T;
            }
            Console.WriteLine("Icon not found : " + NewId);
            return null;
        }
    }
}
