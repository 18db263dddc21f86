/*
 * Generates script text that, when run, builds the browser-side functions that show and hide
 * sprites and that switch and lay out scenes. Each output fragment is written as a B+="…"
 * statement. The bare if(IE…) lines between them are not quoted, so they run while that script
 * executes and choose which variant of a statement gets appended. Export-time flags and the
 * movie's scale mode, size, clip setting, ambient colour and scene count decide which statements
 * exist at all, so the emitted parameter lists and arithmetic are fixed per movie. ShowSprite maps
 * a sprite's centre and size from movie units to page pixels and writes one cssText, and
 * HideSprite clears it. LoadScene, NextScene and PreviousScene swap the active scene and call
 * ShowScene, which sizes the scene container to agree with the sprite offsets ShowSprite applies.
 */
using System;

using LordaNo;
using LordaNo.Animation;

using PeldeLia;

namespace DalraNia.Exporters
{
    internal partial class HTMLExporter
    {
        /// <summary>
        /// Only the choice of fragments happens at export time; all the arithmetic below runs later
        /// in the browser. MyMovie supplies the scale mode, width, height, clip flag, scene count
        /// and ambient colour, and these are baked into the text as literals. ER is placed inside
        /// every quoted fragment and E after every statement, so both must be valid at those
        /// positions.
        /// </summary>
        private static string ShowHideSprite(Movie MyMovie, string E, string ER, string Name, string ImageFolderName)
        {
            // Every fragment is appended in order to one builder, and the emitted functions are a
            // flat run of statements. An opening brace written by one Append is often closed by a
            // later one, so brace pairs must stay balanced whenever a line is added, moved or
            // removed.
            HCStringBuilder HtmlBuilder = new HCStringBuilder();
            // ShowSprite's parameter list depends on HasSkew and HasPivot: the optional pairs go
            // between Angle and FontSize. Every emitted call to this function must therefore be
            // built with the same flags, or FontSize and BorderWidth receive the wrong positional
            // arguments.
            HtmlBuilder.Append("B+=\"function " + GetFunctionName("ShowSprite") + "(Type,Div,X,Y,Width,Height,Opacity,Angle");
            if (HasSkew) { HtmlBuilder.Append(",SkewX,SkewY"); }
            if (HasPivot) { HtmlBuilder.Append(",CAngle,CRadius"); }
            HtmlBuilder.Append(",FontSize,BorderWidth");
            // The header fragment leaves the function body open; it is closed by the lone brace
            // appended just before HideSprite is written.
            HtmlBuilder.Append("){" + ER + "\";" + E);

            // A fully transparent sprite only has its display set to the Hidden value and returns
            // before any style is built. Its earlier cssText, position and size stay as they were,
            // and a later call with nonzero opacity rebuilds all of them.
            HtmlBuilder.Append("B+=\"if(Opacity==0){Div.style.display=" + GetVariableName("Hidden") + ";return;}" + ER + "\";" + E);
            // With a pivot, the sprite centre moves along a circle of radius CRadius around the
            // given X,Y at angle CAngle plus the sprite's own Angle, converted with the Rad
            // multiplier before cos and sin. For example, CRadius 10 with CA equal to 0 adds 10 to
            // X and 0 to Y. A CRadius of 0 or less leaves X and Y unchanged. This runs before
            // scaling, so CRadius is in movie units.
            if (HasPivot) { HtmlBuilder.Append("B+=\"if(CRadius>0){var CA=(CAngle+Angle)*" + GetVariableName("Rad") + ";X+=CRadius*Math.cos(CA);Y+=CRadius*Math.sin(CA);}" + ER + "\";" + E); }
            // Style is a shared variable that collects this call's CSS. It is reset on every call,
            // either from the element or to an empty string, so nothing built by an earlier
            // ShowSprite or HideSprite call leaks into the final cssText.
            if (HasCustomStyles)
            {
                // A cstyle attribute on the element becomes the starting style when it is present
                // and non-empty. The JavaScript truthiness test treats both null and "" as absent.
                // The transforms, filters and sizes below are appended after it.
                HtmlBuilder.Append("B+=\"var NewS=Div.getAttribute(\\\"cstyle\\\");" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"if(NewS){" + GetVariableName("Style") + "=NewS;}else{" + GetVariableName("Style") + "=\\\"\\\";}" + ER + "\";" + E);
            }
            else
            {
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=\\\"\\\";" + ER + "\";" + E);
            }
            // A negative Width or Height marks a mirrored sprite. The extent is made positive
            // first, so the font, rotation and layout rules further down all work with positive
            // sizes. Then a mirror is added to Style for that axis.
            if (HasFlipV || HasFlipH)
            {
                HtmlBuilder.Append("B+=\"if(Width<0){Width=-Width;" + ER + "\";" + E);
                // This unquoted if runs in the generating script, not inside ShowSprite. It
                // decides which of the two B+= lines is appended, depending on IE at that stage,
                // so the built function holds only one variant. The same pattern recurs at every
                // bare IE test below.
                HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
                // In the IE>-1&&IE<9 branch, the BasicImage mirror filter is added through
                // AddFilter and Angle is negated, which changes the rotation emitted later for
                // that branch. The other branch only adds scaleX(-1) through AddTransform and
                // leaves Angle alone.
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddFilter") + "(" + GetVariableName("Style") + ",\\\"BasicImage(mirror=1)\\\");Angle=-Angle;" + ER + "\";" + E);
                HtmlBuilder.Append("}else{" + E);
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddTransform") + "(" + GetVariableName("Style") + ",\\\"scaleX(-1)\\\");" + ER + "\";" + E);
                HtmlBuilder.Append("}" + E);
                HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);

                // The vertical flip repeats the same steps. The IE>-1&&IE<9 branch combines
                // rotation=2 with mirror=1 and negates Angle again. A sprite with both Width and
                // Height negative therefore ends up with its original Angle sign in that branch.
                HtmlBuilder.Append("B+=\"if(Height<0){Height=-Height;" + ER + "\";" + E);
                HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddFilter") + "(" + GetVariableName("Style") + ",\\\"BasicImage(rotation=2, mirror=1)\\\");Angle=-Angle;" + ER + "\";" + E);
                HtmlBuilder.Append("}else{" + E);
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddTransform") + "(" + GetVariableName("Style") + ",\\\"scaleY(-1)\\\");" + ER + "\";" + E);
                HtmlBuilder.Append("}" + E);
                HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
            }
            // A negative FontSize asks for a size derived from the sprite box: it is multiplied by
            // minus the smaller of Width/200 and Height/50. For FontSize -20 with a 100 by 100
            // box, the factor is min(0.5, 2) = 0.5, giving 10. This runs after the flip
            // correction, so both extents are positive. It also runs before the scale-mode step,
            // which multiplies the result by PScale again.
            HtmlBuilder.Append("B+=\"if(FontSize<0){FontSize*=-Math.min(Width/200,Height/50);}" + ER + "\";" + E);

            // Maps the sprite from movie units to page pixels according to the scale mode fixed at
            // export time. Modes with no case here, such as None and TopLeft, leave X, Y, the
            // size, FontSize and BorderWidth untouched. Clip is read here from MyMovie, while
            // ShowScene receives it as an argument, so the two only agree when ShowScene's caller
            // passes the same value, as LoadScene does.
            switch (MyMovie.Scale)
            {
                case MovieScale.Center:
                    // Without clipping, Center shifts every sprite by half of the spare page space
                    // and does not scale. With PageWidth 1000 and a movie 600 wide, X grows by
                    // 200. With clipping, ShowScene centres the container instead and sprites keep
                    // their movie coordinates.
                    if (!MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.Stretch:
                case MovieScale.HorizontalDocument:
                case MovieScale.VerticalDocument:
                    // The stretch-like modes scale each axis by its own ratio, so the movie fills
                    // the page exactly and may be distorted. For a 1000 by 500 page and a 500 by
                    // 500 movie, ScaleX is 2, ScaleY is 1 and PScale is 1, so X 100 becomes 200
                    // while Y is unchanged.
                    HtmlBuilder.Append("B+=\"var ScaleX=(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var ScaleY=(" + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(ScaleX,ScaleY);" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"X*=ScaleX;Y*=ScaleY;" + ER + "\";" + E);
                    // BorderWidth and FontSize use the uniform PScale, but Width and Height use
                    // the per-axis ratios. The box therefore stretches with the page while text
                    // and stroke thickness grow only by the smaller ratio.
                    HtmlBuilder.Append("B+=\"BorderWidth*=" + GetVariableName("PScale") + ";FontSize*=" + GetVariableName("PScale") + ";Width*=ScaleX;Height*=ScaleY;" + ER + "\";" + E);
                    break;
                case MovieScale.Fit:
                    // Fit takes the smaller ratio, so the whole scaled movie fits inside the page
                    // on both axes.
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // Without clipping, the scaled movie is centred: offset = (page size -
                        // scaled movie size) / 2, added to the scaled coordinate. For a 1000 by
                        // 500 page and a 400 by 400 movie, PScale is min(2.5, 1.25) = 1.25 and the
                        // scaled movie is 500 by 500. That gives X = 250 + X*1.25 and Y = 0 +
                        // Y*1.25, so X 10 becomes 262.5.
                        HtmlBuilder.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * " + GetVariableName("PScale") + ")) / 2 + (X * " + GetVariableName("PScale") + "); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * " + GetVariableName("PScale") + ")) / 2 + (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    // Width and Height are scaled after X and Y. NewLeft and NewTop later subtract
                    // half of these scaled values, so the sprite's centre stays on its scaled
                    // position.
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.Fill:
                    // Fill takes the larger ratio, so the page is always covered and the movie
                    // overflows on one axis. There is no Clip test, and the centring offset turns
                    // negative on the overflowing axis. For a 1000 by 500 page and a 400 by 400
                    // movie, PScale is 2.5 and the scaled movie is 1000 by 1000, so Y = (500 -
                    // 1000)/2 + Y*2.5 = -250 + Y*2.5. ShowScene gives Fill a page-sized container
                    // with overflow hidden, which crops the excess.
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width + "*" + GetVariableName("PScale") + "))/2+(X*" + GetVariableName("PScale") + ");Y=(" + GetVariableName("PageHeight") + "-(" + MyMovie.Height + "*" + GetVariableName("PScale") + "))/2+(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                // The Fit modes share one pattern. PScale is the smaller ratio. When clipping,
                // the scene element is placed by ShowScene and sprites are only scaled. Otherwise
                // the offset for that alignment is added to the scaled coordinates here.
                case MovieScale.FitTopLeft:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // Top-left alignment has no offset, so this unclipped branch produces the
                        // same result as the clipped one.
                        HtmlBuilder.Append("B+=\"X = (X * " + GetVariableName("PScale") + "); Y = (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitTop:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // FitTop centres horizontally only. With the 1000 by 500 page and the 400
                        // by 400 movie, X = (1000 - 500)/2 + X*1.25 = 250 + X*1.25, and Y is only
                        // scaled.
                        HtmlBuilder.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * " + GetVariableName("PScale") + ")) / 2 + (X * " + GetVariableName("PScale") + "); Y = (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitTopRight:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // Right alignment adds the whole spare width rather than half of it: X =
                        // (1000 - 500) + X*1.25 = 500 + X*1.25 for those sizes.
                        HtmlBuilder.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * " + GetVariableName("PScale") + ")) + (X * " + GetVariableName("PScale") + "); Y = (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitRight:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // X takes the whole spare width and Y half the spare height. For a 500 by
                        // 1000 page and a 400 by 400 movie, PScale is min(1.25, 2.5) = 1.25 and
                        // the scaled movie is 500 by 500, so the X offset is 0 and the Y offset is
                        // 250.
                        HtmlBuilder.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * " + GetVariableName("PScale") + ")) + (X * " + GetVariableName("PScale") + "); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * " + GetVariableName("PScale") + ")) / 2 + (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitBottomRight:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // Both axes take the whole spare space, so the scaled movie's bottom-right
                        // corner meets the page's. On the limiting axis the scaled size equals the
                        // page size, so that offset is 0.
                        HtmlBuilder.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * " + GetVariableName("PScale") + ")) + (X * " + GetVariableName("PScale") + "); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * " + GetVariableName("PScale") + ")) + (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitBottom:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // X takes half of the spare width and Y all of the spare height.
                        HtmlBuilder.Append("B+=\"X = (" + GetVariableName("PageWidth") + " - (" + MyMovie.Width + " * " + GetVariableName("PScale") + ")) / 2 + (X * " + GetVariableName("PScale") + "); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * " + GetVariableName("PScale") + ")) + (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitBottomLeft:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // X is only scaled, and Y takes the whole spare height, so the movie sits
                        // in the bottom-left corner.
                        HtmlBuilder.Append("B+=\"X = (X * " + GetVariableName("PScale") + "); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * " + GetVariableName("PScale") + ")) + (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FitLeft:
                    HtmlBuilder.Append("B+=\"var " + GetVariableName("PScale") + "=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    if (MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X*=" + GetVariableName("PScale") + ";Y*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    }
                    else
                    {
                        // X is only scaled, and Y takes half of the spare height.
                        HtmlBuilder.Append("B+=\"X = (X * " + GetVariableName("PScale") + "); Y = (" + GetVariableName("PageHeight") + " - (" + MyMovie.Height + " * " + GetVariableName("PScale") + ")) / 2 + (Y * " + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    }
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                // The unscaled anchor modes do not scale. They only shift sprites by all or half of
                // the spare page space, and only when not clipping. When clipping, ShowScene
                // places the scene element instead.
                case MovieScale.Top:
                    // With PageWidth 1000 and a movie 600 wide, Top adds 200 to X. No scaling
                    // happens, so a page narrower than the movie gives a negative shift.
                    if (!MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.TopRight:
                    if (!MyMovie.Clip)
                    {
                        // TopRight adds the whole spare width, so in the same example X grows by
                        // 400 and Y is unchanged.
                        HtmlBuilder.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ");" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.Right:
                    if (!MyMovie.Clip)
                    {
                        // Right adds the whole spare width to X and half of the spare height to Y.
                        HtmlBuilder.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ");Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.BottomRight:
                    if (!MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ");Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ");" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.Bottom:
                    if (!MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"X+=(" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2;Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ");" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.BottomLeft:
                    if (!MyMovie.Clip)
                    {
                        // BottomLeft leaves X untouched and shifts Y by the full spare height.
                        HtmlBuilder.Append("B+=\"Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ");" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.Left:
                    if (!MyMovie.Clip)
                    {
                        HtmlBuilder.Append("B+=\"Y+=(" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2;" + ER + "\";" + E);
                    }
                    break;
                case MovieScale.FillTopLeft:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // The Fill variants use the larger ratio and have no Clip test. Top-left adds
                    // no offset, so the overflow extends past the right or bottom edge and is
                    // cropped by ShowScene's page-sized container.
                    HtmlBuilder.Append("B+=\"X=(X*" + GetVariableName("PScale") + ");Y=(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillTop:
                    HtmlBuilder.Append("B+=\"var " + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // For a 1000 by 500 page and a 400 by 400 movie, PScale is 2.5 and the scaled
                    // width is 1000, so the X offset is (1000 - 1000)/2 = 0. Y is only scaled,
                    // which leaves the 500 extra pixels below the page.
                    HtmlBuilder.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width + "*" + GetVariableName("PScale") + "))/2+(X*" + GetVariableName("PScale") + ");Y=(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillTopRight:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // X takes the whole spare width, which is zero or negative on the overflowing
                    // axis, so the scaled movie's right edge meets the page's.
                    HtmlBuilder.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width + "*" + GetVariableName("PScale") + "))+(X*" + GetVariableName("PScale") + ");Y=(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillRight:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // X takes the whole spare width and Y half of it, so on the overflowing axis
                    // the excess is split equally above and below.
                    HtmlBuilder.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width + "*" + GetVariableName("PScale") + "))+(X*" + GetVariableName("PScale") + ");Y=(" + GetVariableName("PageHeight") + "-(" + MyMovie.Height + "*" + GetVariableName("PScale") + "))/2+(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillBottomRight:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // With the example sizes, Y = (500 - 1000) + Y*2.5 = -500 + Y*2.5. The movie's
                    // bottom edge meets the page's and its top 500 pixels are cut off.
                    HtmlBuilder.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width + "*" + GetVariableName("PScale") + "))+(X*" + GetVariableName("PScale") + ");Y=(" + GetVariableName("PageHeight") + "-(" + MyMovie.Height + "*" + GetVariableName("PScale") + "))+(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillBottom:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"X=(" + GetVariableName("PageWidth") + "-(" + MyMovie.Width + "*" + GetVariableName("PScale") + "))/2+(X*" + GetVariableName("PScale") + ");Y=(" + GetVariableName("PageHeight") + "-(" + MyMovie.Height + "*" + GetVariableName("PScale") + "))+(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillBottomLeft:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // X is only scaled and Y takes the whole, possibly negative, spare height.
                    HtmlBuilder.Append("B+=\"X=(X*" + GetVariableName("PScale") + ");Y=(" + GetVariableName("PageHeight") + "-(" + MyMovie.Height + "*" + GetVariableName("PScale") + "))+(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
                case MovieScale.FillLeft:
                    HtmlBuilder.Append("B+=\"" + GetVariableName("PScale") + "=Math.max(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // X is only scaled and Y takes half of the spare height.
                    HtmlBuilder.Append("B+=\"X=(X*" + GetVariableName("PScale") + ");Y=(" + GetVariableName("PageHeight") + "-(" + MyMovie.Height + "*" + GetVariableName("PScale") + "))/2+(Y*" + GetVariableName("PScale") + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"FontSize*=" + GetVariableName("PScale") + ";BorderWidth*=" + GetVariableName("PScale") + ";Width*=" + GetVariableName("PScale") + ";Height*=" + GetVariableName("PScale") + ";" + ER + "\";" + E);
                    break;
            }
            if (HasOpacity)
            {
                // Opacity below 100 gets an Alpha filter only in the IE>-1&&IE<9 branch. The other
                // branch sets style.opacity further down, after cssText has been written, because
                // that assignment replaces the whole inline style.
                HtmlBuilder.Append("B+=\"if(Opacity<100){" + ER + "\";" + E);
                HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
                // Opacity stays on its 0 to 100 scale for the filter and is divided by 100 for CSS
                // opacity, so 50 becomes Alpha(opacity=50) here or opacity 0.5 later.
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddFilter") + "(" + GetVariableName("Style") + ",\\\"Alpha(opacity=\\\"+Opacity+\\\")\\\");" + ER + "\";" + E);
                HtmlBuilder.Append("}" + E);
                HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
            }
            if (HasSkew)
            {
                HtmlBuilder.Append("B+=\"if(SkewX!=0||SkewY!=0){" + ER + "\";" + E);
                HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
                // SkewX and SkewY are multiplied by .01 to form the shear terms. In this branch
                // the matrix filter with auto expand grows the element's box, so X and Y are
                // pulled back by half of the added extent. The (1 - 1) terms are zero, which
                // leaves sx = |SkewX*.01|*Height/2 and sy = |SkewY*.01|*Width/2. For SkewX 20 and
                // Height 100, sx is 10, so X drops by 10.
                HtmlBuilder.Append("B+=\"var c = Math.abs(SkewX*.01);var sx = (1 - 1) * (Width/2) + c * (Height/2);var b = Math.abs(SkewY*.01);var sy = b * (Width/2) + (1 - 1) * (Height/2);X-=sx;Y-=sy;" + GetVariableName("Style") + "=" + GetFunctionName("AddFilter") + "(" + GetVariableName("Style") + ",\\\"matrix(M11=1,M12=\\\"+(SkewX*.01)+\\\",M21=\\\"+(SkewY*.01)+\\\",M22=1,sizingMethod='auto expand')\\\");" + ER + "\";" + E);
                HtmlBuilder.Append("}else{" + E);
                // The CSS matrix takes SkewY as its second entry and SkewX as its third. This
                // matches M21 and M12 in the filter form above, so both branches shear the same
                // way.
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddTransform") + "(" + GetVariableName("Style") + ",\\\"matrix(1,\\\"+(SkewY*.01)+\\\",\\\"+(SkewX*.01)+\\\",1,0,0)\\\");" + ER + "\";" + E);
                HtmlBuilder.Append("}" + E);
                HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
            }
            if (HasOpacity || HasSkew)
            {
                HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
                // The runtime test repeats the opacity and skew conditions, so the extra filter is
                // only added when an Alpha or matrix filter may actually be active.
                if (HasSkew)
                {
                    HtmlBuilder.Append("B+=\"if(Opacity<100||SkewX!=0||SkewY!=0){" + ER + "\";" + E);
                }
                else
                {
                    HtmlBuilder.Append("B+=\"if(Opacity<100){" + ER + "\";" + E);
                }
                // A chroma filter keyed on the movie's ambient colour is added, and the background
                // is painted with that same colour. Because chroma makes pixels of its colour
                // transparent, sprite pixels that exactly match the ambient colour also vanish in
                // this branch.
                HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=" + GetFunctionName("AddFilter") + "(" + GetVariableName("Style") + ",\\\"chroma(Color=" + Tools.FromColor(MyMovie.AmbientColor) + ")\\\");" + GetVariableName("Style") + "+=\\\"background-color:" + Tools.FromColor(MyMovie.AmbientColor) + ";\\\";" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                HtmlBuilder.Append("}" + E);
            }
            if (HasRotate)
            {
                HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
                // Angle is normalised with two loops: 725 becomes 5, -30 becomes 330, and exactly
                // 360 is kept because the test is > 360. Shape types rotate through the element's
                // rotation property and give the first child, if there is one, the angle -Angle.
                // Every other type takes the matrix-filter path below.
                HtmlBuilder.Append("B+=\"if(Angle!=0){while(Angle>360){Angle-=360;}while(Angle<0){Angle+=360;}if(Type==" + (int)ShowHideTypes.Shape + "){Div.style.rotation=Angle;if(Div.firstChild!=null){Div.firstChild.angle=-Angle;}}else{" + ER + "\";" + E);
                // R is Angle converted by the Rad multiplier, and C and S fill the rotation matrix
                // as M11=C, M12=-S, M21=S, M22=C. With auto expand the box grows to the rotated
                // bounds, so sx and sy are half of that growth and X, Y are moved back by them.
                // For Angle 90 with a 200 by 100 box, C is about 0 and S is 1, giving sx = -100 +
                // 50 = -50 and sy = 100 - 50 = 50.
                HtmlBuilder.Append("B+=\"var R=Angle*" + GetVariableName("Rad") + ";var C=Math.cos(R);var S=Math.sin(R);var a = Math.abs(C);var c = Math.abs(-S);var sx = (a - 1) * (Width/2) + c * (Height/2);var b = Math.abs(S);var d = Math.abs(C);var sy = b * (Width/2) + (d - 1) * (Height/2);X-=sx;Y-=sy;" + GetVariableName("Style") + "=" + GetFunctionName("AddFilter") + "(" + GetVariableName("Style") + ",\\\"matrix(M11=\\\"+C+\\\",M12=\\\"+(-S)+\\\",M21=\\\"+S+\\\",M22=\\\"+C+\\\",sizingMethod='auto expand')\\\");" + ER + "\";" + E);
                // The two braces close the non-shape branch and the Angle test opened above.
                HtmlBuilder.Append("B+=\"}}" + ER + "\";" + E);
                HtmlBuilder.Append("}else{" + E);
                // The other branch sets -webkit-transform-origin to the box centre, using the
                // already scaled Width and Height, and then appends rotate with two decimals. An
                // Angle of 0 adds neither.
                HtmlBuilder.Append("B+=\"if(Angle!=0){" + GetVariableName("Style") + "+=\\\"-webkit-transform-origin:\\\"+(Width/2)+\\\"px \\\"+(Height/2)+\\\"px;\\\";" + GetVariableName("Style") + "=" + GetFunctionName("AddTransform") + "(" + GetVariableName("Style") + ",\\\"rotate(\\\"+Angle.toFixed(2)+\\\"deg)\\\");}" + ER + "\";" + E);
                HtmlBuilder.Append("}" + E);
            }
            // FontSize and BorderWidth are written only when positive, so a 0 adds no declaration
            // and leaves any value from cstyle in force.
            HtmlBuilder.Append("B+=\"if(FontSize>0){" + GetVariableName("Style") + "+=\\\"font-size:\\\"+FontSize+\\\"px;\\\";}" + ER + "\";" + E);
            // The CSS border width is rounded to whole pixels, while Div.strokeWeight receives the
            // unrounded value as a string.
            HtmlBuilder.Append("B+=\"if(BorderWidth>0){" + GetVariableName("Style") + "+=\\\"border-width:\\\"+Math.round(BorderWidth)+\\\"px;\\\";Div.strokeWeight=BorderWidth.toString();}" + ER + "\";" + E);
            if (HasOuterBorder)
            {
                // Outer-border types shrink the box by the border on every side: X and Y drop by
                // BorderWidth, and Width and Height by twice that. For BorderWidth 2 and a 100 by
                // 50 box, the result is 96 by 46. This runs after the font and rotation steps,
                // which used the larger size.
                HtmlBuilder.Append("B+=\"if(Type==" + (int)ShowHideTypes.Rotate90HasOuterBorder + "||Type==" + (int)ShowHideTypes.Rotate90HasOuterBorderVText + "){X-=BorderWidth;Y-=BorderWidth;Width-=BorderWidth*2;Height-=BorderWidth*2;}" + ER + "\";" + E);
            }
            // The inline style is replaced only when the built string differs from the current
            // cssText. The assignment drops every property not in Style, so left, top, size,
            // opacity and display are set after it and survive.
            HtmlBuilder.Append("B+=\"if(Div.style.cssText!=" + GetVariableName("Style") + "){Div.style.cssText=" + GetVariableName("Style") + ";}" + ER + "\";" + E);
            // X and Y are the sprite's centre, so the top-left corner comes from subtracting half
            // of the final size. With X 100, Y 50 and a 40 by 20 box, NewLeft is 80 and NewTop is
            // 40.
            HtmlBuilder.Append("B+=\"var NewLeft=X-(Width/2),NewTop=Y-(Height/2);" + ER + "\";" + E);
            HtmlBuilder.Append("if(IE>-1&&IE<9){" + E);
            HtmlBuilder.Append("B+=\"Div.style.left=Math.round(NewLeft)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("B+=\"Div.style.top=Math.round(NewTop)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            // In this branch the edges are rounded rather than the size: width is round(right
            // edge) minus round(left edge). For NewLeft 10.4 and Width 20.3, left is 10 and width
            // is round(30.7) - 10 = 21, so sprites whose edges meet still meet after rounding.
            HtmlBuilder.Append("B+=\"Div.style.width=(Math.round(NewLeft+Width)-Math.round(NewLeft))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("B+=\"Div.style.height=(Math.round(NewTop+Height)-Math.round(NewTop))+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("}else{" + E);
            // The other branch keeps fractional pixels, formatted with two decimals.
            HtmlBuilder.Append("B+=\"Div.style.left=NewLeft.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("B+=\"Div.style.top=NewTop.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("B+=\"Div.style.width=Width.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("B+=\"Div.style.height=Height.toFixed(2)+" + GetVariableName("PX") + ";" + ER + "\";" + E);
            if (HasOpacity)
            {
                // Opacity is set on every call in this branch, including 100, so an earlier lower
                // value is reset once the sprite becomes opaque.
                HtmlBuilder.Append("B+=\"Div.style.opacity=(Opacity/100);" + ER + "\";" + E);
            }
            HtmlBuilder.Append("}" + E);
            if (HasText)
            {
                // For the vertical-text types outside the IE>-1&&IE<9 range, the code walks down
                // the chain of first children until it meets a TD or DIV. That element gets the
                // sprite's width and height, and the walk stops. Siblings are never examined, and
                // if the chain ends first, nothing is sized.
                HtmlBuilder.Append("B+=\"if((IE==-1||IE>=9)&&(Type==" + (int)ShowHideTypes.VText + "||Type==" + (int)ShowHideTypes.Rotate90HasOuterBorderVText + "||Type==" + (int)ShowHideTypes.Rotate90VText + ")){var IDiv=Div.firstChild;while(IDiv!=null){if(IDiv.nodeName.toUpperCase()=='TD'||IDiv.nodeName.toUpperCase()=='DIV'){IDiv.style.width=Width.toFixed(2)+" + GetVariableName("PX") + ";IDiv.style.height=Height.toFixed(2)+" + GetVariableName("PX") + ";break;}IDiv=IDiv.firstChild;}}" + ER + "\";" + E);
            }
            // Display is restored last. Outside IE>-1&&IE<9, an element whose upper-cased nodeName
            // equals the Table value gets the Table display value, and every other element falls
            // into the else. The else brace opened here is closed by the second bare test below,
            // which uses the same condition so the braces in the built function stay paired.
            // Inside that range, only the Visible line is emitted.
            HtmlBuilder.Append("if(IE==-1||IE>8){" + E);
            HtmlBuilder.Append("B+=\"if(Div.nodeName.toUpperCase()==" + GetVariableName("Table") + "){Div.style.display=" + GetVariableName("Table") + ";}else{" + ER + "\";" + E);
            HtmlBuilder.Append("}" + E);
            HtmlBuilder.Append("B+=\"Div.style.display=" + GetVariableName("Visible") + ";" + ER + "\";" + E);
            HtmlBuilder.Append("if(IE==-1||IE>8){B+=\"}" + ER + "\";}" + E);
            if (HasPage || HasYouTube || HasVimeo)
            {
                // For web-page sprites, an element whose src is about:blank is loaded from its
                // title attribute. HideSprite sets src back to about:blank, so each hide unloads
                // the page and the next show loads it again from title.
                HtmlBuilder.Append("B+=\"if(Type==" + (int)ShowHideTypes.WebPage + "&&Div.src==\\\"about:blank\\\"){Div.src=Div.title;};" + ER + "\";" + E);
            }
            HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);

            HtmlBuilder.Append("B+=\"function " + GetFunctionName("HideSprite") + "(Type,Div){" + ER + "\";" + E);
            // HideSprite overwrites the shared Style and replaces the whole inline style with
            // display:none, discarding position, size, transforms and filters. ShowSprite rebuilds
            // all of these on its next call, so nothing needs restoring.
            HtmlBuilder.Append("B+=\"" + GetVariableName("Style") + "=\\\"display:none;\\\";" + ER + "\";" + E);
            HtmlBuilder.Append("B+=\"if(Div.style.cssText!=" + GetVariableName("Style") + "){Div.style.cssText=" + GetVariableName("Style") + ";}" + ER + "\";" + E);
            // The web-page reset is emitted under the same page, YouTube or Vimeo condition as the
            // load step in ShowSprite, so both halves are present or neither is.
            if (HasPage || HasYouTube || HasVimeo)
            {
                HtmlBuilder.Append("B+=\"if(Type==" + (int)ShowHideTypes.WebPage + "&&Div.src!=\\\"about:blank\\\"){Div.src=\\\"about:blank\\\";};" + ER + "\";" + E);
            }
            HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);

            HtmlBuilder.Append("B+=\"function " + GetFunctionName("LoadScene") + "(Index){" + ER + "\";" + E);
            // With a single scene, LoadScene is emitted with an empty body, so calls to it do
            // nothing, and NextScene and PreviousScene are not emitted at all.
            if (MyMovie.SceneCount > 1)
            {
                // Asking for the scene already shown returns at once, so the timer and Time are
                // not reset; only a different index restarts playback.
                HtmlBuilder.Append("B+=\"if(Index==" + GetVariableName("Scene") + "){return;}" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"var OldScene=" + GetVariableName("CurrentScene") + ";" + ER + "\";" + E);
                // InClip and InLoop are cleared before anything else changes, so the new scene
                // starts with both false.
                HtmlBuilder.Append("B+=\"" + GetVariableName("InClip") + " = false; " + GetVariableName("InLoop") + " = false;" + ER + "\";" + E);
                // The new scene element is found as a global named C followed by the index, so
                // index 2 reads window["C2"]. The index must therefore name an existing element,
                // and SceneLengths must hold an entry at the same index.
                HtmlBuilder.Append("B+=\"" + GetVariableName("CurrentScene") + "=window[\\\"C\\\"+Index];" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"" + GetVariableName("Scene") + "=Index;" + ER + "\";" + E);
                // Scene, CurrentScene and CurrentSceneLength are all updated before ShowScene and
                // Loop run, so both of those see the new scene.
                HtmlBuilder.Append("B+=\"" + GetVariableName("CurrentSceneLength") + "=" + GetVariableName("SceneLengths") + "[Index];" + ER + "\";" + E);
                // The clip flag is written as a lowercase literal from MyMovie.Clip. This keeps
                // ShowScene's container in step with the offsets ShowSprite was built with.
                HtmlBuilder.Append("B+=\"" + GetFunctionName("ShowScene") + "(" + GetVariableName("CurrentScene") + "," + Tools.StringToLower(MyMovie.Clip.ToString()) + ");" + ER + "\";" + E);
                // The pending timer is cancelled and Time restarts at 0 before Loop is called, so
                // no tick scheduled for the old scene runs afterwards.
                HtmlBuilder.Append("B+=\"window.clearTimeout(" + GetVariableName("Timer") + ");" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"" + GetVariableName("Time") + "=0;" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"" + GetFunctionName("Loop") + "();" + ER + "\";" + E);
                // The old scene is hidden only after the new one is laid out and Loop has run, and
                // only if a different element was chosen.
                HtmlBuilder.Append("B+=\"if(" + GetVariableName("CurrentScene") + "!=OldScene){" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"OldScene.style.display=" + GetVariableName("Hidden") + ";" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
            }
            HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
            if (MyMovie.SceneCount > 1)
            {
                // NextScene wraps from the last scene back to 0: with Scenes 3, Scene 1 goes to 2
                // and Scene 2 goes to 0. PreviousScene wraps the other way, from 0 to Scenes - 1.
                HtmlBuilder.Append("B+=\"function " + GetFunctionName("NextScene") + "(){if(" + GetVariableName("Scene") + "<" + GetVariableName("Scenes") + "-1){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scene") + "+1);}else{" + GetFunctionName("LoadScene") + "(0);}}" + ER + "\";" + E);
                HtmlBuilder.Append("B+=\"function " + GetFunctionName("PreviousScene") + "(){if(" + GetVariableName("Scene") + ">0){" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scene") + "-1);}else{" + GetFunctionName("LoadScene") + "(" + GetVariableName("Scenes") + "-1);}}" + ER + "\";" + E);
            }
            // ShowScene replaces the container's whole cssText each time. Every case sets
            // display:block and overflow:hidden, so sprites placed outside the container are cut
            // off.
            HtmlBuilder.Append("B+=\"function " + GetFunctionName("ShowScene") + "(Div,Clip){" + ER + "\";" + E);
            switch (MyMovie.Scale)
            {
                case MovieScale.Fill:
                case MovieScale.Stretch:
                case MovieScale.HorizontalDocument:
                case MovieScale.VerticalDocument:
                case MovieScale.FillTopLeft:
                case MovieScale.FillTop:
                case MovieScale.FillTopRight:
                case MovieScale.FillRight:
                case MovieScale.FillBottomRight:
                case MovieScale.FillBottom:
                case MovieScale.FillBottomLeft:
                case MovieScale.FillLeft:
                    // All Fill and stretch-like modes ignore Clip and give the container the whole
                    // page at 0,0. Sprite positions already include their page offsets, and
                    // overflow:hidden crops whatever Fill pushes past the edges.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    break;
                case MovieScale.Center:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    // Center with clipping gives a movie-sized container centred on the page,
                    // using the same half-spare-space offset that ShowSprite skips when clipping.
                    // For PageWidth 1000 and a movie 600 wide, the container's left is 200.
                    // Without clipping, the container covers the page and ShowSprite adds the
                    // offset instead.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2)+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.None:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    // None adds no sprite offsets, so with clipping the container is simply the
                    // movie's size at the page origin, and content beyond it is hidden.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.Fit:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // Fit with clipping builds a container the size of the movie scaled by the
                    // smaller ratio, centred on the page, while ShowSprite only multiplies sprite
                    // positions by that ratio. For a 1000 by 500 page and a 400 by 400 movie,
                    // Scale is 1.25 and the container is 500 by 500 at left 250, top 0.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                // The other Fit modes follow the same pattern. When clipping, the container is
                // the movie scaled by the smaller ratio, placed at that mode's corner or edge.
                // Otherwise it covers the page.
                case MovieScale.FitTopLeft:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // Top-left needs no offset, so the scaled container sits at the page origin.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitTop:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // With the same sizes, the container's left is (1000 - 500)/2 = 250 and its
                    // top is 0.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)+\\\"px;top:0px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitTopRight:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // The container's left takes the whole spare width: 1000 - 500 = 500 for those
                    // sizes.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))+\\\"px;top:0px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitRight:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitBottomRight:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // Both the left and the top take the whole spare space, and on the limiting
                    // axis that space is 0.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + ")))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitBottom:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-(Scale*" + MyMovie.Width + "))/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitBottomLeft:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // Left is 0 and top takes the whole spare height.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + ")))+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.FitLeft:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"var Scale=Math.min(" + GetVariableName("PageWidth") + "/" + MyMovie.Width + "," + GetVariableName("PageHeight") + "/" + MyMovie.Height + ");" + ER + "\";" + E);
                    // Left is 0 and top takes half of the spare height.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-(Scale*" + MyMovie.Height + "))/2)+\\\"px;width:\\\"+(Scale*" + MyMovie.Width + ")+\\\"px;height:\\\"+(Scale*" + MyMovie.Height + ")+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.TopLeft:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    // With clipping, TopLeft matches None: a movie-sized container at the origin,
                    // since ShowSprite adds no offset for either mode.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                // The unscaled anchor modes place a container the size of the movie,
                // offset by all or half of the spare page space, which matches the sprite offsets
                // used when not clipping.
                case MovieScale.Top:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    // For Top with PageWidth 1000 and a movie 600 wide, the container's left is
                    // 200 and its top is 0.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2)+\\\"px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.TopRight:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    // The container's left takes the whole spare width, 400 in the same example.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + "))+\\\"px;top:0px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.Right:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + "))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2)+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.BottomRight:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + "))+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + "))+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.Bottom:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:\\\"+((" + GetVariableName("PageWidth") + "-" + MyMovie.Width + ")/2)+\\\"px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + "))+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.BottomLeft:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    // Left is 0 and top takes the whole spare height, matching the Y shift
                    // ShowSprite applies for BottomLeft when not clipping.
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + "))+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
                case MovieScale.Left:
                    HtmlBuilder.Append("B+=\"if(Clip){" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:\\\"+((" + GetVariableName("PageHeight") + "-" + MyMovie.Height + ")/2)+\\\"px;width:" + MyMovie.Width + "px;height:" + MyMovie.Height + "px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}else{" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"Div.style.cssText=\\\"left:0px;top:0px;width:\\\"+" + GetVariableName("PageWidth") + "+\\\"px;height:\\\"+" + GetVariableName("PageHeight") + "+\\\"px;display:block;overflow:hidden;\\\";" + ER + "\";" + E);
                    HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
                    break;
            }
            // The functions end up in B in this order: ShowSprite, HideSprite, LoadScene, then
            // NextScene and PreviousScene when emitted, and ShowScene last.
            HtmlBuilder.Append("B+=\"}" + ER + "\";" + E);
            // The returned text is the generating script itself. The browser functions exist only
            // after that script runs and fills B.
            return HtmlBuilder.ToString();
        }
    }
}
