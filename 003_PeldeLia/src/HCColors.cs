/*
 * Holds a fixed palette of named HCColor values as public static fields and turns a color name
 * string into one of them. FromName returns the caller's fallback for a null, empty or unknown
 * name. Otherwise it passes the name through Tools.StringToLower and looks the result up in a
 * private dictionary. That dictionary is built on the first lookup with a non-empty name and
 * stores the very HCColor objects held by the fields, under lowercase keys. Because it is filled
 * only once, assigning a new value to a field after that first lookup changes the field but not
 * what FromName returns for that name.
 */
using System.Collections.Generic;

namespace PeldeLia
{
    /// <summary>
    /// A static-only palette: code can read a color directly, as HCColors.Red, or look it up by
    /// text through FromName. Both routes reach the same HCColor objects once the lookup table
    /// exists. The class has no instance state, so creating an HCColors object gives access to
    /// nothing beyond what the static members already offer.
    /// </summary>
    public class HCColors
    {
        // Colors from http://msdn.microsoft.com/en-us/library/system.drawing.color_members.aspx
        public static HCColor Transparent = new HCColor(0, 255, 255, 255);
        public static HCColor AliceBlue = new HCColor(240, 248, 255);
        public static HCColor AntiqueWhite = new HCColor(250, 235, 215);
        /// <summary>
        /// Aqua and Cyan are built from the same three values (0, 255, 255) but are separate
        /// objects created by separate constructor calls. Whether they compare as equal depends on
        /// how HCColor defines equality. Fuchsia and Magenta form a second such pair with (255, 0,
        /// 255).
        /// </summary>
        public static HCColor Aqua = new HCColor(0, 255, 255);
        public static HCColor Aquamarine = new HCColor(127, 255, 212);
        public static HCColor Azure = new HCColor(240, 255, 255);
        public static HCColor Beige = new HCColor(245, 245, 220);
        public static HCColor Bisque = new HCColor(255, 228, 196);
        public static HCColor Black = new HCColor(0, 0, 0);
        public static HCColor BlanchedAlmond = new HCColor(255, 235, 205);
        public static HCColor Blue = new HCColor(0, 0, 255);
        public static HCColor BlueViolet = new HCColor(138, 43, 226);
        public static HCColor Brown = new HCColor(165, 42, 42);
        public static HCColor BurlyWood = new HCColor(222, 184, 135);
        public static HCColor CadetBlue = new HCColor(95, 158, 160);
        public static HCColor Chartreuse = new HCColor(127, 255, 0);
        public static HCColor Chocolate = new HCColor(210, 105, 30);
        public static HCColor Coral = new HCColor(255, 127, 80);
        public static HCColor CornflowerBlue = new HCColor(100, 149, 237);
        public static HCColor Cornsilk = new HCColor(255, 248, 220);
        public static HCColor Crimson = new HCColor(220, 20, 60);
        public static HCColor Cyan = new HCColor(0, 255, 255);
        public static HCColor DarkBlue = new HCColor(0, 0, 139);
        public static HCColor DarkCyan = new HCColor(0, 139, 139);
        public static HCColor DarkGoldenrod = new HCColor(184, 134, 11);
        public static HCColor DarkGray = new HCColor(169, 169, 169);
        public static HCColor DarkGreen = new HCColor(0, 100, 0);
        public static HCColor DarkKhaki = new HCColor(189, 183, 107);
        public static HCColor DarkMagenta = new HCColor(139, 0, 139);
        public static HCColor DarkOliveGreen = new HCColor(85, 107, 47);
        public static HCColor DarkOrange = new HCColor(255, 140, 0);
        public static HCColor DarkOrchid = new HCColor(153, 50, 204);
        public static HCColor DarkRed = new HCColor(139, 0, 0);
        public static HCColor DarkSalmon = new HCColor(233, 150, 122);
        public static HCColor DarkSeaGreen = new HCColor(143, 188, 139);
        public static HCColor DarkSlateBlue = new HCColor(72, 61, 139);
        public static HCColor DarkSlateGray = new HCColor(47, 79, 79);
        public static HCColor DarkTurquoise = new HCColor(0, 206, 209);
        public static HCColor DarkViolet = new HCColor(148, 0, 211);
        public static HCColor DeepPink = new HCColor(255, 20, 147);
        public static HCColor DeepSkyBlue = new HCColor(0, 191, 255);
        public static HCColor DimGray = new HCColor(105, 105, 105);
        public static HCColor DodgerBlue = new HCColor(30, 144, 255);
        public static HCColor Firebrick = new HCColor(178, 34, 34);
        public static HCColor FloralWhite = new HCColor(255, 250, 240);
        public static HCColor ForestGreen = new HCColor(34, 139, 34);
        public static HCColor Fuchsia = new HCColor(255, 0, 255);
        public static HCColor Gainsboro = new HCColor(220, 220, 220);
        public static HCColor GhostWhite = new HCColor(248, 248, 255);
        public static HCColor Gold = new HCColor(255, 215, 0);
        public static HCColor Goldenrod = new HCColor(218, 165, 32);
        public static HCColor Gray = new HCColor(128, 128, 128);
        public static HCColor Green = new HCColor(0, 128, 0);
        public static HCColor GreenYellow = new HCColor(173, 255, 47);
        public static HCColor Honeydew = new HCColor(240, 255, 240);
        public static HCColor HotPink = new HCColor(255, 105, 180);
        public static HCColor IndianRed = new HCColor(205, 92, 92);
        public static HCColor Indigo = new HCColor(75, 0, 130);
        public static HCColor Ivory = new HCColor(255, 255, 240);
        public static HCColor Khaki = new HCColor(240, 230, 140);
        public static HCColor Lavender = new HCColor(230, 230, 250);
        public static HCColor LavenderBlush = new HCColor(255, 240, 245);
        public static HCColor LawnGreen = new HCColor(124, 252, 0);
        public static HCColor LemonChiffon = new HCColor(255, 250, 205);
        public static HCColor LightBlue = new HCColor(173, 216, 230);
        public static HCColor LightCoral = new HCColor(240, 128, 128);
        public static HCColor LightCyan = new HCColor(224, 255, 255);
        public static HCColor LightGoldenrodYellow = new HCColor(250, 250, 210);
        public static HCColor LightGray = new HCColor(211, 211, 211);
        public static HCColor LightGreen = new HCColor(144, 238, 144);
        public static HCColor LightPink = new HCColor(255, 182, 193);
        public static HCColor LightSalmon = new HCColor(255, 160, 122);
        public static HCColor LightSeaGreen = new HCColor(32, 178, 170);
        public static HCColor LightSkyBlue = new HCColor(135, 206, 250);
        public static HCColor LightSlateGray = new HCColor(119, 136, 153);
        public static HCColor LightSteelBlue = new HCColor(176, 196, 222);
        public static HCColor LightYellow = new HCColor(255, 255, 224);
        public static HCColor Lime = new HCColor(0, 255, 0);
        public static HCColor LimeGreen = new HCColor(50, 205, 50);
        public static HCColor Linen = new HCColor(250, 240, 230);
        public static HCColor Magenta = new HCColor(255, 0, 255);
        public static HCColor Maroon = new HCColor(128, 0, 0);
        public static HCColor MediumAquamarine = new HCColor(102, 205, 170);
        public static HCColor MediumBlue = new HCColor(0, 0, 205);
        public static HCColor MediumOrchid = new HCColor(186, 85, 211);
        public static HCColor MediumPurple = new HCColor(147, 112, 219);
        public static HCColor MediumSeaGreen = new HCColor(60, 179, 113);
        public static HCColor MediumSlateBlue = new HCColor(123, 104, 238);
        public static HCColor MediumSpringGreen = new HCColor(0, 250, 154);
        public static HCColor MediumTurquoise = new HCColor(72, 209, 204);
        public static HCColor MediumVioletRed = new HCColor(199, 21, 133);
        public static HCColor MidnightBlue = new HCColor(25, 25, 112);
        public static HCColor MintCream = new HCColor(245, 255, 250);
        public static HCColor MistyRose = new HCColor(255, 228, 225);
        public static HCColor Moccasin = new HCColor(255, 228, 181);
        public static HCColor NavajoWhite = new HCColor(255, 222, 173);
        public static HCColor Navy = new HCColor(0, 0, 128);
        public static HCColor OldLace = new HCColor(253, 245, 230);
        public static HCColor Olive = new HCColor(128, 128, 0);
        public static HCColor OliveDrab = new HCColor(107, 142, 35);
        public static HCColor Orange = new HCColor(255, 165, 0);
        public static HCColor OrangeRed = new HCColor(255, 69, 0);
        public static HCColor Orchid = new HCColor(218, 112, 214);
        public static HCColor PaleGoldenrod = new HCColor(238, 232, 170);
        public static HCColor PaleGreen = new HCColor(152, 251, 152);
        public static HCColor PaleTurquoise = new HCColor(175, 238, 238);
        public static HCColor PaleVioletRed = new HCColor(219, 112, 147);
        public static HCColor PapayaWhip = new HCColor(255, 239, 213);
        public static HCColor PeachPuff = new HCColor(255, 218, 185);
        public static HCColor Peru = new HCColor(205, 133, 63);
        public static HCColor Pink = new HCColor(255, 192, 203);
        public static HCColor Plum = new HCColor(221, 160, 221);
        public static HCColor PowderBlue = new HCColor(176, 224, 230);
        public static HCColor Purple = new HCColor(128, 0, 128);
        public static HCColor Red = new HCColor(255, 0, 0);
        public static HCColor RosyBrown = new HCColor(188, 143, 143);
        public static HCColor RoyalBlue = new HCColor(65, 105, 225);
        public static HCColor SaddleBrown = new HCColor(139, 69, 19);
        public static HCColor Salmon = new HCColor(250, 128, 114);
        public static HCColor SandyBrown = new HCColor(244, 164, 96);
        public static HCColor SeaGreen = new HCColor(46, 139, 87);
        public static HCColor SeaShell = new HCColor(255, 245, 238);
        public static HCColor Sienna = new HCColor(160, 82, 45);
        public static HCColor Silver = new HCColor(192, 192, 192);
        public static HCColor SkyBlue = new HCColor(135, 206, 235);
        public static HCColor SlateBlue = new HCColor(106, 90, 205);
        public static HCColor SlateGray = new HCColor(112, 128, 144);
        public static HCColor Snow = new HCColor(255, 250, 250);
        public static HCColor SpringGreen = new HCColor(0, 255, 127);
        public static HCColor SteelBlue = new HCColor(70, 130, 180);
        public static HCColor Tan = new HCColor(210, 180, 140);
        public static HCColor Teal = new HCColor(0, 128, 128);
        public static HCColor Thistle = new HCColor(216, 191, 216);
        public static HCColor Tomato = new HCColor(255, 99, 71);
        public static HCColor Turquoise = new HCColor(64, 224, 208);
        public static HCColor Violet = new HCColor(238, 130, 238);
        public static HCColor Wheat = new HCColor(245, 222, 179);
        /// <summary>
        /// These fields are public, static and not readonly, so any code can assign a new HCColor
        /// to them. An assignment made before the first FromName call with a non-empty name is
        /// copied into the lookup table. An assignment made after that call is seen only by direct
        /// field access.
        /// </summary>
        public static HCColor White = new HCColor(255, 255, 255);
        public static HCColor WhiteSmoke = new HCColor(245, 245, 245);
        public static HCColor Yellow = new HCColor(255, 255, 0);
        public static HCColor YellowGreen = new HCColor(154, 205, 50);

        /// <summary>
        /// Name-to-color table, shared by all callers. It stays null until FromName first receives
        /// a non-empty name, and it is never cleared or rebuilt after that. Its values are the
        /// objects held in the fields above at the moment it is filled, not new copies.
        /// </summary>
        static Dictionary<string, HCColor> MyColors = null;

        /// <summary>
        /// Resolves Name to a palette color and falls back to Default when nothing matches. Default
        /// is returned exactly as passed, so a caller may pass null and test the result for null to
        /// detect an unknown name. For example, FromName("Red", Black) returns the Red object built
        /// from (255, 0, 0). FromName("", White) returns White without building the table, and
        /// FromName("notacolor", null) returns null.
        /// </summary>
        public static HCColor FromName(string Name, HCColor Default)
        {
            // Null and empty names return Default before the table is built. A name made only of
            // spaces is not caught here and goes on to the lookup, where it matches no key and so
            // also ends at Default.
            if (string.IsNullOrEmpty(Name))
            {
                return Default;
            }

            // The table is built lazily on the first non-empty lookup. Programs that only read the
            // fields directly never allocate it, and later calls skip straight to the lookup.
            if (MyColors == null)
            {
                // The table is assigned to the shared field before any entry is added. If an Add
                // throws partway through, MyColors stays non-null but only partly filled. Every
                // later call then skips this block and misses the names that were never added.
                MyColors = new Dictionary<string, HCColor>();
                // One key for each field above, in the same order: 141 entries. Every key is
                // lowercase letters only, with no spaces or hyphens. Dictionary.Add throws
                // ArgumentException on a repeated key, so a new color needs a key that is not
                // already listed, or the first non-empty FromName call will fail. A field left out
                // of this list can still be read directly but can never be found by name.
                MyColors.Add("transparent", Transparent);
                MyColors.Add("aliceblue", AliceBlue);
                MyColors.Add("antiquewhite", AntiqueWhite);
                MyColors.Add("aqua", Aqua);
                MyColors.Add("aquamarine", Aquamarine);
                MyColors.Add("azure", Azure);
                MyColors.Add("beige", Beige);
                MyColors.Add("bisque", Bisque);
                MyColors.Add("black", Black);
                MyColors.Add("blanchedalmond", BlanchedAlmond);
                MyColors.Add("blue", Blue);
                MyColors.Add("blueviolet", BlueViolet);
                MyColors.Add("brown", Brown);
                MyColors.Add("burlywood", BurlyWood);
                MyColors.Add("cadetblue", CadetBlue);
                MyColors.Add("chartreuse", Chartreuse);
                MyColors.Add("chocolate", Chocolate);
                MyColors.Add("coral", Coral);
                MyColors.Add("cornflowerblue", CornflowerBlue);
                MyColors.Add("cornsilk", Cornsilk);
                MyColors.Add("crimson", Crimson);
                // Adding a key here is what makes a color reachable by name; the field on its own
                // is not enough. Aliases such as "cyan" and "aqua" each have their own key, and
                // each key points at its own field's object.
                MyColors.Add("cyan", Cyan);
                MyColors.Add("darkblue", DarkBlue);
                MyColors.Add("darkcyan", DarkCyan);
                MyColors.Add("darkgoldenrod", DarkGoldenrod);
                MyColors.Add("darkgray", DarkGray);
                MyColors.Add("darkgreen", DarkGreen);
                MyColors.Add("darkkhaki", DarkKhaki);
                MyColors.Add("darkmagenta", DarkMagenta);
                MyColors.Add("darkolivegreen", DarkOliveGreen);
                MyColors.Add("darkorange", DarkOrange);
                MyColors.Add("darkorchid", DarkOrchid);
                MyColors.Add("darkred", DarkRed);
                MyColors.Add("darksalmon", DarkSalmon);
                MyColors.Add("darkseagreen", DarkSeaGreen);
                MyColors.Add("darkslateblue", DarkSlateBlue);
                MyColors.Add("darkslategray", DarkSlateGray);
                MyColors.Add("darkturquoise", DarkTurquoise);
                MyColors.Add("darkviolet", DarkViolet);
                MyColors.Add("deeppink", DeepPink);
                MyColors.Add("deepskyblue", DeepSkyBlue);
                MyColors.Add("dimgray", DimGray);
                MyColors.Add("dodgerblue", DodgerBlue);
                MyColors.Add("firebrick", Firebrick);
                MyColors.Add("floralwhite", FloralWhite);
                MyColors.Add("forestgreen", ForestGreen);
                MyColors.Add("fuchsia", Fuchsia);
                MyColors.Add("gainsboro", Gainsboro);
                MyColors.Add("ghostwhite", GhostWhite);
                MyColors.Add("gold", Gold);
                MyColors.Add("goldenrod", Goldenrod);
                MyColors.Add("gray", Gray);
                MyColors.Add("green", Green);
                MyColors.Add("greenyellow", GreenYellow);
                MyColors.Add("honeydew", Honeydew);
                MyColors.Add("hotpink", HotPink);
                MyColors.Add("indianred", IndianRed);
                MyColors.Add("indigo", Indigo);
                MyColors.Add("ivory", Ivory);
                MyColors.Add("khaki", Khaki);
                MyColors.Add("lavender", Lavender);
                MyColors.Add("lavenderblush", LavenderBlush);
                MyColors.Add("lawngreen", LawnGreen);
                MyColors.Add("lemonchiffon", LemonChiffon);
                MyColors.Add("lightblue", LightBlue);
                MyColors.Add("lightcoral", LightCoral);
                MyColors.Add("lightcyan", LightCyan);
                MyColors.Add("lightgoldenrodyellow", LightGoldenrodYellow);
                MyColors.Add("lightgray", LightGray);
                MyColors.Add("lightgreen", LightGreen);
                MyColors.Add("lightpink", LightPink);
                MyColors.Add("lightsalmon", LightSalmon);
                MyColors.Add("lightseagreen", LightSeaGreen);
                MyColors.Add("lightskyblue", LightSkyBlue);
                MyColors.Add("lightslategray", LightSlateGray);
                MyColors.Add("lightsteelblue", LightSteelBlue);
                MyColors.Add("lightyellow", LightYellow);
                MyColors.Add("lime", Lime);
                MyColors.Add("limegreen", LimeGreen);
                MyColors.Add("linen", Linen);
                MyColors.Add("magenta", Magenta);
                MyColors.Add("maroon", Maroon);
                MyColors.Add("mediumaquamarine", MediumAquamarine);
                MyColors.Add("mediumblue", MediumBlue);
                MyColors.Add("mediumorchid", MediumOrchid);
                MyColors.Add("mediumpurple", MediumPurple);
                MyColors.Add("mediumseagreen", MediumSeaGreen);
                MyColors.Add("mediumslateblue", MediumSlateBlue);
                MyColors.Add("mediumspringgreen", MediumSpringGreen);
                MyColors.Add("mediumturquoise", MediumTurquoise);
                MyColors.Add("mediumvioletred", MediumVioletRed);
                MyColors.Add("midnightblue", MidnightBlue);
                MyColors.Add("mintcream", MintCream);
                MyColors.Add("mistyrose", MistyRose);
                MyColors.Add("moccasin", Moccasin);
                MyColors.Add("navajowhite", NavajoWhite);
                MyColors.Add("navy", Navy);
                MyColors.Add("oldlace", OldLace);
                MyColors.Add("olive", Olive);
                MyColors.Add("olivedrab", OliveDrab);
                MyColors.Add("orange", Orange);
                MyColors.Add("orangered", OrangeRed);
                MyColors.Add("orchid", Orchid);
                MyColors.Add("palegoldenrod", PaleGoldenrod);
                MyColors.Add("palegreen", PaleGreen);
                MyColors.Add("paleturquoise", PaleTurquoise);
                MyColors.Add("palevioletred", PaleVioletRed);
                MyColors.Add("papayawhip", PapayaWhip);
                MyColors.Add("peachpuff", PeachPuff);
                MyColors.Add("peru", Peru);
                MyColors.Add("pink", Pink);
                MyColors.Add("plum", Plum);
                MyColors.Add("powderblue", PowderBlue);
                MyColors.Add("purple", Purple);
                MyColors.Add("red", Red);
                MyColors.Add("rosybrown", RosyBrown);
                MyColors.Add("royalblue", RoyalBlue);
                MyColors.Add("saddlebrown", SaddleBrown);
                MyColors.Add("salmon", Salmon);
                MyColors.Add("sandybrown", SandyBrown);
                MyColors.Add("seagreen", SeaGreen);
                MyColors.Add("seashell", SeaShell);
                MyColors.Add("sienna", Sienna);
                MyColors.Add("silver", Silver);
                MyColors.Add("skyblue", SkyBlue);
                MyColors.Add("slateblue", SlateBlue);
                MyColors.Add("slategray", SlateGray);
                MyColors.Add("snow", Snow);
                MyColors.Add("springgreen", SpringGreen);
                MyColors.Add("steelblue", SteelBlue);
                MyColors.Add("tan", Tan);
                MyColors.Add("teal", Teal);
                MyColors.Add("thistle", Thistle);
                MyColors.Add("tomato", Tomato);
                MyColors.Add("turquoise", Turquoise);
                MyColors.Add("violet", Violet);
                MyColors.Add("wheat", Wheat);
                MyColors.Add("white", White);
                MyColors.Add("whitesmoke", WhiteSmoke);
                MyColors.Add("yellow", Yellow);
                // Last entry of the one-time fill. After the block ends, the contents of the table
                // are fixed for the life of the process, because nothing else in the class adds to
                // it or removes from it.
                MyColors.Add("yellowgreen", YellowGreen);
            }

            // The keys are stored in lowercase, so a lookup succeeds only when the text returned
            // by Tools.StringToLower equals a key character for character. Surrounding spaces,
            // inner spaces or hyphens are not stripped here, so a converted name such as "dark
            // red" finds no key and the call returns Default. The caller's own string variable is
            // not affected; only the parameter copy is reassigned.
            Name = Tools.StringToLower(Name);
            // ContainsKey followed by the indexer means two hash lookups on a hit, but it never
            // throws KeyNotFoundException. A missing key simply falls through to the Default
            // return below.
            if(MyColors.ContainsKey(Name))
            {
                return MyColors[Name];
            }

            // Reached only for a non-empty name that matches no key after conversion. This is the
            // same result a null or empty name gets, so callers cannot tell an unknown name apart
            // from an empty one by the return value unless they pass a Default they can recognise.
            return Default;
        }
    }
}
