/*
 * Builds the text of a script that appends HTML markup to a variable B, one statement per element,
 * for every scene of a scene holder. GetSceneHolderBody walks the scenes, then each scene's layers
 * and sprites from the highest index down. It looks up each sprite's item in the holder's library
 * and emits markup chosen by the item's type, with element ids of the form ParentId, C and scene,
 * L and layer, S and sprite. Many items get two or three alternatives guarded by emitted tests on
 * IE, HasSVG or HasVideo, so the choice between VML, SVG, img or an object element is made when
 * the emitted script runs, not here. Timeline items recurse with their own id as the new ParentId.
 * Shape markup is cached through MySourceIds and SourceVarIndex, which the caller owns and which
 * keep their contents after each call returns.
 */
using System;
using System.Collections.Generic;
using PeldeLia;
using System.Drawing;
using LordaNo;
using LordaNo.Animation;
using LordaNo.Utilities;

namespace DalraNia.Exporters
{
    partial class HTMLExporter
    {
        /// <summary>
        /// Returns the emitted script as one string and writes nothing outside its own builder,
        /// apart from the shared cache MySourceIds and the counter SourceVarIndex. A null ParentId
        /// marks a top-level call: each scene is wrapped in a div and, when it has input values, a
        /// form. The Timeline branch passes a non-null ParentId, which prefixes every id and
        /// suppresses those wrappers. E ends every emitted statement and ER is placed inside every
        /// emitted string literal, both used verbatim. The three Repeat dictionaries are passed
        /// unchanged to GetRepeatStyle, GetRepeatButtonImage and GetRepeatCheckboxImage.
        /// </summary>
        private static string GetSceneHolderBody(ISceneHolder MyMovie,String ParentId,Dictionary<String, String> RepeatStyle,Dictionary<String, String> RepeatButtons,Dictionary<String, String> RepeatCheckboxes,Dictionary<LordaNo.Animation.ILibraryItem, String> MySourceIds,Dictionary<String, ExporterImageDetails> ImageDetails,ref Int32 SourceVarIndex,WebAppExport App, string E, string ER)
        {
            // Each Append adds either a whole emitted statement or a piece of one. Pieces must be
            // appended in the order the final markup needs, because the emitted statements
            // concatenate onto B in exactly that order when the script runs.
            HCStringBuilder B = new HCStringBuilder();
            Scene MyScene;
            ILibraryItem MyResource;
            Sprite MySprite;

            // AveRatio is declared at method scope, but both shape branches reset it to 1 before
            // reading ImageDetails. No value carries from one sprite to the next.
            Double AveRatio = 1;
            bool HasSource;
            // HasForm is assigned only when ParentId is null. In nested calls it stays false, so
            // only the call that opened a form emits its closing tag.
            bool HasForm=false;
            // Maps each option group of image-style radio options to the Content of the last
            // checked option seen, or null when none is checked. It is created once per call and
            // not cleared between scenes, so the hidden inputs written after a scene also include
            // groups collected in earlier scenes of the same call.
            Dictionary<String, String> RadioGroups = new Dictionary<String, String>();
            // H is the scene index used in every id and in the wrapper ids. A holder with
            // SceneCount 0 emits nothing and the method returns an empty string.
            for (int H = 0; H < MyMovie.SceneCount; H++)
            {
                MyScene = MyMovie[H];
                // Only the top-level call wraps the scene. For H=0 the emitted statement appends a
                // div with id C0, and nested calls skip this so their markup sits inside the
                // parent sprite's span.
                if (ParentId == null)
                {
                    B.Append("B+=\"<div id=\\\"C" + H + "\\\">" + ER + "\";" + E);
                    // HasInputValues is asked once per scene. Its answer decides both the opening
                    // form here and the closing form at the end of the scene, so the two stay
                    // paired.
                    HasForm = MyScene.HasInputValues();
                    if (HasForm)
                    {
                        // The form's id and name are both M followed by the scene index, for
                        // example M0 for the first scene.
                        B.Append("B+=\"<form id=\\\"M" + H + "\\\" name=\\\"M" + H + "\\\" >" + ER + "\";" + E);
                    }
                }

                // Layers are visited from LayerCount-1 down to 0, so with three layers the markup
                // order is L2, L1, L0. A layer without visible sprites emits nothing, not even its
                // span.
                for (int L = MyScene.LayerCount - 1; L >= 0; L--)
                {
                    if (MyScene[L].HasVisibleSprites())
                    {
                        // When ChangeName is Timeline, each layer with visible sprites is wrapped in
                        // its own span, which is closed after that layer's sprites.
                        if (MyMovie.ChangeName == ISceneNames.Timeline)
                        {
                            // The span id has no S part, for example C0L2 at top level or
                            // C0L1S3C0L2 inside a nested timeline. The matching close is emitted
                            // after the sprite loop, under the same ChangeName test.
                            B.Append("B+=\"<span id=\\\"" + ParentId + "C" + H + "L" + L + "\\\" >" + ER + "\";" + E);
                        }
                        // Sprites are also walked from the last index to 0. S keeps the sprite's
                        // own index, so ids do not shift when a sprite is skipped.
                        for (int S = MyScene[L].Count - 1; S >= 0; S--)
                        {
                            MySprite = MyScene[L][S];
                            // A sprite is skipped silently, with no element at all, when it has a
                            // Count of 0, an empty or null ItemName, or a name the library lacks.
                            // Its S number is then simply absent from the ids.
                            if (MySprite.Count > 0 && !string.IsNullOrEmpty(MySprite.ItemName) && MyMovie.Library.Contains(MySprite.ItemName))
                            {
                                // The resource is shared: several sprites can point at the same
                                // library item. The shape branches depend on this, because they
                                // cache by resource object.
                                MyResource = MyMovie.Library[MySprite.ItemName];
                                // HasSource is reset for every sprite. Only the Shape and Shapes
                                // branches set it, when they find cached markup for the resource.
                                HasSource = false;
                                // A Line becomes a VML shape when the emitted if(IE>-1&&IE<9) test
                                // holds, and otherwise an empty div. Both branches carry the same
                                // id, so later script can address either one by that id.
                                if (MyResource.Type == LibraryItemTypes.Line)
                                {
                                    B.Append("if(IE>-1&&IE<9){" + E);
                                    // AveRatioC defaults to 1 when ImageDetails has no entry for
                                    // the item, leaving the border width unscaled.
                                    Double AveRatioC = 1;
                                    if (ImageDetails.ContainsKey(MySprite.ItemName))
                                    {
                                        ExporterImageDetails Details = ImageDetails[MySprite.ItemName];
                                        // The larger of the two zoom factors is used. For example,
                                        // MaxZoomX 1.5 and MaxZoomY 2 give 2, so a border width of
                                        // 3 becomes a stroke weight of 1.5.
                                        AveRatioC = Math.Max(Details.MaxZoomX, Details.MaxZoomY);
                                    }
                                    // The coordsize of 100 by 0 and the path from 0,0 to 100,0
                                    // describe a single horizontal segment across the shape's
                                    // width. The opening tag stays unfinished until the > below.
                                    B.Append("B+=\"<v:shape id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" coordsize=\\\"100 0\\\" path=\\\"m 0,0 l 100,0 e\\\"");
                                    Line SpriteLine = (Line)MyResource;
                                    // With BorderType None no stroke colour or weight is written.
                                    // The zero-opacity v:stroke child emitted further down hides
                                    // the line instead.
                                    if (SpriteLine.BorderType != BorderTypes.None)
                                    {
                                        B.Append(" strokecolor=\\\"" + Tools.FromColor(SpriteLine.BorderColor) + "\\\"");
                                        double Width = SpriteLine.BorderWidth * (1 / AveRatioC);
                                        B.Append(" strokeweight=\\\"" + ToDoubleString(Width) + "\\\"");
                                    }
                                    // The > must follow every attribute above. The v:stroke
                                    // children that come next go inside the v:shape element.
                                    B.Append(">");

                                    // Dashed and Dotted map to the VML dash styles shortdash and
                                    // shortdot. Solid adds no v:stroke child, so the attributes
                                    // above alone decide its look.
                                    if (SpriteLine.BorderType == BorderTypes.Dashed)
                                    {
                                        B.Append("<v:stroke dashstyle=\\\"shortdash\\\" />");
                                    }
                                    else if (SpriteLine.BorderType == BorderTypes.Dotted)
                                    {
                                        B.Append("<v:stroke dashstyle=\\\"shortdot\\\" />");
                                    }
                                    else if (SpriteLine.BorderType == BorderTypes.None)
                                    {
                                        B.Append("<v:stroke opacity=\\\"0%\\\" />");
                                    }
                                    // Closes the element and the emitted string literal begun at
                                    // the v:shape line. The appends from that line to here form
                                    // one emitted statement.
                                    B.Append("</v:shape>" + ER + "\";" + E);

                                    B.Append("}else{" + E);
                                    // In the non-VML branch the line is an empty div. Its look
                                    // comes only from the class that GetRepeatStyle returns for
                                    // the key ItemName plus "Style".
                                    B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"></div>" + ER + "\";" + E);
                                    B.Append("}" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.Text)
                                {
                                    // Text becomes either image elements or a table cell,
                                    // depending on ConvertToImage.
                                    Text Value = (Text)MyResource;

                                    // When ConvertToImage is set, the v:image and img elements are
                                    // emitted without a src. Only their id ties them to whatever
                                    // sets the image later.
                                    if (Value.ConvertToImage)
                                    {
                                        B.Append("if(IE>-1&&IE<9){" + E);
                                        B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" ></v:image>" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" />" + ER + "\";" + E);
                                        B.Append("}" + E);
                                    }
                                    else
                                    {
                                        // WrapA stays null when wrapping is allowed. In C#
                                        // concatenating a null string adds nothing, so the td then
                                        // gets no nowrap attribute.
                                        String WrapA = null;
                                        if (!Value.AllowWrap)
                                        {
                                            WrapA = " nowrap";
                                        }
                                        // MyResource.Value is cast to String and HTML-encoded as
                                        // the cell text, so a Text item's value has to be a string
                                        // or null for this cast to succeed.
                                        B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + WrapA + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.TextBox)
                                {
                                    // A TextBox uses the same wrap rule as Text, but Scroll
                                    // selects nested divs instead of a single-cell table.
                                    TextBox Value = (TextBox)MyResource;
                                    String WrapA = null;
                                    if (!Value.AllowWrap)
                                    {
                                        WrapA = " nowrap";
                                    }
                                    // The outer div carries the id and the inner div carries the
                                    // class and nowrap. Any per-id positioning therefore applies
                                    // to the outer box.
                                    if (Value.Scroll)
                                    {
                                        B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" ><div class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + WrapA + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</div></div>" + ER + "\";" + E);
                                    }
                                    else
                                    {
                                        B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + WrapA + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.InputText || MyResource.Type == LibraryItemTypes.InputPassword || MyResource.Type == LibraryItemTypes.InputMultilineText)
                                {
                                    // All three library types are cast to InputText. The element
                                    // kind comes from the Multiline flag and the password type
                                    // from the Password flag, not from the library type itself.
                                    InputText Value = (InputText)MyResource;

                                    // True only when there is no content and a placeholder is set.
                                    // For example, content "" with placeholder "Name" gives true,
                                    // while content "Bob" gives false and "Bob" is written as the
                                    // value instead.
                                    bool HasPlaceHolder = String.IsNullOrEmpty(Value.GetContent()) && !String.IsNullOrEmpty(Value.PlaceHolder);
                                    // Placeholder carries the textarea body text down to the
                                    // closing statement. It is set only for multiline fields, and
                                    // only in the branch without a placeholder does it receive
                                    // real text.
                                    String Placeholder = null;
                                    if (Value.Multiline)
                                    {
                                        // The opening tag is left open here. Attributes are
                                        // appended until the first emitted statement ends, further
                                        // statements add value, alt and handlers, and the tag
                                        // closes only in the final multiline or single-line step.
                                        // A new attribute must be appended before that close.
                                        B.Append("B+=\"<textarea id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" autocomplete=\\\"false\\\"");
                                    }
                                    else
                                    {
                                        B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" autocomplete=\\\"false\\\"");
                                    }
                                    // A MaxLength of -1 or lower writes no maxlength attribute, so
                                    // such a field has no length limit.
                                    if (Value.MaxLength > -1)
                                    {
                                        B.Append(" maxlength=\\\"" + Value.MaxLength + "\\\"");
                                    }
                                    // readonly is written as a bare attribute. It still sits
                                    // inside the emitted string literal, like the attributes
                                    // around it.
                                    if (Value.ReadOnly)
                                    {
                                        B.Append(" readonly");
                                    }
                                    // Only the Password flag writes a type. Other fields have no
                                    // type attribute, which leaves an input as a plain text field.
                                    if (Value.Password)
                                    {
                                        B.Append(" type=\\\"Password\\\"");
                                    }
                                    // The placeholder attribute is written for every field that
                                    // has a placeholder, including password and multiline ones.
                                    // The emulation further down is added on top of it only for
                                    // single-line, non-password fields.
                                    if (HasPlaceHolder)
                                    {
                                        B.Append(" placeholder=\\\"" + Tools.AttEncode(Value.PlaceHolder) + "\\\"");
                                    }
                                    // The hover handlers swap the class only when the field is not
                                    // CurrentFocus, so hovering does not replace the focus style
                                    // of a field being edited.
                                    if (Value.UseMouseOver)
                                    {
                                        B.Append(" onmouseover=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';}\\\"");
                                        B.Append(" onmouseout=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\"");
                                    }
                                    // The emitted handler reads the key through GetKey into Key,
                                    // runs the item's OnKeyPress code, then returns false for key
                                    // 13. This cancels the default action of the Enter key in the
                                    // field.
                                    if (!string.IsNullOrEmpty(Value.OnKeyPress))
                                    {
                                        B.Append(" onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", Value.OnKeyPress) + "if(Key==13){return false;}\\\"");
                                    }
                                    // Ends the first emitted statement. The tag is still open, and
                                    // the statements that follow append more attributes onto B.
                                    B.Append("\";" + E);
                                    // Placeholder handling depends on the field: single-line
                                    // non-password fields get a runtime choice, and the others get
                                    // only focus handlers.
                                    if (HasPlaceHolder)
                                    {
                                        // For single-line, non-password fields the emitted code
                                        // tests the HasPlaceHolders variable. When it is falsy,
                                        // the placeholder text is written as the value and alt,
                                        // and the focus and blur handlers clear and restore it.
                                        // When it is truthy, the native placeholder attribute is
                                        // left to work and only focus-style handlers are added.
                                        if (!Value.Password && !Value.Multiline)
                                        {
                                            // GetVariableName maps the logical name
                                            // HasPlaceHolders to the identifier used in the
                                            // emitted script, just as it does for Poster and
                                            // RunRelease elsewhere.
                                            B.Append("if(!" + GetVariableName("HasPlaceHolders") + "){" + E);

                                            if (Value.Multiline)
                                            {
                                                Placeholder = Value.PlaceHolder;
                                            }
                                            else
                                            {
                                                // The placeholder becomes the initial value. The alt
                                                // written next holds the same text, so the handlers
                                                // can tell the emulated text apart from anything
                                                // typed.
                                                B.Append("B+=\" value=\\\"" + Tools.AttEncode(Value.PlaceHolder) + "\\\"\";" + E);
                                            }

                                            // alt is the reference the handlers compare against.
                                            // If the field is left empty, onblur copies alt back
                                            // into value. If the value still equals alt, onfocus
                                            // empties it.
                                            B.Append("B+=\" alt=\\\"" + Tools.AttEncode(Value.PlaceHolder) + "\\\"\";" + E);

                                            // With UseFocus, onfocus also records the field as
                                            // CurrentFocus, applies the FocusStyle class and runs
                                            // the item's OnFocus code after clearing the emulated
                                            // text.
                                            if (Value.UseFocus)
                                            {
                                                B.Append("B+=\" onfocus=\\\"if(this.value==this.alt){this.value='';}CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", Value.OnFocus) + "\\\"\";" + E);
                                                B.Append("B+=\" onblur=\\\"if(this.value==''){this.value=this.alt;}if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur) + "\\\"\";" + E);
                                            }
                                            else
                                            {
                                                // Without UseFocus, onfocus only clears the emulated
                                                // text. onblur still restores it, releases
                                                // CurrentFocus, resets the class to Style and runs
                                                // OnBlur.
                                                B.Append("B+=\" onfocus=\\\"if(this.value==this.alt){this.value='';}\\\"\";" + E);
                                                B.Append("B+=\" onblur=\\\"if(this.value==''){this.value=this.alt;}if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur) + "\\\"\";" + E);
                                            }

                                            // The else part for a truthy HasPlaceHolders is
                                            // emitted only when UseFocus is set. The closing brace
                                            // below is emitted either way, so the output is
                                            // if(!X){...}else{...} or just if(!X){...}.
                                            if (Value.UseFocus)
                                            {
                                                B.Append("}else{" + E);
                                                B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", Value.OnFocus) + "\\\"\";" + E);
                                                B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur) + "\\\"\";" + E);
                                            }
                                            // Closes the emitted HasPlaceHolders test in both
                                            // cases, which keeps the emitted braces balanced.
                                            B.Append("}" + E);

                                        }
                                        else
                                        {
                                            // Password and multiline fields with a placeholder
                                            // rely on the placeholder attribute alone. They get
                                            // focus and blur handlers only when UseFocus is set,
                                            // and otherwise no handlers from this branch.
                                            if (Value.UseFocus)
                                            {
                                                B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", Value.OnFocus) + "\\\"\";" + E);
                                                B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur) + "\\\"\";" + E);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a placeholder, the starting text comes from two
                                        // different places: GetContent for a textarea body, and
                                        // the resource's Value for a single-line value attribute.
                                        if (Value.Multiline)
                                        {
                                            Placeholder = Value.GetContent();
                                        }
                                        else
                                        {
                                            B.Append("B+=\" value=\\\"" + Tools.AttEncode((String)MyResource.Value) + "\\\"\";" + E);
                                        }
                                        
                                        // These focus and blur handlers match the UseFocus
                                        // handlers of the placeholder branches, minus the step
                                        // that clears or restores emulated text.
                                        if (Value.UseFocus)
                                        {
                                            B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", Value.OnFocus) + "\\\"\";" + E);
                                            B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur) + "\\\"\";" + E);
                                        }
                                    }
                                    
                                    // Closes the element according to Multiline, which must agree
                                    // with the tag chosen when the element was opened.
                                    if (Value.Multiline)
                                    {
                                        if(Placeholder==null)
                                        {
                                            // A null body becomes empty, so a multiline field with
                                            // a placeholder always gets an empty textarea body.
                                            Placeholder=string.Empty;
                                        }
                                        // CRLF pairs become LF before encoding. For example,
                                        // "a\r\nb" is written as "a\nb", then attribute-encoded
                                        // and placed between the textarea tags.
                                        B.Append("B+=\" >" + Tools.AttEncode(Placeholder.Replace("\r\n", "\n")) + "</textarea>" + ER + "\";" + E);
                                    }
                                    else
                                    {
                                        B.Append("B+=\" />" + ER + "\";" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.InputSelect)
                                {
                                    // InputSelect is emitted as an input element with a value, not
                                    // a select. It shares the readonly, hover, key and focus
                                    // patterns of the text inputs but gets no maxlength, type or
                                    // placeholder.
                                    InputSelect Value = (InputSelect)MyResource;
                                    // As with text inputs, this tag stays open through several
                                    // emitted statements until the closing step.
                                    B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" autocomplete=\\\"false\\\"");
                                    if (Value.ReadOnly)
                                    {
                                        B.Append(" readonly");
                                    }
                                    if (Value.UseMouseOver)
                                    {
                                        B.Append(" onmouseover=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';}\\\"");
                                        B.Append(" onmouseout=\\\"if(CurrentFocus!=this){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\"");
                                    }
                                    if (!string.IsNullOrEmpty(Value.OnKeyPress))
                                    {
                                        B.Append(" onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", Value.OnKeyPress) + "if(Key==13){return false;}\\\"");
                                    }
                                    B.Append("\";" + E);
                                    // The value is taken from the resource's Value cast to String
                                    // and attribute-encoded. There is no placeholder logic for
                                    // this type.
                                    B.Append("B+=\" value=\\\"" + Tools.AttEncode((String)MyResource.Value) + "\\\"\";" + E);
                                    if (Value.UseFocus)
                                    {
                                        B.Append("B+=\" onfocus=\\\"" + ParentId + "CurrentFocus=this;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "FocusStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnFocus", Value.OnFocus) + "\\\"\";" + E);
                                        B.Append("B+=\" onblur=\\\"if(CurrentFocus==this){CurrentFocus=null;}this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur) + "\\\"\";" + E);
                                    }
                                    // The closing step for the input opened at the start of this
                                    // branch. Anything added to this element must come before it.
                                    B.Append("B+=\" />" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.InputHidden)
                                {
                                    // A hidden input uses HtmlEncode for its value, where the
                                    // other inputs use AttEncode, and writes its type as Hidden.
                                    B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" value=\\\"" + Tools.HtmlEncode((String)MyResource.Value) + "\\\" type=\\\"Hidden\\\" />" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.Video)
                                {
                                    // A Video becomes an emitted video element and, when the
                                    // HasMp4Url test below holds, an object fallback chosen at run
                                    // time by the HasVideo variable.
                                    Video Value = (Video)MyResource;

                                    // PreviewLogicCode stays null unless the preview image is in
                                    // the library. A null adds nothing when concatenated into the
                                    // onended attribute.
                                    string PreviewLogicCode = null;
                                    if(!string.IsNullOrEmpty(Value.PreviewImage))
                                    {
                                        // LogicC is the emitted condition under which Poster is
                                        // switched from the "_Play" image to the sprite's own
                                        // image. Both names derive from ItemName, not from
                                        // PreviewImage.
                                        string LogicC="if(Firefox>-1||navigator.userAgent.indexOf('iPhone')>-1||navigator.userAgent.indexOf('iPad')>-1)";
                                        // The Poster variable is assigned only under this
                                        // condition. The poster attribute further down checks the
                                        // same condition, so the variable is set whenever the
                                        // attribute uses it.
                                        if (MyMovie.Library.Contains(Value.PreviewImage))
                                        {
                                            // Embed selects the base64 variable names returned by
                                            // GetBase64VariableName. Otherwise file names under MF
                                            // are used, with a Video_ prefix and PNG32 naming.
                                            if (Value.Embed)
                                            {
                                                //If image is external and Play image is embedded, use Play image. If both images are embedded, use themselves.
                                                B.Append(GetVariableName("Poster") + "=" + GetBase64VariableName(MySprite.ItemName + "_Play") + ";" + LogicC + "{" + GetVariableName("Poster") + "=" + GetBase64VariableName(MySprite.ItemName) + ";}" + E);
                                            }
                                            else
                                            {
                                                //If image is external and Play image is embedded, use Play image. If both images are embedded, use themselves.
                                                B.Append(GetVariableName("Poster") + "=MF+\"Video_" + GetImageFilename(MySprite.ItemName + "_Play", ImageExport.ImageExportPNG32) + "\";" + LogicC + "{" + GetVariableName("Poster") + "=MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "\";};" + E);
                                            }
                                            //IE10 on Win8.1 creates a transparent rectangle over the whole Video tag and steals all mouse events, regardless of the opacity: 0; or display:none
                                            //So remove the Video source in IE on mobile and only show the poster, letting the A tag break it open in a player.
                                            //Unfort this means that a custom player would have to define source as well as
                                            PreviewLogicCode = "if(navigator.userAgent.indexOf('iPhone')==-1&&navigator.userAgent.indexOf('iPad')==-1&&navigator.userAgent.indexOf('Android')==-1){this.autoplay=false;var Url=this.src;if((Url==''||Url==null)){var N=this.firstChild;while(N){if(N.src){Url=N.src;break;}N=N.nextSibling;}}if(Url){this.src=Url;}}";
                                        }
                                    }

                                    // HasMp4Url, HasWebMUrl and HasOggUrl are read here, not from
                                    // Value. Because && binds tighter than ||, this is HasMp4Url
                                    // || (!HasWebMUrl && !HasOggUrl). For example, with only WebM
                                    // true the result is false, and no HasVideo guard or fallback
                                    // object is emitted.
                                    if (HasMp4Url || !HasWebMUrl && !HasOggUrl)
                                    {
                                        B.Append("if(HasVideo){" + E);
                                    }
                                    // The video tag stays open through the attribute appends until
                                    // the > at the end of the attributes.
                                    B.Append("B+=\"<video id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"");

                                    // The handler text closes and reopens the emitted literal
                                    // around Firefox, Chrome and Safari, so their values at build
                                    // time are written into the handler. When Firefox is -1 and
                                    // Chrome or Safari is above -1, clicks within 30 pixels of the
                                    // bottom edge are ignored. Otherwise the handler toggles play
                                    // and pause, plays only when duration is above 0, and returns
                                    // false.
                                    B.Append(" onmouseup=\\\"if(\"+Firefox+\"==-1){if(\"+Chrome+\">-1||\"+Safari+\">-1){var m=" + GetFunctionName("GetMouse") + "(event);if(m.Y>this.offsetHeight-30){return;}}if(this.paused){if(this.duration>0){this.play();}}else{this.pause();}return false;}\\\"");

                                    // autoplay is written only when set. The emitted
                                    // PreviewLogicCode can turn it off again after the video ends.
                                    if (Value.AutoPlay)
                                    {
                                        B.Append(" autoplay=\\\"true\\\"");
                                    }

                                    // The attribute value closes the emitted literal and
                                    // concatenates the Poster variable, so the poster URL is
                                    // whatever that variable holds when the markup is built.
                                    if (!string.IsNullOrEmpty(Value.PreviewImage) && MyMovie.Library.Contains(Value.PreviewImage))
                                    {
                                        B.Append(" poster=\\\"\"+" + GetVariableName("Poster") + "+\"\\\"");
                                    }

                                    // Loop wins over OnEnd. A looping video never gets the OnEnd
                                    // handler, while a non-looping one always gets an onended
                                    // attribute, holding at least PreviewLogicCode.
                                    if (Value.Loop)
                                    {
                                        B.Append(" loop=\\\"true\\\"");
                                    }
                                    else if (!string.IsNullOrEmpty(Value.OnEnd))
                                    {
                                        // The onended code runs PreviewLogicCode first, then the
                                        // item's OnEnd code through GetButtonFunction.
                                        B.Append(" onended=\\\"" + PreviewLogicCode + GetButtonFunction(MySprite.ItemName + "_OnEnd", Value.OnEnd) + "\\\"");
                                    }
                                    else
                                    {
                                        B.Append(" onended=\\\"" + PreviewLogicCode + "\\\"");
                                    }

                                    // controls, like autoplay and loop, is written only when its
                                    // flag is set.
                                    if (Value.ShowControls)
                                    {
                                        B.Append(" controls=\\\"true\\\"");
                                    }

                                    // DisableMenu cancels the context menu by returning false from
                                    // oncontextmenu.
                                    if (Value.DisableMenu)
                                    {
                                        B.Append(" oncontextmenu=\\\"return false;\\\" ");
                                    }

                                    // preload auto is always written, and the > after it ends the
                                    // video tag's attributes.
                                    B.Append(" preload=\\\"auto\\\" ");
                                    B.Append(">" + ER + "\";" + E);

                                    // Sources are emitted in the order MP4, WebM, Ogg, and empty
                                    // URLs are skipped. The browser uses the first source type it
                                    // can play.
                                    if (!string.IsNullOrEmpty(Value.MP4Url))
                                    {
                                        B.Append("B+=\"<source src=\\\"" + Tools.AttEncode(Value.MP4Url) + "\\\" type=\\\"video/mp4\\\" />" + ER + "\";" + E);
                                    }
                                    if (!string.IsNullOrEmpty(Value.WebMUrl))
                                    {
                                        B.Append("B+=\"<source src=\\\"" + Tools.AttEncode(Value.WebMUrl) + "\\\" type=\\\"video/webm\\\" />" + ER + "\";" + E);
                                    }
                                    if (!string.IsNullOrEmpty(Value.OggUrl))
                                    {
                                        B.Append("B+=\"<source src=\\\"" + Tools.AttEncode(Value.OggUrl) + "\\\" type=\\\"video/ogg\\\" />" + ER + "\";" + E);
                                    }

   
                                    B.Append("B+=\"</video>" + ER + "\";" + E);

                                    // Uses the same condition as the HasVideo guard above, so this
                                    // else pairs with the if opened there. The two conditions must
                                    // change together.
                                    if (HasMp4Url || !HasWebMUrl && !HasOggUrl)
                                    {
                                        B.Append("}else{" + E);
                                        // The emitted IE test picks between an object tag with a
                                        // classid and one with a type and data pointing at AV.swf
                                        // under MF. Neither tag is closed here; the id statement
                                        // below finishes it.
                                        B.Append("if(IE>-1){" + E);
                                        B.Append("B+=\"<object classid=\\\"clsid:d27cdb6e-ae6d-11cf-96b8-444553540000\\\"" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        B.Append("B+=\"<object type=\\\"application/x-shockwave-flash\\\" data=\\\"\"+MF+\"AV.swf\\\"" + ER + "\";" + E);
                                        B.Append("}" + E);

                                        //This is just an object/embed used as a media player, and it`s not part of the form, so don`t put any animation stuff in there. (As this is a media player, we don't include loaded as part of the name).
                                        string MP4UrlA=Value.MP4Url;
                                        // MP4UrlA can be null or empty. It is then left as it is
                                        // and concatenates as nothing in Args.
                                        if (!string.IsNullOrEmpty(MP4UrlA))
                                        {
                                            // Backslashes are doubled because Args is written
                                            // inside an emitted string literal. For example,
                                            // a\b.mp4 becomes a\\b.mp4, which the script reads
                                            // back as a\b.mp4.
                                            MP4UrlA = MP4UrlA.Replace("\\", "\\\\");
                                        }
                                        // Args is a query-style string. The booleans are
                                        // lowercased because bool.ToString gives True or False.
                                        // BaseUrl closes the literal so escape(document.location)
                                        // is evaluated at run time. The MP4 URL itself is not
                                        // attribute-encoded.
                                        string Args="DetailsId=" + ParentId + "C" + H + "L" + L + "S" + S + "&MP4Url=" + MP4UrlA + "&PreviewImage=\"+MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "&Loop=" + Tools.StringToLower(Value.Loop.ToString()) + "&AutoPlay=" + Tools.StringToLower(Value.AutoPlay.ToString()) + "&ShowControls=" + Tools.StringToLower(Value.ShowControls.ToString()) + "&BaseUrl=\"+escape(document.location)+\"";
                                        // The OnEnded argument is added only for non-looping
                                        // videos with OnEnd code, the same rule the video element
                                        // follows.
                                        if (!Value.Loop && !string.IsNullOrEmpty(Value.OnEnd))
                                        {
                                            // Removes every "();" from the handler text
                                            // GetButtonFunction returns before putting it into
                                            // Args.
                                            Args = Args + "&OnEnded=" + GetButtonFunction(MySprite.ItemName + "_OnEnd", Value.OnEnd).Replace("();",string.Empty);
                                        }
                                        // Completes the object tag opened above with the sprite id
                                        // and the param elements. FlashVars carries Args.
                                        B.Append("B+=\" id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><param name=\\\"movie\\\" value=\\\"\"+MF+\"AV.swf\\\" /><param name=\\\"wmode\\\" value=\\\"transparent\\\" /><param name=\\\"scale\\\" value=\\\"noborder\\\" /><param name=\\\"quality\\\" value=\\\"high\\\" /><param name=\\\"allowScriptAccess\\\" value=\\\"always\\\" /><param name=\\\"FlashVars\\\" value=\\\"" + Args + "\\\" />" + ER + "\";" + E);

                                        // The object's inner content is a link. Non-looping videos
                                        // with OnEnd run the OnEndUrl handler from the href, and
                                        // others link straight to the MP4 URL.
                                        if (!Value.Loop && !string.IsNullOrEmpty(Value.OnEnd))
                                        {
                                            // When the preview image is in the library, the link
                                            // wraps the Video_ image and uses the library name of
                                            // the Video as alt. Otherwise the link text is that
                                            // name followed by an arrow.
                                            if (!string.IsNullOrEmpty(Value.PreviewImage) && MyMovie.Library.Contains(Value.PreviewImage))
                                            {
                                                B.Append("B+=\"<a href=\\\"javascript:" + GetButtonFunction(MySprite.ItemName + "_OnEndUrl", Value.OnEnd) + "\\\" ><img src=\\\"\"+MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "\\\" style=\\\"display:block;\\\" alt=\\\"" + Tools.HtmlEncode(MyMovie.Library.GetName(Value)) + "\\\" />test</a>" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<a href=\\\"javascript:" + GetButtonFunction(MySprite.ItemName + "_OnEndUrl", Value.OnEnd) + "\\\" >" + Tools.HtmlEncode(MyMovie.Library.GetName(Value)) + " ►</a>" + ER + "\";" + E);
                                            }
                                            
                                        }
                                        else
                                        {
                                            // Same choice as above, but the href is the
                                            // attribute-encoded MP4 URL.
                                            if (!string.IsNullOrEmpty(Value.PreviewImage) && MyMovie.Library.Contains(Value.PreviewImage))
                                            {
                                                B.Append("B+=\"<a href=\\\"" + Tools.AttEncode(Value.MP4Url) + "\\\" ><img src=\\\"\"+MF+\"Video_" + GetImageFilename(MySprite.ItemName, ImageExport.ImageExportPNG32) + "\\\" style=\\\"display:block;\\\" alt=\\\"" + Tools.HtmlEncode(MyMovie.Library.GetName(Value)) + "\\\" />test</a>" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<a href=\\\"" + Tools.AttEncode(Value.MP4Url) + "\\\" >" + Tools.HtmlEncode(MyMovie.Library.GetName(Value)) + " ►</a>" + ER + "\";" + E);
                                            }
                                        }

                                        
                                        // Closes the object element and then the emitted HasVideo
                                        // else block. These two statements must stay together with
                                        // the if and else opened earlier.
                                        B.Append("B+=\"</object>" + ER + "\";" + E);
                                        B.Append("}" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.Link)
                                {
                                    // A Link becomes a single-cell table. The td uses the
                                    // TableStyle class and the anchor uses the Style class.
                                    Link Value = (Link)MyResource;
                                    // Tooltip stays null without a tooltip, and concatenating null
                                    // adds no title attribute.
                                    String Tooltip = null;
                                    if (!string.IsNullOrEmpty(Value.Tooltip))
                                    {
                                        Tooltip = " title=\\\"" + Tools.AttEncode(Value.Tooltip) + "\\\"";
                                    }

                                    // The anchor's onclick comes from GetButtonFunction with a
                                    // third argument of true, and the link text is the resource's
                                    // HTML-encoded Value.
                                    B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"" + Tooltip + "><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "TableStyle") + "\\\"><a onclick=\\\"" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true) + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\">" + Tools.HtmlEncode((String)MyResource.Value) + "</a></td></tr></table>" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.Image)
                                {
                                    // Image and GIF items get identical markup: a class-styled
                                    // v:image or img without a src, chosen by the emitted IE test.
                                    B.Append("if(IE>-1&&IE<9){" + E);
                                    B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ></v:image>" + ER + "\";" + E);
                                    B.Append("}else{" + E);
                                    B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" />" + ER + "\";" + E);
                                    B.Append("}" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.GIF)
                                {
                                    // Same markup as the Image branch. Keep the two in step if
                                    // either changes.
                                    B.Append("if(IE>-1&&IE<9){" + E);
                                    B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ></v:image>" + ER + "\";" + E);
                                    B.Append("}else{" + E);
                                    B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" />" + ER + "\";" + E);
                                    B.Append("}" + E);

                                }
                                else if (MyResource.Type == LibraryItemTypes.Button)
                                {
                                    // A Button maps mouse-down, mouse-up, over and out to class or
                                    // src swaps plus the item's scripted handlers.
                                    Button Value = (Button)MyResource;
                                    String Tooltip = null;
                                    if (!string.IsNullOrEmpty(Value.Tooltip))
                                    {
                                        Tooltip = " title=\\\"" + Tools.AttEncode(Value.Tooltip) + "\\\"";
                                    }
                                    // MouseMDown stays null without UseRelease, so the mouse-down
                                    // handler then only swaps the class or image.
                                    String ReleaseString = null;
                                    String MouseMDown = null;
                                    // With UseRelease, OnClick runs on mouse-down and OnRelease on
                                    // mouse-up. Without it, OnClick runs on mouse-up. Only the
                                    // mouse-up handler gets UseMouseOver as its fourth argument.
                                    if (Value.UseRelease)
                                    {
                                        MouseMDown = GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true);
                                        ReleaseString = GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease, true, Value.UseMouseOver);
                                    }
                                    else
                                    {
                                        ReleaseString = GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true, Value.UseMouseOver);
                                    }
                                    // An HTML fill button is a table cell whose class moves
                                    // between Style, PressStyle and OverStyle. Other fills swap
                                    // the src of an image.
                                    if (Value.FillType == ButtonFillTypes.HTML)
                                    {
                                        // With mouse-over, mouse-up returns to OverStyle, and
                                        // onmouseover and onmouseout run the item's OnOver and
                                        // OnOut code.
                                        if (Value.UseMouseOver)
                                        {
                                            // The attribute names close the literal and
                                            // concatenate the MouseDown and MouseUp variables, so
                                            // they are chosen when the script runs. MouseOver is
                                            // inserted at the start of the mouse-down body in the
                                            // same way.
                                            B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + ReleaseString + "\\\" onmouseover=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "\\\" onmouseout=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "\\\">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            // Without mouse-over, mouse-up returns to Style, and
                                            // onmouseout only resets the class, with no OnOut
                                            // code.
                                            B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + ReleaseString + "\\\" onmouseout=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';\\\">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                        }
                                    }
                                    else
                                    {
                                        // Each source starts as an empty JavaScript string
                                        // literal, so a state with no image emits this.src=''.
                                        String ButtonSrc = "''";
                                        String ButtonPressSrc = "''";
                                        String ButtonOverSrc = "''";

                                        // Any fill other than Image uses the generated
                                        // repeat-button bitmap named by GetRepeatButtonImage. Its
                                        // three states differ only by the prefixes Button_,
                                        // ButtonPress_ and ButtonOver_.
                                        if (Value.FillType != ButtonFillTypes.Image)
                                        {
                                            //RepeatButton
                                            String RBitmap = GetRepeatButtonImage(RepeatButtons, MySprite.ItemName);
                                            // With Embed, the sources are variable names, so the
                                            // emitted this.src reads a variable. Otherwise each
                                            // source is MF plus a quoted file name from
                                            // GetImageFilename and FindExport.
                                            if (Value.Embed)
                                            {
                                                ButtonSrc = "Button_" + GetBase64VariableName(RBitmap);
                                                ButtonPressSrc = "ButtonPress_" + GetBase64VariableName(RBitmap);
                                                ButtonOverSrc = "ButtonOver_" + GetBase64VariableName(RBitmap);
                                            }
                                            else
                                            {
                                                ButtonSrc = "MF+'Button_" + GetImageFilename(RBitmap, FindExport(MyMovie, RBitmap)) + "'";
                                                ButtonPressSrc = "MF+'ButtonPress_" + GetImageFilename(RBitmap, FindExport(MyMovie, RBitmap)) + "'";
                                                ButtonOverSrc = "MF+'ButtonOver_" + GetImageFilename(RBitmap, FindExport(MyMovie, RBitmap)) + "'";
                                            }
                                        }
                                        else
                                        {
                                            // With an Image fill each state image is resolved on
                                            // its own. If CanEmbedImage is true but the name is
                                            // empty or not in the library, that state keeps ''.
                                            if (CanEmbedImage(MyMovie, Value.Image))
                                            {
                                                // The library check guards GetBase64VariableName, so
                                                // an embeddable name that the library lacks produces
                                                // no variable reference.
                                                if(!string.IsNullOrEmpty(Value.Image) && MyMovie.Library.Contains(Value.Image))
                                                {
                                                    ButtonSrc = GetBase64VariableName(Value.Image);
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(Value.Image) && MyMovie.Library.Contains(Value.Image))
                                            {
                                                ButtonSrc = "MF+'" + GetImageFilename(Value.Image, FindExport(MyMovie, Value.Image)) + "'";
                                            }
                                            // The press and over images follow the same three-way
                                            // rule as the normal image, each independently.
                                            if (CanEmbedImage(MyMovie, Value.PressImage))
                                            {
                                                if (!string.IsNullOrEmpty(Value.PressImage) && MyMovie.Library.Contains(Value.PressImage))
                                                {
                                                    ButtonPressSrc = GetBase64VariableName(Value.PressImage);
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(Value.PressImage) && MyMovie.Library.Contains(Value.PressImage))
                                            {
                                                ButtonPressSrc = "MF+'" + GetImageFilename(Value.PressImage, FindExport(MyMovie, Value.PressImage)) + "'";
                                            }
                                            if (CanEmbedImage(MyMovie, Value.OverImage))
                                            {
                                                if (!string.IsNullOrEmpty(Value.OverImage) && MyMovie.Library.Contains(Value.OverImage))
                                                {
                                                    ButtonOverSrc = GetBase64VariableName(Value.OverImage);
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(Value.OverImage) && MyMovie.Library.Contains(Value.OverImage))
                                            {
                                                ButtonOverSrc = "MF+'" + GetImageFilename(Value.OverImage, FindExport(MyMovie, Value.OverImage)) + "'";
                                            }
                                        }

                                        // The VML and img branches carry the same handlers and
                                        // differ only in the tag. The sources are
                                        // attribute-encoded because they are placed inside
                                        // attributes.
                                        B.Append("if(IE>-1&&IE<9){" + E);
                                        // With mouse-over, mouse-up shows the over image and over
                                        // and out run OnOver and OnOut. Without it, mouse-up and
                                        // mouse-out restore the normal image.
                                        if (Value.UseMouseOver)
                                        {
                                            B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"this.src=" + Tools.AttEncode(ButtonPressSrc) + ";" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + ReleaseString + "\\\" onmouseover=\\\"this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(ButtonSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "\\\" ></v:image>" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"this.src=" + Tools.AttEncode(ButtonPressSrc) + ";" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(ButtonSrc) + ";" + ReleaseString + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(ButtonSrc) + ";\\\" ></v:image>" + ER + "\";" + E);
                                        }
                                        // The non-IE branch repeats the same handler text on img
                                        // elements. Any change to one branch has to be made in the
                                        // other.
                                        B.Append("}else{" + E);
                                        if (Value.UseMouseOver)
                                        {
                                            B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"this.src=" + Tools.AttEncode(ButtonPressSrc) + ";" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + ReleaseString + "\\\" onmouseover=\\\"this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(ButtonSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "\\\" />" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"this.src=" + Tools.AttEncode(ButtonPressSrc) + ";" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"this.src=" + Tools.AttEncode(ButtonSrc) + ";" + ReleaseString + "\\\" onmouseout=\\\"this.src=" + Tools.AttEncode(ButtonSrc) + ";\\\" />" + ER + "\";" + E);
                                        }
                                        B.Append("}" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.ToggleButton)
                                {
                                    // A ToggleButton is cast to Button. Its pressed state lives in
                                    // an emitted flag named C, H, L, S, H, L and S followed by
                                    // Toggle, which every handler below reads or writes.
                                    Button Value = (Button)MyResource;
                                    String Tooltip = null;
                                    if (!string.IsNullOrEmpty(Value.Tooltip))
                                    {
                                        Tooltip = " title=\\\"" + Tools.AttEncode(Value.Tooltip) + "\\\"";
                                    }
                                    // HTML-filled toggles swap classes, and image-filled ones swap
                                    // src. Both follow the same flag logic.
                                    if (Value.FillType == ButtonFillTypes.HTML)
                                    {
                                        // With UseRelease a second mouse-up clears the flag.
                                        // ReleaseString's onmouseout acts only while the flag is
                                        // clear: it restores Style, then runs OnRelease when
                                        // RunRelease is truthy, and OnOut otherwise.
                                        if (Value.UseRelease)
                                        {
                                            String ReleaseString = "onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';if(" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true) + "}else{" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "}}\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                // First mouse-up: the flag is clear, so it becomes
                                                // true and OnClick runs, and the press class stays.
                                                // Second mouse-up: the flag becomes false, OverStyle
                                                // is applied and OnRelease runs. While the flag is
                                                // true, down, over and out change nothing.
                                                B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true, Value.UseMouseOver) + "}else{C" + H + "L" + L + "S" + S + "Toggle=false;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true, Value.UseMouseOver) + "}\\\" onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "}\\\" " + ReleaseString + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                            }
                                            else //No mouse over
                                            {
                                                // Like the mouse-over case, but release returns to
                                                // Style and there is no onmouseover. This markup
                                                // also appends ReleaseString after its own
                                                // onmouseout.
                                                B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true) + "}else{C" + H + "L" + L + "S" + S + "Toggle=false;this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true) + "}\\\" onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\" " + ReleaseString + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                            }
                                        }
                                        else
                                        {
                                            // Without UseRelease no handler clears the flag, so
                                            // after the first mouse-up the element keeps its state
                                            // and ignores down, over and out. MouseOutString runs
                                            // OnOut only when RunRelease is falsy.
                                            string MouseOutString = "onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';if(!" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "}}\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                // Mouse-up sets the flag and runs OnClick with
                                                // UseMouseOver. There is no else part, unlike the
                                                // UseRelease markup.
                                                B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"\"+MouseOver+\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true, Value.UseMouseOver) + "}\\\" onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "OverStyle") + "';" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "}\\\" " + MouseOutString + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<table id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><tr><td class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "PressStyle") + "';}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true) + "}\\\" onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "';}\\\" " + MouseOutString + ">" + Tools.HtmlEncode((String)MyResource.Value) + "</td></tr></table>" + ER + "\";" + E);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Image sources for toggles are resolved exactly as for
                                        // plain buttons, with the same prefixes and embed and file
                                        // rules.
                                        String ButtonSrc = "''";
                                        String ButtonPressSrc = "''";
                                        String ButtonOverSrc = "''";

                                        if (Value.FillType != ButtonFillTypes.Image)
                                        {
                                            //RepeatButton
                                            String RBitmap = GetRepeatButtonImage(RepeatButtons, MySprite.ItemName);
                                            if (Value.Embed)
                                            {
                                                ButtonSrc = "Button_" + GetBase64VariableName(RBitmap);
                                                ButtonPressSrc = "ButtonPress_" + GetBase64VariableName(RBitmap);
                                                ButtonOverSrc = "ButtonOver_" + GetBase64VariableName(RBitmap);
                                            }
                                            else
                                            {
                                                ButtonSrc = "MF+'Button_" + GetImageFilename(RBitmap, FindExport(MyMovie, RBitmap)) + "'";
                                                ButtonPressSrc = "MF+'ButtonPress_" + GetImageFilename(RBitmap, FindExport(MyMovie, RBitmap)) + "'";
                                                ButtonOverSrc = "MF+'ButtonOver_" + GetImageFilename(RBitmap, FindExport(MyMovie, RBitmap)) + "'";
                                            }
                                        }
                                        else
                                        {
                                            if (CanEmbedImage(MyMovie, Value.Image))
                                            {
                                                if (!string.IsNullOrEmpty(Value.Image) && MyMovie.Library.Contains(Value.Image))
                                                {
                                                    ButtonSrc = GetBase64VariableName(Value.Image);
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(Value.Image) && MyMovie.Library.Contains(Value.Image))
                                            {
                                                ButtonSrc = "MF+'" + GetImageFilename(Value.Image, FindExport(MyMovie, Value.Image)) + "'";
                                            }
                                            if (CanEmbedImage(MyMovie, Value.PressImage))
                                            {
                                                if (!string.IsNullOrEmpty(Value.PressImage) && MyMovie.Library.Contains(Value.PressImage))
                                                {
                                                    ButtonPressSrc = GetBase64VariableName(Value.PressImage);
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(Value.PressImage) && MyMovie.Library.Contains(Value.PressImage))
                                            {
                                                ButtonPressSrc = "MF+'" + GetImageFilename(Value.PressImage, FindExport(MyMovie, Value.PressImage)) + "'";
                                            }
                                            if (CanEmbedImage(MyMovie, Value.OverImage))
                                            {
                                                if (!string.IsNullOrEmpty(Value.OverImage) && MyMovie.Library.Contains(Value.OverImage))
                                                {
                                                    ButtonOverSrc = GetBase64VariableName(Value.OverImage);
                                                }
                                            }
                                            else if (!string.IsNullOrEmpty(Value.OverImage) && MyMovie.Library.Contains(Value.OverImage))
                                            {
                                                ButtonOverSrc = "MF+'" + GetImageFilename(Value.OverImage, FindExport(MyMovie, Value.OverImage)) + "'";
                                            }
                                        }

                                        // The VML branch. Each of the four flag and mouse-over
                                        // combinations is emitted separately and must mirror the
                                        // img branch below it.
                                        B.Append("if(IE>-1&&IE<9){" + E);
                                        if (Value.UseRelease)
                                        {
                                            // Same mouse-out rule as the HTML toggle, but it
                                            // restores the normal image instead of a class.
                                            String ReleaseString = "onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonSrc) + ";if(" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true) + "}else{" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "}}\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true, Value.UseMouseOver) + "}else{C" + H + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true, Value.UseMouseOver) + "}\\\" onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "}\\\" " + ReleaseString + "></v:image>" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true) + "}else{C" + H + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(ButtonSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true) + "}\\\" " + ReleaseString + " ></v:image>" + ER + "\";" + E);
                                            }
                                        }
                                        else
                                        {
                                            string MouseOutString = "onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonSrc) + ";if(!" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "}}\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"\"+MouseOver+\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true, Value.UseMouseOver) + "}\\\" onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "}\\\" " + MouseOutString + "></v:image>" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<v:image id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true) + "}\\\" " + MouseOutString + "></v:image>" + ER + "\";" + E);
                                            }
                                        }
                                        B.Append("}else{" + E);

                                        // The img branch repeats the VML logic, and adds a return
                                        // of StopBubble(event) to every mouse-down handler.
                                        if (Value.UseRelease)
                                        {
                                            String ReleaseString = "onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonSrc) + ";if(" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true) + "}else{" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "}}\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                // On the second mouse-up the flag clears and the
                                                // over image is shown, because mouse-over is
                                                // enabled.
                                                B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true, Value.UseMouseOver) + "}else{C" + H + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease, true, Value.UseMouseOver) + "}\\\" onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "}\\\" " + ReleaseString + " />" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true) + "}else{C" + H + "L" + L + "S" + S + "Toggle=false;this.src=" + Tools.AttEncode(ButtonSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease,true) + "}\\\" " + ReleaseString + " />" + ER + "\";" + E);
                                            }
                                        }
                                        else
                                        {
                                            string MouseOutString = "onmouseout=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonSrc) + ";if(!" + GetVariableName("RunRelease") + "){" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "}}\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"\"+MouseOver+\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true, Value.UseMouseOver) + "}\\\" onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonOverSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "}\\\" " + MouseOutString + " />" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip + " \"+MouseDown+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){this.src=" + Tools.AttEncode(ButtonPressSrc) + ";}return " + GetFunctionName("StopBubble") + "(event);\\\" \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Toggle){C" + H + "L" + L + "S" + S + "Toggle=true;" + GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true) + "}\\\" " + MouseOutString + " />" + ER + "\";" + E);
                                            }
                                        }
                                        // Closes the emitted IE else block opened before the VML
                                        // markup.
                                        B.Append("}" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.HotSpot)
                                {
                                    // A HotSpot is a class-styled div holding a non-breaking
                                    // space. It has no visual state changes, only the scripted
                                    // handlers.
                                    HotSpot Value = (HotSpot)MyResource;
                                    String Tooltip = null;
                                    if (!string.IsNullOrEmpty(Value.Tooltip))
                                    {
                                        Tooltip = " title=\\\"" + Tools.AttEncode(Value.Tooltip) + "\\\"";
                                    }
                                    // These start as empty strings rather than null, so the
                                    // concatenated handlers are always present, even when empty.
                                    String ReleaseString="";
                                    String MouseMDown="";
                                    // Same split as a Button: with UseRelease OnClick runs on
                                    // mouse-down and OnRelease on mouse-up, and without it OnClick
                                    // runs on mouse-up.
                                    if (Value.UseRelease)
                                    {
                                        MouseMDown = GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick,true);
                                        ReleaseString = GetButtonFunction(MySprite.ItemName + "_OnRelease", Value.OnRelease, true, Value.UseMouseOver);
                                    }
                                    else
                                    {
                                        ReleaseString = GetButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick, true, Value.UseMouseOver);
                                    }

                                    // Only with mouse-over do the MouseOver insert and the
                                    // onmouseover and onmouseout handlers appear.
                                    if (Value.UseMouseOver)
                                    {
                                        B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"\"+MouseOver+\"" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"" + ReleaseString + "\\\" onmouseover=\\\"" + GetButtonFunction(MySprite.ItemName + "_OnOver", Value.OnOver) + "\\\" onmouseout=\\\"" + GetButtonFunction(MySprite.ItemName + "_OnOut", Value.OnOut) + "\\\">&nbsp;</div>" + ER + "\";" + E);
                                    }
                                    else
                                    {
                                        B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\"" + Tooltip+" \"+MouseDown+\"=\\\"" + MouseMDown + "\\\" \"+MouseUp+\"=\\\"" + ReleaseString + "\\\" >&nbsp;</div>" + ER + "\";" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.InputCheckbox || MyResource.Type == LibraryItemTypes.InputOption)
                                {
                                    // InputCheckbox and InputOption are both cast to
                                    // InputCheckbox. The Option flag, not the library type,
                                    // decides radio behaviour.
                                    InputCheckbox Value = (InputCheckbox)MyResource;

                                    String Tooltip = null;
                                    if (!string.IsNullOrEmpty(Value.Tooltip))
                                    {
                                        Tooltip = " title=\\\"" + Tools.AttEncode(Value.Tooltip) + "\\\"";
                                    }

                                    // Native style emits a real input. Otherwise an image acts as
                                    // the control and a hidden input or group input carries its
                                    // value.
                                    if (Value.UseNativeStyle)
                                    {
                                        // The value is the item's Content. The tag stays open
                                        // through the following appends until the closing step.
                                        B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" value=\\\"" + Tools.AttEncode(Value.Content) + "\\\"");
                                        // A radio uses OptionGroup as its name so the browser
                                        // groups it, and falls back to ScriptId when there is no
                                        // group. A checkbox always uses ScriptId.
                                        if (Value.Option)
                                        {
                                            B.Append(" type=\\\"radio\\\"");
                                            if (!string.IsNullOrEmpty(Value.OptionGroup))
                                            {
                                                B.Append(" name=\\\"" + Tools.AttEncode(Value.OptionGroup) + "\\\"");
                                            }
                                            else
                                            {
                                                B.Append(" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\"");
                                            }
                                        }
                                        else
                                        {
                                            B.Append(" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\"");
                                            B.Append(" type=\\\"checkbox\\\"");
                                        }
                                        // The class is the literal Button, not a RepeatStyle
                                        // lookup.
                                        B.Append(" class=\\\"Button\\\"");
                                        if (!string.IsNullOrEmpty(Value.OnChange))
                                        {
                                            B.Append(" onchange=\\\"" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange) + "\\\"");
                                        }
                                        if (!string.IsNullOrEmpty(Value.OnKeyPress))
                                        {
                                            B.Append(" onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", Value.OnKeyPress) + "if(Key==13){return false;}\\\"");
                                        }

                                        if (Value.Checked)
                                        {
                                            B.Append(" checked");
                                        }

                                        // Tooltip is placed just before the tag closes. A null
                                        // tooltip adds nothing.
                                        B.Append(Tooltip + " />" + ER + "\";" + E);
                                    }
                                    else
                                    {
                                        // Six sources cover the image control's states. Each
                                        // starts as an empty JavaScript string literal.
                                        String UncheckedSrc = "''";
                                        String UncheckedOverSrc = "''";
                                        String CheckedSrc = "''";
                                        String UncheckedPressSrc = "''";
                                        String CheckedPressSrc = "''";
                                        String CheckedFocusPressSrc = "''";

                                        // By prefix: Checkbox_ is unchecked, CheckboxFocus_
                                        // (UncheckedPressSrc) is focused and unchecked,
                                        // CheckboxOver_ is hovered and unchecked, CheckboxChecked_
                                        // is checked, CheckboxFocusChecked_ is focused and
                                        // checked, and CheckboxOverChecked_ (CheckedPressSrc) is
                                        // hovered and checked.
                                        String CBitmap = GetRepeatCheckboxImage(RepeatCheckboxes, MySprite.ItemName);

                                        // Embed selects variable names and otherwise MF-based file
                                        // names, the same rule the buttons use.
                                        if (Value.Embed)
                                        {
                                            UncheckedSrc = "Checkbox_" + GetBase64VariableName(CBitmap);
                                            UncheckedPressSrc = "CheckboxFocus_" + GetBase64VariableName(CBitmap);
                                            UncheckedOverSrc = "CheckboxOver_" + GetBase64VariableName(CBitmap);
                                            CheckedSrc = "CheckboxChecked_" + GetBase64VariableName(CBitmap);
                                            CheckedFocusPressSrc = "CheckboxFocusChecked_" + GetBase64VariableName(CBitmap);
                                            CheckedPressSrc = "CheckboxOverChecked_" + GetBase64VariableName(CBitmap);
                                        }
                                        else
                                        {
                                            UncheckedSrc = "MF+'Checkbox_" + GetImageFilename(CBitmap, FindExport(MyMovie, CBitmap)) + "'";
                                            UncheckedPressSrc = "MF+'CheckboxFocus_" + GetImageFilename(CBitmap, FindExport(MyMovie, CBitmap)) + "'";
                                            UncheckedOverSrc = "MF+'CheckboxOver_" + GetImageFilename(CBitmap, FindExport(MyMovie, CBitmap)) + "'";
                                            CheckedSrc = "MF+'CheckboxChecked_" + GetImageFilename(CBitmap, FindExport(MyMovie, CBitmap)) + "'";
                                            CheckedFocusPressSrc = "MF+'CheckboxFocusChecked_" + GetImageFilename(CBitmap, FindExport(MyMovie, CBitmap)) + "'";
                                            CheckedPressSrc = "MF+'CheckboxOverChecked_" + GetImageFilename(CBitmap, FindExport(MyMovie, CBitmap)) + "'";
                                        }
                                        // IeH collects the attributes shared by the v:image and
                                        // img tags. A ReadOnly control keeps only the id and
                                        // tooltip, with no class, handlers or tabindex.
                                        string IeH = " id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"" + Tooltip;
                                        if (!Value.ReadOnly)
                                        {
                                            IeH = IeH + " class=\\\"Button\\\"";
                                            // An option's mouse-up acts only while its C, H, L, S
                                            // Checked flag is false, so clicking an option that is
                                            // already checked does nothing.
                                            if (Value.Option)
                                            {
                                                // UnSelect stays null for options without a group,
                                                // so nothing is called to uncheck others.
                                                string UnSelect=null;
                                                if (!string.IsNullOrEmpty(Value.OptionGroup))
                                                {
                                                    // The uncheck function's name comes from C0_UnCheck_
                                                    // plus the group, and is passed this sprite's id
                                                    // without ParentId. It runs before this option sets
                                                    // its own flag.
                                                    UnSelect=GetFunctionName("C0_UnCheck_" + Value.OptionGroup) + "('C" + H + "L" + L + "S" + S + "');";
                                                    // The group's hidden input is looked up by ParentId,
                                                    // C, H and the group followed by Hidden, which
                                                    // matches the id emitted after the scene. Its value
                                                    // becomes this option's Content.
                                                    if (Value.UseMouseOver)
                                                    {
                                                        if (Value.UseFocus)
                                                        {
                                                            //if TabIndex set, don't use blur, pressout, etc when you click it, because it stays focused.
                                                            IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){" + UnSelect + "C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + H + Tools.AttEncode(Value.OptionGroup) + "Hidden');if(C" + H + "L" + L + "S" + S + "Focused){Hidden.value='" + Tools.AttEncode(Value.Content) + "';this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{Hidden.value='" + Tools.AttEncode(Value.Content) + "';this.src=" + Tools.AttEncode(CheckedPressSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                        }
                                                        else
                                                        {
                                                            // Without focus tracking, a selected option with
                                                            // mouse-over shows the hovered checked image, since
                                                            // the pointer is still over it.
                                                            IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){" + UnSelect + "C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + H + Tools.AttEncode(Value.OptionGroup) + "Hidden');Hidden.value='" + Tools.AttEncode(Value.Content) + "';this.src=" + Tools.AttEncode(CheckedPressSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                        }
                                                    }
                                                    else if (Value.UseFocus)
                                                    {
                                                        //if TabIndex set, don't use blur, pressout, etc when you click it, because it stays focused.
                                                        IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){" + UnSelect + "C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + H + Tools.AttEncode(Value.OptionGroup) + "Hidden');if(C" + H + "L" + L + "S" + S + "Focused){Hidden.value='" + Tools.AttEncode(Value.Content) + "';this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{Hidden.value='" + Tools.AttEncode(Value.Content) + "';this.src=" + Tools.AttEncode(CheckedSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                    }
                                                    else
                                                    {
                                                        // Without mouse-over or focus, a selected option
                                                        // shows the plain checked image.
                                                        IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){" + UnSelect + "C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('" + ParentId + "C" + H + Tools.AttEncode(Value.OptionGroup) + "Hidden');Hidden.value='" + Tools.AttEncode(Value.Content) + "';this.src=" + Tools.AttEncode(CheckedSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                    }
                                                }
                                                else
                                                {
                                                    // An option without a group acts as a single radio
                                                    // with its own hidden input. Selecting it copies the
                                                    // input's alt, which holds Content, into its value.
                                                    if (Value.UseMouseOver)
                                                    {
                                                        if (Value.UseFocus)
                                                        {
                                                            //if TabIndex set, don't use blur, pressout, etc when you click it, because it stays focused.
                                                            IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');if(C" + H + "L" + L + "S" + S + "Focused){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedPressSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                        }
                                                        else
                                                        {
                                                            // Hover variant: after selection the hovered checked
                                                            // image is shown.
                                                            IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedPressSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                        }
                                                    }
                                                    else if (Value.UseFocus)
                                                    {
                                                        //if TabIndex set, don't use blur, pressout, etc when you click it, because it stays focused.
                                                        IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');if(C" + H + "L" + L + "S" + S + "Focused){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                    }
                                                    else
                                                    {
                                                        // Plain variant: after selection the plain checked
                                                        // image is shown.
                                                        IeH = IeH + " \"+MouseUp+\"=\\\"if(!C" + H + "L" + L + "S" + S + "Checked){C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedSrc) + ";" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "}\\\"";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A checkbox flips its Checked flag on each
                                                // mouse-up. The hidden value becomes alt, which
                                                // holds Content, when checked, and '' when
                                                // unchecked. For example, with mouse-over, no focus
                                                // and unchecked, a click sets the flag, the value to
                                                // Content and the src to the hovered checked image.
                                                if (Value.UseMouseOver)
                                                {
                                                    if (Value.UseFocus)
                                                    {
                                                        //if TabIndex set, don't use blur, pressout, etc when you click it, because it stays focused.
                                                        IeH = IeH + " \"+MouseUp+\"=\\\"C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');if(C" + H + "L" + L + "S" + S + "Focused){if(C" + H + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(UncheckedPressSrc) + ";}}else{if(C" + H + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedPressSrc) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(UncheckedOverSrc) + ";}}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "\\\"";
                                                    }
                                                    else
                                                    {
                                                        // Unchecking while hovered shows the hovered
                                                        // unchecked image.
                                                        IeH = IeH + " \"+MouseUp+\"=\\\"C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');if(C" + H + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedPressSrc) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(UncheckedOverSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "\\\"";
                                                    }

                                                }
                                                else if (Value.UseFocus)
                                                {
                                                    //if TabIndex set, don't use blur, pressout, etc when you click it, because it stays focused.
                                                    IeH = IeH + " \"+MouseUp+\"=\\\"C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');if(C" + H + "L" + L + "S" + S + "Focused){if(C" + H + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(UncheckedPressSrc) + ";}}else{if(C" + H + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedSrc) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(UncheckedSrc) + ";}}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "\\\"";
                                                }
                                                else
                                                {
                                                    // Without mouse-over or focus, the plain checked or
                                                    // unchecked image follows the flag.
                                                    IeH = IeH + " \"+MouseUp+\"=\\\"C" + H + "L" + L + "S" + S + "Checked=!C" + H + "L" + L + "S" + S + "Checked;var Hidden=" + GetFunctionName("GetElement") + "('C" + H + "L" + L + "S" + S + "Hidden');if(C" + H + "L" + L + "S" + S + "Checked){Hidden.value=Hidden.alt;this.src=" + Tools.AttEncode(CheckedSrc) + ";}else{Hidden.value='';this.src=" + Tools.AttEncode(UncheckedSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnChange", Value.OnChange, true) + "\\\"";
                                                }
                                            }

                                            // tabindex 0 makes the image focusable. onfocus and
                                            // onblur set the Focused flag, pick the focused or
                                            // plain image for the current checked state, and run
                                            // OnFocus or OnBlur.
                                            if (Value.UseFocus)
                                            {
                                                IeH = IeH + " tabindex=\\\"0\\\"";
                                                IeH = IeH + " onfocus=\\\"C" + H + "L" + L + "S" + S + "Focused=true;if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedPressSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnFocus", Value.OnFocus, true) + "\\\"";
                                                IeH = IeH + " onblur=\\\"C" + H + "L" + L + "S" + S + "Focused=false;if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedSrc) + ";}" + GetButtonFunction(MySprite.ItemName + "_OnBlur", Value.OnBlur, true) + "\\\"";
                                            }
                                            // Hover handlers pick the hovered image by checked
                                            // state. With UseFocus, hovering does nothing while
                                            // focused, and mouse-out restores the focused image
                                            // instead of the plain one.
                                            if (Value.UseMouseOver)
                                            {
                                                if (Value.UseFocus)
                                                {
                                                    IeH = IeH + " onmouseover=\\\"if(!C" + H + "L" + L + "S" + S + "Focused){if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedPressSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedOverSrc) + ";}}\\\"";
                                                    IeH = IeH + " onmouseout=\\\"if(C" + H + "L" + L + "S" + S + "Focused){if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedFocusPressSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedPressSrc) + ";}}else{if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedSrc) + ";}}\\\"";
                                                }
                                                else
                                                {
                                                    // Without focus tracking, over and out simply switch
                                                    // between the hovered and plain images for the
                                                    // current checked state.
                                                    IeH = IeH + " onmouseover=\\\"if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedPressSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedOverSrc) + ";}\\\"";
                                                    IeH = IeH + " onmouseout=\\\"if(C" + H + "L" + L + "S" + S + "Checked){this.src=" + Tools.AttEncode(CheckedSrc) + ";}else{this.src=" + Tools.AttEncode(UncheckedSrc) + ";}\\\"";
                                                }
                                            }
                                            // The key handler follows the same pattern as text
                                            // inputs and is added only to controls that are not
                                            // ReadOnly.
                                            if (!string.IsNullOrEmpty(Value.OnKeyPress))
                                            {
                                                IeH = IeH + " onkeypress=\\\"var Key=GetKey(event);" + GetKeyButtonFunction(MySprite.ItemName + "_OnKeyPress", Value.OnKeyPress) + "if(Key==13){return false;}\\\"";
                                            }
                                        }
                                        // Checkboxes and options without a group get their own
                                        // hidden input. Grouped options are only recorded and
                                        // share one input per group, written after the scene.
                                        if (!Value.Option || string.IsNullOrEmpty(Value.OptionGroup))
                                        {
                                            // The alt always holds Content, so handlers can
                                            // restore the value. The value is preset only for a
                                            // control that starts checked.
                                            if (Value.Checked)
                                            {
                                                B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "Hidden\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" type=\\\"hidden\\\" value=\\\"" + Tools.AttEncode(Value.Content) + "\\\" alt=\\\"" + Tools.AttEncode(Value.Content) + "\\\" />" + ER + "\";" + E);
                                            }
                                            else
                                            {
                                                B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "Hidden\\\" name=\\\"" + Tools.AttEncode(MySprite.ScriptId) + "\\\" type=\\\"hidden\\\" alt=\\\"" + Tools.AttEncode(Value.Content) + "\\\" />" + ER + "\";" + E);
                                            }
                                        }
                                        else
                                        {
                                            // Each group is registered with null first. A checked
                                            // option then stores its Content, so among checked
                                            // options the last one in emission order wins, and
                                            // emission runs from the highest index down.
                                            if (!RadioGroups.ContainsKey(Value.OptionGroup))
                                            {
                                                RadioGroups.Add(Value.OptionGroup, null);
                                            }
                                            if (Value.Checked)
                                            {
                                                RadioGroups[Value.OptionGroup] = Value.Content;
                                            }
                                        }

                                        // Both tags get the same IeH attributes and differ only in
                                        // element name and closing form.
                                        B.Append("if(IE>-1&&IE<9){" + E);
                                        B.Append("B+=\"<v:image" + IeH + " ></v:image>" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        B.Append("B+=\"<img" + IeH + " />" + ER + "\";" + E);
                                        B.Append("}" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.YouTube)
                                {
                                    // YouTube and Vimeo items are emitted as empty iframes with no
                                    // src. Only the id and class identify them.
                                    B.Append("B+=\"<iframe id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"youtube-player\\\" type=\\\"text/html\\\" frameborder=\\\"0\\\" scrolling=\\\"no\\\"></iframe>" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.Vimeo)
                                {
                                    B.Append("B+=\"<iframe id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"vimeo-player\\\" type=\\\"text/html\\\" frameborder=\\\"0\\\" scrolling=\\\"no\\\" ></iframe>" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.ImageViewer)
                                {
                                    // An ImageViewer is a div with two ViewInner boxes, each
                                    // holding one ViewImg image.
                                    ImageViewer Value = (ImageViewer)MyResource;
                                    // OnClick stays null without a click handler. The markup
                                    // branches below test it to decide whether clicks run any
                                    // code.
                                    String OnClick = null;
                                    if (!string.IsNullOrEmpty(Value.OnClick))
                                    {
                                        // The emitted code reads the viewer's Details object from
                                        // window. Index is one-based, Img plus 1, and Image is the
                                        // current name. With no images, Index stays 0 and Image
                                        // null before the item's handler runs.
                                        OnClick = "var Details=window['C" + H + "L" + L + "S" + S + "Details'];var Index=0,Image=null;if(Details.Imgs.length>0){Index=Details.Img+1;Image=Details.ImgNames[Details.Img];}" + GetIndexImageButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick);
                                    }
                                    // Swipe support adds mouse and touch handlers whose function
                                    // names are built from the direction's enum name, for example
                                    // IVEndSwipeLeftToRightM for mouse and IVEndSwipeLeftToRightT
                                    // for touch.
                                    if (Value.AllowSwipe)
                                    {
                                        ImageViewTransitionDirection SwipeDirection = Value.TransitionDirection;
                                        // Without a direction the swipe direction falls back to
                                        // LeftToRight, whatever TransitionDirection holds.
                                        if (!Value.HasDirection)
                                        {
                                            SwipeDirection = ImageViewTransitionDirection.LeftToRight;
                                        }
                                        // Here mouse-up runs the click code only when the
                                        // end-swipe function returns a falsy value, so a swipe
                                        // does not also count as a click.
                                        if (!string.IsNullOrEmpty(OnClick))
                                        {
                                            B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ondragstart=\\\"return false;\\\" onmousedown=\\\"" + GetFunctionName("IVStartSwipe") + "(event);\\\" onmouseup=\\\"if(!" + GetFunctionName("IVEndSwipe" + SwipeDirection + "M") + "('C" + H + "L" + L + "S" + S + "',event)){" + OnClick + "}\\\"><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + SwipeDirection + "T") + "('C" + H + "L" + L + "S" + S + "',event);\\\" /></div><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + SwipeDirection + "T") + "('C" + H + "L" + L + "S" + S + "',event);\\\" /></div></div>" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ondragstart=\\\"return false;\\\" onmousedown=\\\"" + GetFunctionName("IVStartSwipe") + "(event);\\\" onmouseup=\\\"" + GetFunctionName("IVEndSwipe" + SwipeDirection + "M") + "('C" + H + "L" + L + "S" + S + "',event)\\\"><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + SwipeDirection + "T") + "('C" + H + "L" + L + "S" + S + "',event);\\\" /></div><div class=\\\"ViewInner\\\" ondragstart=\\\"return false;\\\"><img class=\\\"ViewImg\\\" ondragstart=\\\"return false;\\\" ontouchstart=\\\"" + GetFunctionName("IVStartSwipeT") + "(event);\\\" ontouchmove=\\\"" + GetFunctionName("IVEndSwipe" + SwipeDirection + "T") + "('C" + H + "L" + L + "S" + S + "',event);\\\" /></div></div>" + ER + "\";" + E);
                                        }
                                    }
                                    else
                                    {
                                        // Without swipe support, the click code runs directly on
                                        // mouse-up, and dragging is not suppressed on the inner
                                        // images.
                                        if (!string.IsNullOrEmpty(OnClick))
                                        {
                                            B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" onmouseup=\\\"" + OnClick + "\\\"><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div></div>" + ER + "\";" + E);
                                        }
                                        else
                                        {
                                            B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" /></div></div>" + ER + "\";" + E);
                                        }
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.ImageSequence)
                                {
                                    // An ImageSequence has a single ViewInner and image and no
                                    // class or handlers.
                                    B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\"><div class=\\\"ViewInner\\\"><img class=\\\"ViewImg\\\" style=\\\"display:block;\\\" /></div></div>" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.ImageGrid)
                                {
                                    // An ImageGrid emits all of its cells inside one emitted
                                    // statement, opened with the outer div and closed after the
                                    // loop.
                                    ImageGrid Value = (ImageGrid)MyResource;
                                    // This append opens the literal without closing it. The cell
                                    // appends in the loop and the closing append complete the same
                                    // emitted statement.
                                    B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" onselectstart=\\\"return false;\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\" ><div style=\\\"display:block;\\\">");

                                    string Class;
                                    // One cell per entry in ImageList, with G as its zero-based
                                    // position.
                                    for (int G = 0; G < Value.ImageList.Count; G++)
                                    {
                                        // Class is rebuilt for every image. Without OnClick a cell
                                        // gets only the ImageStyle class and no handlers.
                                        Class = "class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "ImageStyle") + "\\\"";
                                        if (!string.IsNullOrEmpty(Value.OnClick))
                                        {
                                            // Mouse-down applies ImagePressStyle after the
                                            // MouseOver insert. The attribute name comes from the
                                            // MouseDown variable when the script runs.
                                            Class += " \"+MouseDown+\"=\\\"\"+MouseOver+\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName+"ImagePressStyle") + "';\\\"";
                                            if (Value.UseMouseOver)
                                            {
                                                // The click code sees a one-based Index, G plus 1,
                                                // so the third image gets 3, and the image name as
                                                // an attribute-encoded string. MouseOut is appended
                                                // at the end of the handler body.
                                                Class += " \"+MouseUp+\"=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "ImageOverStyle") + "';var Index=" + (G + 1) + ";var Image='" + Tools.AttEncode(Value.ImageList[G].Name) + "';" + GetIndexImageButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick) + "\"+MouseOut+\"\\\"";
                                                Class += " onmouseover=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "ImageOverStyle") + "';\\\"";
                                                Class += " onmouseout=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "ImageStyle") + "';\\\"";
                                            }
                                            else
                                            {
                                                // Without mouse-over, mouse-up runs the same click
                                                // code without a class change, and mouse-out resets
                                                // to ImageStyle.
                                                Class += " \"+MouseUp+\"=\\\"var Index=" + (G + 1) + ";var Image='" + Tools.AttEncode(Value.ImageList[G].Name) + "';" + GetIndexImageButtonFunction(MySprite.ItemName + "_OnClick", Value.OnClick) + "\"+MouseOut+\"\\\"";
                                                Class += " onmouseout=\\\"this.className='" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "ImageStyle") + "';\\\"";
                                            }
                                        }

                                        // Embeddable images get an id with the suffix i and G and
                                        // no src. Other images get an MF-based src to a file named
                                        // from the image name plus _Thumb.
                                        if (CanEmbedImage(MyMovie, Value.ImageList[G].Name))
                                        {
                                            B.Append("<div " + Class + "><img id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "i" + G + "\\\" style=\\\"display:block;\\\" /></div>");
                                        }
                                        else
                                        {
                                            //Only happens with ones we've extracted and resized here, with thumbnails, or multi and multithumbnails
                                            B.Append("<div " + Class + "><img src=\\\"\"+MF+\"" + GetImageFilename(Value.ImageList[G].Name + "_Thumb", FindExport(MyMovie, Value.ImageList[G].Name)) + "\\\" style=\\\"display:block;\\\" /></div>");
                                        }
                                    }
                                    // Closes the inner and outer divs and the emitted statement
                                    // opened before the loop.
                                    B.Append("</div></div>" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.HTML)
                                {
                                    // An HTML item's content sits between this opening div
                                    // statement and the closing one below.
                                    B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"" + GetRepeatStyle(RepeatStyle, MySprite.ItemName + "Style") + "\\\">" + ER + "\";" + E);
                                    // AddHTMLToB appends its own statements for the item's HTML,
                                    // using the same E and ER, between the two div statements.
                                    AddHTMLToB(B, ((HTMLItem)MyResource).HTML.Value, E, ER);
                                    B.Append("B+=\"</div>" + ER + "\";" + E);
                                }
                                else if (MyResource.Type == LibraryItemTypes.Timeline)
                                {
                                    // A Timeline item recurses into its own scene data, with this
                                    // sprite's id as the new ParentId.
                                    Timeline Value = (Timeline)MyResource;

                                    // A timeline with no scenes emits nothing, not even the span.
                                    if (Value.TimelineData.SceneCount > 0)
                                    {
                                        B.Append("B+=\"<span id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" >" + ER + "\";" + E);
                                        // Nested ids extend the parent's, for example C0L2S1
                                        // followed by C0L0S0. The same dictionaries, cache and
                                        // SourceVarIndex are shared, so shape variable numbers
                                        // stay unique across the recursion.
                                        B.Append(GetSceneHolderBody(Value.TimelineData, ParentId + "C" + H + "L" + L + "S" + S,RepeatStyle,RepeatButtons,RepeatCheckboxes,MySourceIds,ImageDetails,ref SourceVarIndex,App,E,ER));
                                        B.Append("B+=\"</span>" + ER + "\";" + E);
                                    }
                                }
                                else if (MyResource.Type == LibraryItemTypes.Page)
                                {
                                    // A Page becomes an iframe with class page-viewer. Its
                                    // attributes are collected in Scroll first.
                                    Page Value = (Page)MyResource;
                                    string Scroll = null;
                                    // Scroll starts as null, and concatenating null adds nothing,
                                    // so the first attribute string stands alone.
                                    if (!Value.ShowScrollbars)
                                    {
                                        Scroll = Scroll + " scrolling=\\\"no\\\"";
                                    }
                                    else
                                    {
                                        Scroll = Scroll + " scrolling=\\\"auto\\\"";
                                    }
                                    Scroll = Scroll + " allowfullscreen webkitallowfullscreen mozallowfullscreen oallowfullscreen msallowfullscreen";
                                    Scroll = Scroll + " allowtransparency=\\\"true\\\"";

                                    // A src and title are written only when Preload is set and a
                                    // URL exists. Otherwise the iframe starts empty.
                                    if (Value.Preload && !string.IsNullOrEmpty(Value.Url))
                                    {
                                        Scroll = Scroll + " src=\\\"" + Tools.AttEncode(Value.Url) + "\\\"";
                                        Scroll = Scroll + " title=\\\"" + Tools.AttEncode(Value.Url) + "\\\"";
                                    }

                                    // Every attribute gathered in Scroll is placed between the
                                    // type and frameborder attributes.
                                    B.Append("B+=\"<iframe id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\" class=\\\"page-viewer\\\" type=\\\"text/html\\\"" + Scroll + " frameborder=\\\"0\\\"></iframe>" + ER + "\";" + E);

                                }
                                else if (MyResource is LordaNo.Animation.Shape)
                                {

                                    // Shape markup is built once per resource into an emitted
                                    // variable, with {id} as a placeholder. Later sprites using
                                    // the same resource reuse that variable.
                                    if (MySourceIds.ContainsKey(MyResource))
                                    {
                                        HasSource = true;
                                        // JavaScript's replace with a string pattern replaces the
                                        // first match only. Whichever runtime branch built the
                                        // variable holds exactly one {id}, so the sprite's id
                                        // lands on the root element.
                                        B.Append("B+=" + MySourceIds[MyResource] + ".replace(\"{id}\",\"" + ParentId + "C" + H + "L" + L + "S" + S + "\");" + E);
                                    }
                                    if (!HasSource)
                                    {
                                        // Pre-incremented, so if the caller starts the counter at
                                        // 0 the first variable is S1. The ref parameter keeps
                                        // numbering unique across recursive calls.
                                        SourceVarIndex++;
                                        B.Append("var S" + SourceVarIndex + "=\"\";" + E);

                                        // The Shape is drawn from one set of VML or SVG path data,
                                        // scaled by the ratios read from ImageDetails.
                                        Shape Line = (Shape)MyResource;

                                        // The emitted IE test picks VML, and its else part picks
                                        // SVG or an img by HasSVG.
                                        B.Append("if(IE>-1&&IE<9){" + E);
                                        // With no ImageDetails entry all three ratios stay 1.
                                        // Otherwise AveRatio comes from the details, MaxZoom is
                                        // the smaller zoom and AveRatioC the larger.
                                        AveRatio = 1;
                                        Double MaxZoom = 1;
                                        Double AveRatioC = 1;
                                        if (ImageDetails.ContainsKey(MySprite.ItemName))
                                        {
                                            ExporterImageDetails Details = ImageDetails[MySprite.ItemName];
                                            AveRatio = Details.AveRatio;
                                            MaxZoom = Math.Min(Details.MaxZoomX, Details.MaxZoomY);
                                            AveRatioC = Math.Max(Details.MaxZoomX, Details.MaxZoomY);
                                        }
                                        // MinBorderWidth is half the border width by integer
                                        // division, so a width of 5 gives 2. It pads each side of
                                        // the coordinate space so the stroke is not clipped.
                                        int MinBorderWidth=0;
                                        if(Line.BorderType!=BorderTypes.None)
                                        {
                                            MinBorderWidth=Line.BorderWidth/2;
                                        }
                                        // The coordsize is 10 times 100 plus twice the padding.
                                        // With padding 2 this gives 1040 by 1040. GetVML receives
                                        // the same padding and AveRatio.
                                        B.Append("S" + SourceVarIndex + "+=\"<v:shape id=\\\"{id}\\\" coordsize=\\\"" + (10*(100+MinBorderWidth+MinBorderWidth)) + " " + (10*(100+MinBorderWidth+MinBorderWidth)) + "\\\" path=\\\"" + Line.GetVML(MinBorderWidth,AveRatio) + "\\\"");

                                        // fillcolor is written only for closed, filled shapes.
                                        // Opacity is handled separately by the v:fill children.
                                        if (Line.IsClosed && Line.FillType != LordaNo.Animation.FillTypes.None)
                                        {
                                            B.Append(" fillcolor=\\\"" + Tools.FromSolidColor(Line.Color) + "\\\"");
                                        }
                                        // The stroke weight uses the larger zoom. For example,
                                        // border 3 with zooms 1.5 and 2 gives 1.5.
                                        if (Line.BorderType != BorderTypes.None)
                                        {
                                            B.Append(" strokecolor=\\\"" + Tools.FromSolidColor(Line.BorderColor) + "\\\"");
                                            double Width = Line.BorderWidth * (1 / AveRatioC);
                                            B.Append(" strokeweight=\\\"" + ToDoubleString(Width) + "\\\"");
                                        }
                                        B.Append(">");
                                        /*Opacity does not actually change the color of the fill or stroke, it creates opacity using a second layer.  So as it has to be on a 
                                         * second layer, it will always place on top, preventing colors from mixing correctly in stacked shapes.
                                         * 
                                         * For now, aim to always set everything to fully opaque, use color alpha for opacity.
                                         */
                                        if (!Line.IsClosed || Line.FillType == FillTypes.None)
                                        {
                                            // Open or unfilled shapes get a fully transparent
                                            // fill, so the closing of the path is not filled.
                                            B.Append("<v:fill opacity=\\\"0%\\\" />");
                                        }
                                        else if (Line.IsClosed && Line.FillType == FillTypes.Gradient)
                                        {
                                            // Dividing the 0 to 255 alpha by 2.55 gives a whole
                                            // percent: 128 becomes 50.19 and is truncated to 50,
                                            // while 255 gives 100. The gradient angle is negated
                                            // for VML.
                                            B.Append("<v:fill opacity=\\\"" + (int)(Line.Color.A / 2.55) + "%\\\"  opacity2=\\\"" + (int)(Line.GradientColor.A / 2.55) + "%\\\" color2=\\\"" + Tools.FromSolidColor(Line.GradientColor) + "\\\" type=\\\"gradient\\\" angle=\\\"" + (-Line.GradientAngle) + "\\\" />");
                                        }
                                        else if (Line.IsClosed && Line.FillType == FillTypes.RadialGradient)
                                        {
                                            // focusposition maps the gradient centre to a 0 to 1
                                            // fraction: a centre of 0 gives 0.5, and 50 gives 1.
                                            B.Append("<v:fill opacity=\\\"" + (int)(Line.Color.A / 2.55) + "%\\\"  opacity2=\\\"" + (int)(Line.GradientColor.A / 2.55) + "%\\\" color2=\\\"" + Tools.FromColor(Line.GradientColor) + "\\\" type=\\\"gradientRadial\\\" method=\\\"sigma\\\" focus=\\\"100%\\\" focusposition=\\\"" + Tools.ToDoubleOrInt((Line.GradientCenterX + 50) / 100) + "," + Tools.ToDoubleOrInt((Line.GradientCenterY + 50) / 100) + "\\\" focussize=\\\"0, 0\\\" />");
                                        }
                                        else
                                        {
                                            B.Append("<v:fill opacity=\\\"" + (int)(Line.Color.A / 2.55) + "%\\\" />");
                                        }

                                        // Unlike the Line branch, a solid border here also gets a
                                        // v:stroke carrying its alpha as an opacity percent.
                                        if (Line.BorderType == BorderTypes.Dashed)
                                        {
                                            B.Append("<v:stroke opacity=\\\"" + (int)(Line.BorderColor.A / 2.55) + "%\\\" dashstyle=\\\"shortdash\\\" />");
                                        }
                                        else if (Line.BorderType == BorderTypes.Dotted)
                                        {
                                            B.Append("<v:stroke opacity=\\\"" + (int)(Line.BorderColor.A / 2.55) + "%\\\" dashstyle=\\\"shortdot\\\" />");
                                        }
                                        else if (Line.BorderType == BorderTypes.Solid)
                                        {
                                            B.Append("<v:stroke opacity=\\\"" + (int)(Line.BorderColor.A / 2.55) + "%\\\" />");
                                        }
                                        else if (Line.BorderType == BorderTypes.None)
                                        {
                                            B.Append("<v:stroke opacity=\\\"0%\\\" />");
                                        }
                                        // Ends the VML markup and the emitted IE part. The else
                                        // part that follows holds the SVG and img alternatives.
                                        B.Append("</v:shape>" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        // When HasSVG is falsy, the else part below emits an img
                                        // whose alt is the shape's Type.
                                        B.Append("if(HasSVG){" + E);
                                        // The viewBox width is ceil(AveRatio times 100) plus twice
                                        // the padding plus 1, and its height is 101 plus twice the
                                        // padding. With AveRatio 1.5 and padding 2 this gives 0 0
                                        // 155 105. preserveAspectRatio none stretches it to the
                                        // element's box.
                                        B.Append("S" + SourceVarIndex + "+=\"<svg id=\\\"{id}\\\" viewBox=\\\"0 0 " + ((int)Math.Ceiling(AveRatio * 100) + MinBorderWidth + MinBorderWidth + 1) + " " + ((101 + MinBorderWidth + MinBorderWidth)) + "\\\" preserveAspectRatio=\\\"none\\\" >" + ER + "\";" + E);


                                        // Gradient definitions are emitted before the path, under
                                        // an id made from this sprite's id plus Gradient.
                                        if (Line.IsClosed && Line.FillType == FillTypes.Gradient)
                                        {
                                            // Multiplying by pi/180 turns degrees into radians,
                                            // after adding 90 to the angle. For an angle of 0, cos
                                            // is about 0 and sin is 1, so the start point is
                                            // 50%,0% and the end point is 50% times AveRatio,
                                            // 100%.
                                            double Degrees = (0.017453292519943295 * (Line.GradientAngle + 90));
                                            // Only the x coordinates are scaled by AveRatio,
                                            // matching the viewBox width. The inner int cast
                                            // truncates before the scaling.
                                            int DX = (int)(AveRatio * (50 + (int)(50 * Math.Cos(Degrees))));
                                            int DY = 50 + (int)(50 * Math.Sin(Degrees));
                                            int DX2 = (int)(AveRatio * (50 + (int)(50 * Math.Cos(Degrees + Math.PI))));
                                            int DY2 = 50 + (int)(50 * Math.Sin(Degrees + Math.PI));
                                            B.Append("S" + SourceVarIndex + "+=\"<defs><linearGradient id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "Gradient\\\" x1=\\\"" + DX2 + "%\\\" y1=\\\"" + DY2 + "%\\\" x2=\\\"" + DX + "%\\\" y2=\\\"" + DY + "%\\\" ><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Line.Color) + ";stop-opacity:" + Tools.ToMoney(Line.Color.A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Line.GradientColor) + ";stop-opacity:" + Tools.ToMoney(Line.GradientColor.A / 255d) + ";\\\"/></linearGradient></defs>" + ER + "\";" + E);
                                        }
                                        else if (Line.IsClosed && Line.FillType == FillTypes.RadialGradient)
                                        {
                                            // The ceiling of the square root of 5000 is 71. Since
                                            // 5000 is 50 squared plus 50 squared, a 71% radius
                                            // from the centre reaches the corners.
                                            int Radius = (int)Math.Ceiling(Math.Sqrt(5000));
                                            // fx and fy are the gradient centre shifted by 50, so
                                            // a centre of 0 lands at 50%.
                                            B.Append("S" + SourceVarIndex + "+=\"<defs><radialGradient id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "Gradient\\\" cx=\\\"50%\\\" cy=\\\"50%\\\" r=\\\"" + Radius + "%\\\" fx=\\\"" + Tools.ToDoubleOrInt(Line.GradientCenterX + 50) + "%\\\" fy=\\\"" + Tools.ToDoubleOrInt(Line.GradientCenterY + 50) + "%\\\"><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Line.Color) + ";stop-opacity:" + Tools.ToMoney(Line.Color.A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Line.GradientColor) + ";stop-opacity:" + Tools.ToMoney(Line.GradientColor.A / 255d) + ";\\\"/></radialGradient></defs>" + ER + "\";" + E);
                                        }

                                        // The path's d data come from GetSVG with the same padding
                                        // and AveRatio as the viewBox. Its attributes follow until
                                        // the closing step.
                                        B.Append("S" + SourceVarIndex + "+=\"<path d=\\\"" + Line.GetSVG(MinBorderWidth,AveRatio) + "\\\"");
                                        // The evenodd fill rule is written only for closed, filled
                                        // shapes.
                                        if (Line.IsClosed && Line.FillType != LordaNo.Animation.FillTypes.None)
                                        {
                                            B.Append(" fill-rule=\\\"evenodd\\\"");
                                            if (Line.FillType == LordaNo.Animation.FillTypes.Gradient || Line.FillType == LordaNo.Animation.FillTypes.RadialGradient)
                                            {
                                                // The fill refers to the gradient id defined above,
                                                // which is built from this sprite's id.
                                                B.Append(" fill=\\\"url(#" + ParentId + "C" + H + "L" + L + "S" + S + "Gradient)\\\"");
                                            }
                                            else
                                            {
                                                B.Append(" fill=\\\"" + Tools.FromSolidColor(Line.Color) + "\\\"");
                                                B.Append(" fill-opacity=\\\"" + Tools.ToMoney(Line.Color.A / 255d) + "\\\"");
                                            }
                                        }
                                        else
                                        {
                                            B.Append(" fill=\\\"none\\\"");
                                        }
                                        // The SVG stroke uses MaxZoom, the smaller zoom, where VML
                                        // uses the larger one. For example, border 3 with zooms
                                        // 1.5 and 2 gives 2 here.
                                        if (Line.BorderType != BorderTypes.None)
                                        {
                                            B.Append(" stroke=\\\"" + Tools.FromSolidColor(Line.BorderColor) + "\\\"");
                                            // Dotted uses a dash array of width and width, and
                                            // Dashed uses twice the width. A width of 2 therefore
                                            // gives 2 2 for dotted and 4 4 for dashed.
                                            double Width = Line.BorderWidth * (1 / MaxZoom);
                                            //Allow Zoom to set the width instead of blanket JPG export width
                                            B.Append(" stroke-opacity=\\\"" + Tools.ToMoney(Line.BorderColor.A / 255d) + "\\\"");
                                            B.Append(" stroke-width=\\\"" + ToDoubleString(Width) + "\\\"");
                                            if (Line.BorderType == BorderTypes.Dotted)
                                            {
                                                B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width) + " " + ToDoubleString(Width) + "\\\"");
                                            }
                                            if (Line.BorderType == BorderTypes.Dashed)
                                            {
                                                B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width * 2) + " " + ToDoubleString(Width * 2) + "\\\"");
                                            }
                                        }
                                        else
                                        {
                                            B.Append(" stroke=\\\"none\\\"");
                                        }
                                        B.Append(" />" + ER + "\";" + E);

                                        B.Append("S" + SourceVarIndex + "+=\"</svg>" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        // Without SVG, the fallback is an img whose alt is the
                                        // shape's Type. It has no src and carries only the {id}
                                        // placeholder.
                                        B.Append("S" + SourceVarIndex + "+=\"<img id=\\\"{id}\\\" alt=\\\"" + Line.Type + "\\\" />" + ER + "\";" + E);
                                        B.Append("}}" + E);
                                        // The first use also appends the built variable to B, with
                                        // this sprite's id replacing {id}.
                                        B.Append("B+=S" + SourceVarIndex + ".replace(\"{id}\",\"" + ParentId + "C" + H + "L" + L + "S" + S + "\");" + E);
                                        // This branch runs only when ContainsKey was false, so the
                                        // Add never meets an existing key.
                                        MySourceIds.Add(MyResource, "S" + SourceVarIndex);
                                    }
                                }
                                else if (MyResource is LordaNo.Animation.Shapes)
                                {
                                    // The Shapes cache works like the Shape cache, with the same
                                    // replace of the {id} placeholder.
                                    if (MySourceIds.ContainsKey(MyResource))
                                    {
                                        HasSource = true;
                                        B.Append("B+=" + MySourceIds[MyResource] + ".replace(\"{id}\",\"" + ParentId + "C" + H + "L" + L + "S" + S + "\");" + E);
                                    }

                                    if (!HasSource)
                                    {
                                        // Increments the same shared counter as the Shape branch,
                                        // so Shape and Shapes variables never share a number.
                                        SourceVarIndex++;
                                        B.Append("var S" + SourceVarIndex + "=\"\";" + E);

                                        // Shapes holds several sub-shapes, indexed by G, inside
                                        // one group or svg element.
                                        Shapes Value = (Shapes)MyResource;
                                        B.Append("if(IE>-1&&IE<9){" + E);

                                        AveRatio = 1;
                                        double MaxZoom = 1;
                                        double AveRatioC = 1;
                                        double AveRatioD = 1;
                                        double AveRatioCD = 1;
                                        // AveRatioCD is the mean of the smaller and larger zoom.
                                        // AveRatioD is the smaller of zoom times 100 over the
                                        // bounds width and height. For example, zooms 2 and 2 with
                                        // bounds 200 by 100 give 1 and 2, so AveRatioD is 1 and
                                        // AveRatioCD is 2.
                                        if (ImageDetails.ContainsKey(MySprite.ItemName))
                                        {
                                            ExporterImageDetails Details = ImageDetails[MySprite.ItemName];
                                            AveRatio = Details.AveRatio;
                                            MaxZoom = Math.Min(Details.MaxZoomX, Details.MaxZoomY);
                                            AveRatioC = Math.Max(Details.MaxZoomX, Details.MaxZoomY);
                                            AveRatioCD = (AveRatioC + MaxZoom) / 2;
                                            AveRatioD = Math.Min(((Details.MaxZoomX * 100) / Value.AllBounds.Width), ((Details.MaxZoomY * 100) / Value.AllBounds.Height));
                                        }
                                        // The padding is AveRatioD times the largest border width,
                                        // halved and divided by AveRatioCD. Math.Round rounds
                                        // halves to even. With the figures above and a maximum
                                        // border of 4, this is Round(1.0) = 1.
                                        int MinBorderWidth = (int)Math.Round((AveRatioD * Value.GetMaxBorderWidth()) * 0.5 / AveRatioCD);

                                        //Generates base shapes
                                        B.Append("var VG" + SourceVarIndex + "=\"<v:shape coordsize=\\\"" + (10 * (100 + MinBorderWidth + MinBorderWidth)) + " " + (10 * (100 + MinBorderWidth + MinBorderWidth)) + "\\\" style=\\\"display:block;width:100px;height:100px;\\\" path=\\\"\";" + E);
                                        // The group's coordsize is 100 plus twice the padding,
                                        // while each sub-shape uses ten times that, keeping the
                                        // VML scale the same as the single Shape branch.
                                        B.Append("S" + SourceVarIndex + "+=\"<v:group id=\\\"{id}\\\" coordsize=\\\"" + (100 + MinBorderWidth + MinBorderWidth) + " " + (100 + MinBorderWidth + MinBorderWidth) + "\\\">" + ER + "\";" + E);
                                        // One v:shape per sub-shape, each starting with the VG
                                        // prefix, which holds the opening tag up to the path
                                        // attribute.
                                        for (int G = 0; G < Value.Count; G++)
                                        {
                                            // Each sub-shape's VML path comes from GetVML with the
                                            // same padding and AveRatio. Its attributes follow
                                            // until that element closes.
                                            B.Append("S" + SourceVarIndex + "+=VG" + SourceVarIndex + "+\"" + Value.GetVML(G,MinBorderWidth,AveRatio) + "\\\"");

                                            if (Value.IsClosed(G) && Value.FillType(G) != LordaNo.Animation.FillTypes.None)
                                            {
                                                B.Append(" fillcolor=\\\"" + Tools.FromSolidColor(Value.Color(G)) + "\\\"");
                                            }
                                            if (Value.BorderType(G) != BorderTypes.None)
                                            {
                                                B.Append(" strokecolor=\\\"" + Tools.FromSolidColor(Value.BorderColor(G)) + "\\\"");
                                                // Stroke widths scale by AveRatioD over AveRatioCD.
                                                // With the figures above, a border of 4 becomes 2.
                                                double Width = Value.BorderWidth(G) * (AveRatioD / AveRatioCD);
                                                B.Append(" strokeweight=\\\"" + ToDoubleString(Width) + "\\\"");
                                            }

                                            B.Append(">");
                                            // A closed shape gets a v:fill child only for Solid,
                                            // Gradient or RadialGradient fills, and an open or
                                            // unfilled one gets a transparent fill.
                                            if (!Value.IsClosed(G) || Value.FillType(G) == FillTypes.None)
                                            {
                                                B.Append("<v:fill opacity=\\\"0%\\\" />");
                                            }
                                            else if (Value.IsClosed(G) && Value.FillType(G) == FillTypes.Gradient)
                                            {
                                                B.Append("<v:fill opacity=\\\"" + (int)(Value.Color(G).A / 2.55) + "%\\\" opacity2=\\\"" + (int)(Value.GradientColor(G).A / 2.55) + "%\\\" color2=\\\"" + Tools.FromSolidColor(Value.GradientColor(G)) + "\\\" type=\\\"gradient\\\" angle=\\\"" + (-Value.GradientAngle(G)) + "\\\" />");
                                            }
                                            else if (Value.IsClosed(G) && Value.FillType(G) == FillTypes.RadialGradient)
                                            {
                                                B.Append("<v:fill opacity=\\\"" + (int)(Value.Color(G).A / 2.55) + "%\\\" opacity2=\\\"" + (int)(Value.GradientColor(G).A / 2.55) + "%\\\" color2=\\\"" + Tools.FromSolidColor(Value.GradientColor(G)) + "\\\" type=\\\"gradientRadial\\\" method=\\\"sigma\\\" focus=\\\"100%\\\" focusposition=\\\"" + Tools.ToDoubleOrInt((Value.GradientCenterX(G) + 50) / 100) + "," + Tools.ToDoubleOrInt((Value.GradientCenterY(G) + 50) / 100) + "\\\" focussize=\\\"0, 0\\\" />");
                                            }
                                            else if (Value.IsClosed(G) && Value.FillType(G) == FillTypes.Solid)
                                            {
                                                // Solid fills carry their alpha as an opacity
                                                // percent.
                                                B.Append("<v:fill opacity=\\\"" + (int)(Value.Color(G).A / 2.55) + "%\\\" />");
                                            }

                                            if (Value.BorderType(G) == BorderTypes.Dashed)
                                            {
                                                B.Append("<v:stroke opacity=\\\"" + (int)(Value.BorderColor(G).A / 2.55) + "%\\\" dashstyle=\\\"shortdash\\\" />");
                                            }
                                            else if (Value.BorderType(G) == BorderTypes.Dotted)
                                            {
                                                B.Append("<v:stroke opacity=\\\"" + (int)(Value.BorderColor(G).A / 2.55) + "%\\\" dashstyle=\\\"shortdot\\\" />");
                                            }
                                            else if (Value.BorderType(G) == BorderTypes.Solid)
                                            {
                                                B.Append("<v:stroke opacity=\\\"" + (int)(Value.BorderColor(G).A / 2.55) + "%\\\" />");
                                            }
                                            else if (Value.BorderType(G) == BorderTypes.None)
                                            {
                                                B.Append("<v:stroke opacity=\\\"0%\\\" />");
                                            }

                                            // Each sub-shape closes its own v:shape and emitted
                                            // statement.
                                            B.Append("</v:shape>" + ER + "\";" + E);
                                        }
                                        // Closes the group. The variable now holds the complete
                                        // VML for all sub-shapes.
                                        B.Append("S" + SourceVarIndex + "+=\"</v:group>" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        B.Append("if(HasSVG){" + E);
                                        // The SG prefix starts every path with fill-rule evenodd
                                        // and an open d attribute, whatever its fill type.
                                        B.Append("var SG" + SourceVarIndex + "=\"<path fill-rule=\\\"evenodd\\\" d=\\\"\";" + E);
                                        // Unlike the single Shape, this viewBox is square and not
                                        // scaled by AveRatio: 101 plus twice the padding on each
                                        // side.
                                        B.Append("S" + SourceVarIndex + "+=\"<svg id=\\\"{id}\\\" viewBox=\\\"0 0 " + (101 + MinBorderWidth + MinBorderWidth) + " " + ((101 + MinBorderWidth + MinBorderWidth)) + "\\\" preserveAspectRatio=\\\"none\\\">" + ER + "\";" + E);
                                        // A defs block is written only when HasGradient is true.
                                        // It holds one gradient per closed gradient sub-shape.
                                        if (Value.HasGradient)
                                        {
                                            B.Append("S" + SourceVarIndex + "+=\"<defs>");

                                            // Gradient ids end in D, the index and Gradient,
                                            // matching the fill reference built with the same
                                            // index further down.
                                            for (int V = 0; V < Value.Count; V++)
                                            {
                                                if (Value.IsClosed(V) && Value.FillType(V) == FillTypes.Gradient)
                                                {
                                                    Double Degrees = (0.017453292519943295 * (Value.GradientAngle(V) + 90));
                                                    // Same angle maths as the Shape branch, but the x
                                                    // coordinates are not scaled by AveRatio, matching
                                                    // the unscaled viewBox.
                                                    int DX = 50 + (int)(50 * Math.Cos(Degrees));
                                                    int DY = 50 + (int)(50 * Math.Sin(Degrees));
                                                    int DX2 = 50 + (int)(50 * Math.Cos(Degrees + Math.PI));
                                                    int DY2 = 50 + (int)(50 * Math.Sin(Degrees + Math.PI));
                                                    B.Append("<linearGradient id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "D" + V + "Gradient\\\" x1=\\\"" + DX2 + "%\\\" y1=\\\"" + DY2 + "%\\\" x2=\\\"" + DX + "%\\\" y2=\\\"" + DY + "%\\\" ><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Value.Color(V)) + ";stop-opacity:" + Tools.ToMoney(Value.Color(V).A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Value.GradientColor(V)) + ";stop-opacity:" + Tools.ToMoney(Value.GradientColor(V).A / 255d) + ";\\\"/></linearGradient>");
                                                }
                                                else if (Value.IsClosed(V) && Value.FillType(V) == FillTypes.RadialGradient)
                                                {
                                                    // Same radius of 71 as the Shape branch, for the
                                                    // same reason.
                                                    int Radius = (int)Math.Ceiling(Math.Sqrt(5000));
                                                    B.Append("<radialGradient id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "D" + V + "Gradient\\\" cx=\\\"50%\\\" cy=\\\"50%\\\" r=\\\"" + Radius + "%\\\" fx=\\\"" + Tools.ToDoubleOrInt(Value.GradientCenterX(V) + 50) + "%\\\" fy=\\\"" + Tools.ToDoubleOrInt(Value.GradientCenterY(V) + 50) + "%\\\"><stop offset=\\\"0%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Value.Color(V)) + ";stop-opacity:" + Tools.ToMoney(Value.Color(V).A / 255d) + ";\\\"/><stop offset=\\\"100%\\\" style=\\\"stop-color:" + Tools.FromSolidColor(Value.GradientColor(V)) + ";stop-opacity:" + Tools.ToMoney(Value.GradientColor(V).A / 255d) + ";\\\"/></radialGradient>");
                                                }
                                            }
                                            B.Append("</defs>" + ER + "\";" + E);
                                        }
                                        // One path per sub-shape, with fill and stroke rules
                                        // matching the single Shape branch.
                                        for (int G = 0; G < Value.Count; G++)
                                        {
                                            // Each path is SG plus the sub-shape's SVG data from
                                            // GetSVG and its attributes, closed in one emitted
                                            // statement.
                                            B.Append("S" + SourceVarIndex + "+=SG" + SourceVarIndex + "+\"" + Value.GetSVG(G,MinBorderWidth,AveRatio) + "\\\"");
                                            if (Value.IsClosed(G) && Value.FillType(G) != LordaNo.Animation.FillTypes.None)
                                            {
                                                if (Value.FillType(G) == LordaNo.Animation.FillTypes.Gradient || Value.FillType(G) == LordaNo.Animation.FillTypes.RadialGradient)
                                                {
                                                    // References the sub-shape's own gradient by its
                                                    // index, the same one defined in the defs block.
                                                    B.Append(" fill=\\\"url(#" + ParentId + "C" + H + "L" + L + "S" + S + "D" + G + "Gradient)\\\"");
                                                }
                                                else
                                                {
                                                    B.Append(" fill=\\\"" + Tools.FromSolidColor(Value.Color(G)) + "\\\"");
                                                    B.Append(" fill-opacity=\\\"" + Tools.ToMoney(Value.Color(G).A / 255d) + "\\\"");
                                                }
                                            }
                                            else
                                            {
                                                B.Append(" fill=\\\"none\\\"");
                                            }

                                            if (Value.BorderType(G) != BorderTypes.None)
                                            {
                                                B.Append(" stroke=\\\"" + Tools.FromSolidColor(Value.BorderColor(G)) + "\\\"");
                                                // Uses the same AveRatioD over AveRatioCD scaling as
                                                // the VML stroke weight.
                                                double Width = Value.BorderWidth(G) * (AveRatioD / AveRatioCD);
                                                B.Append(" stroke-opacity=\\\"" + Tools.ToMoney(Value.BorderColor(G).A / 255d) + "\\\"");
                                                B.Append(" stroke-width=\\\"" + ToDoubleString(Width) + "\\\"");
                                                if (Value.BorderType(G) == BorderTypes.Dotted)
                                                {
                                                    B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width) + " " + ToDoubleString(Width) + "\\\"");
                                                }
                                                if (Value.BorderType(G) == BorderTypes.Dashed)
                                                {
                                                    B.Append(" stroke-dasharray=\\\"" + ToDoubleString(Width * 2) + " " + ToDoubleString(Width * 2) + "\\\"");
                                                }
                                            }
                                            else
                                            {
                                                B.Append(" stroke=\\\"none\\\"");
                                            }
                                            // Closes this sub-shape's path and its emitted
                                            // statement.
                                            B.Append(" />" + ER + "\";" + E);
                                        }
                                        B.Append("S" + SourceVarIndex + "+=\"</svg>" + ER + "\";" + E);
                                        B.Append("}else{" + E);
                                        // The img fallback alt carries the Type of the Shapes
                                        // item.
                                        B.Append("S" + SourceVarIndex + "+=\"<img id=\\\"{id}\\\" alt=\\\"" + Value.Type + "\\\" />" + ER + "\";" + E);
                                        B.Append("}}" + E);

                                        
                                        // The first use appends the variable to B with this
                                        // sprite's id. Later sprites reuse it through the cache
                                        // lookup above.
                                        B.Append("B+=S" + SourceVarIndex + ".replace(\"{id}\",\"" + ParentId + "C" + H + "L" + L + "S" + S + "\");" + E);
                                        MySourceIds.Add(MyResource, "S" + SourceVarIndex);
                                    }
                                }
                                else if (MyResource is LordaNo.Animation.SoundItem || MyResource.Type == LibraryItemTypes.Ogg || MyResource.Type == LibraryItemTypes.SoundLink)
                                {
                                    //Sound does nothing in HTML5
                                }
                                else
                                {
                                    // Any other item type becomes a div with its HTML-encoded
                                    // value. MyResource.Value must not be null here, since
                                    // ToString is called on it.
                                    B.Append("B+=\"<div id=\\\"" + ParentId + "C" + H + "L" + L + "S" + S + "\\\">" + Tools.HtmlEncode(MyResource.Value.ToString()) + "</div>" + ER + "\";" + E);
                                }
                            }
                        }
                        // Closes the per-layer span. It uses the same ChangeName test as the
                        // opening, so the two stay paired.
                        if (MyMovie.ChangeName == ISceneNames.Timeline)
                        {
                            B.Append("B+=\"</span>" + ER + "\";" + E);
                        }
                    }
                }
                // One hidden input per recorded group carries the selected option's Content. Its
                // id matches the one the option handlers look up.
                if (RadioGroups.Count > 0)
                {
                    Dictionary<String, String>.Enumerator Enumerator = RadioGroups.GetEnumerator();
                    while (Enumerator.MoveNext())
                    {
                        // The name is the group itself, so the selected Content is submitted under
                        // the group's name.
                        B.Append("B+=\"<input id=\\\"" + ParentId + "C" + H + Tools.AttEncode(Enumerator.Current.Key) + "Hidden\\\" name=\\\"" + Tools.AttEncode(Enumerator.Current.Key) + "\\\" type=\\\"hidden\\\" value=\\\"" + Tools.AttEncode(Enumerator.Current.Value) + "\\\" />" + ER + "\";" + E);
                    }
                }
                // Only the top-level call closes what it opened at the start of the scene.
                if (ParentId == null)
                {
                    if (HasForm)
                    {
                        // A hidden input named _Hippo with Tools.Version as its value is placed
                        // inside the form just before it closes.
                        B.Append("B+=\"<input name=\\\"_Hippo\\\" value=\\\"" + Tools.Version + "\\\" type=\\\"Hidden\\\" /></form>" + ER + "\";" + E);
                    }
                    // Closes the scene's C div opened at the start of the scene.
                    B.Append("B+=\"</div>" + ER + "\";" + E);
                }
            }
            // Returns the emitted statements. The caller places them into the script that builds
            // B.
            return B.ToString();
        }
    }
}
