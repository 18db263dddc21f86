using System;
using System.Collections.Generic;
using LordaNo.AudioVideo;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Xml;

namespace LordaNo.Animation
{
    /// <summary>
	/// This is a layer, all pieces of the animation belong to layers, every scene,
    /// and non-sceneed movie has at least one layer on it.  This is the outermost
    /// unit of animation, but not of the library, which is higher up.
	/// </summary>
	public class Layer : IUndoItemList
    {
        /// <summary>
        /// The last time that all sprites inside us have.
        /// </summary>
        private int MyLastTime;
        /// <summary>
        /// If we're locked or not.
        /// </summary>
        private bool MyLock;
        /// <summary>
        /// If we're hidden or not.
        /// </summary>
		private bool MyHidden;
        /// <summary>
        /// Which movie or scene we belong to.
        /// </summary>
        private Scene MyParent;
        /// <summary>
        /// All the Sprites that belong to this Layer.
        /// </summary>
        private List<Sprite> MySprites = new List<Sprite>();
        /// <summary>
        /// If the layer is open on the timeline or not.
        /// </summary>
        private bool MyOpen = true;
        /// <summary>
        /// The name of the layer.
        /// </summary>
        private string MyName = "Layer";
        /// <summary>
        /// Make a new blank layer for a given movie (both for scenes
        /// and non-scened movies).
        /// </summary>
        public Layer(Scene NewParent)
        {
            // Subscribing to the global change event lets this layer recompute LastTime whenever
            // any sprite or frame reports a change.
            MyParent = NewParent;
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);    
        }
        /// <summary>
        /// Make a new layer from an Xml node source.
        /// </summary>
        /// <param name="N">Xml node containing source.</param>
		public Layer(Scene NewParent, XmlNode N)
		{
            MyParent = NewParent;
            // Missing attributes leave the field defaults: open, unlocked, not hidden and named
            // "Layer". Convert.ToBoolean accepts the "True" and "False" that ToXml writes, in any
            // letter case, and throws a FormatException on anything else.
            XmlNode X = N.FirstChild;
            if (N["open"] != null)
			    MyOpen = Convert.ToBoolean(N["open"].Value);
			if (N["lock"] != null)
				MyLock = Convert.ToBoolean(N["lock"].Value);
			if (N["hidden"] != null)
				MyHidden = Convert.ToBoolean(N["hidden"].Value);
			if (N["name"] != null)
				MyName = N["name"].Value;
			while (X != null)
            {
                // Child names are matched case-insensitively, and children other than sprite are
                // skipped. Sprites keep document order, which is also their stacking order.
                switch (Tools.StringToLower(X.Name))
                {
                    case "sprite":
                        Sprite F = new Sprite(this, X);
                        MySprites.Add(F);
                        if (F.LastTime > MyLastTime)
                            MyLastTime = F.LastTime;
                        break;
                }
				X = X.NextSibling;
			}
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
		}
        /// <summary>
        /// Make a duplicate of a given layer.
        /// </summary>
        /// <param name="Copy">The layer to copy</param>
        /// <param name="NewParent">What movie or scene we belong to</param>
		public Layer(Layer Copy, Scene NewParent, bool Full)
        {
            MyParent = NewParent;
            // Moving to another parent keeps the name as it is. A copy in the same parent gets a
            // unique localized copy suffix instead.
            if (NewParent != Copy.Parent)
            {
                MyName = Copy.Name;
            }
            else
            {
                string Cn = Lang.Get("Copy");
                string Name = Copy.Name;
                // An existing copy suffix is stripped first. With an English copy word, copying
                // "Bg Copy(2)" yields "Bg Copy(1)" or the next free number, not a doubled suffix.
                int Idx = Name.IndexOf(" " + Cn + "(");
                if (Idx > -1 && Name.EndsWith(")"))
                {
                    Name = Name.Substring(0, Idx);
                }
                // Numbers start at 1 and rise until no layer in the parent has that name. With "Bg
                // Copy(1)" and "Bg Copy(2)" present, the new layer is "Bg Copy(3)". This layer is
                // not yet in the parent, so it never matches itself.
                int Cpy = 0;
                bool Found;
                do
                {
                    Found = false;
                    Cpy++;
                    for (int i = 0; i < MyParent.LayerCount; i++)
                    {
                        if (MyParent[i].Name == Name + " " + Cn + "(" + Cpy + ")")
                        {
                            Found = true;
                            break;
                        }
                    }
                } while (Found);
                MyName = Name + " " + Cn + "(" + Cpy + ")";
            }
			for (int s = 0; s < Copy.Count; s++)
            {
				Sprite C = Copy[s].Duplicate(this, Full);
                MySprites.Add(C);
                if (C.LastTime > MyLastTime)
                    MyLastTime = C.LastTime;
            }
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
		}
        /// <summary>
        /// Check if another layer matches this one completly.
        /// </summary>
        public bool Match(Layer OldLayer)
        {
            // Sprites are compared position by position, so the same sprites in a different order
            // do not match. The parent is not compared.
            if (MyLastTime != OldLayer.LastTime)
                return false;
            if (MyOpen != OldLayer.Open)
                return false;
            if (MyLock != OldLayer.Lock)
                return false;
            if (MyHidden != OldLayer.Hidden)
                return false;
            if (MyName != OldLayer.Name)
                return false;
            if (MySprites.Count != OldLayer.Count)
                return false;
            for (int i = 0; i < MySprites.Count; i++)
            {
                if (!MySprites[i].Match(OldLayer[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This event is called whenever any value changes on any animation
        /// thing.  We keep track of all animation changes in layer, and if
        /// they are needed, we alert control of a change here.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            // This runs for changes from every layer, not only this one, and recomputes LastTime
            // from this layer's own sprites. The LastTime event is raised only when the value
            // actually changes. Its sender is a layer, which neither branch handles, so it does
            // not re-enter here.
            if (Value1 is Sprite)
            {
                if (Value2 != null)
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "LastTime":
                    case "UseTimeline":
                        int LT = 0;
                        for (int i = 0; i < MySprites.Count; i++)
                        {
                            if (MySprites[i].LastTime > LT)
                                LT = MySprites[i].LastTime;
                        }
                        if (MyLastTime != LT)
                        {
                            MyLastTime = LT;
                            GlobalChange.ChangeValue(this, "LastTime");
                        }
                        break;
                }
            }
            else if (Value1 is ITimelineFrame)
            {
                if (Value2 != null)
                switch (Value2)
                {
                    case "Time":
                        int LT = 0;
                        for (int i = 0; i < MySprites.Count; i++)
                        {
                            if (MySprites[i].LastTime > LT)
                                LT = MySprites[i].LastTime;
                        }
                        if (MyLastTime != LT)
                        {
                            MyLastTime = LT;
                            GlobalChange.ChangeValue(this, "LastTime");
                        }
                        break;
                }
            }
        }

        /// <summary>
		/// Get the movie or scene that this layer belongs to.
		/// </summary>
        public Scene Parent
		{
			get
			{
				return MyParent;
			}
		}
        /// <summary>
        /// Assignes the scene that this layer belongs to.
        /// </summary>
        public object ParentItem
        {
            get
            {
                return MyParent;
            }
            set
            {
                // A value that is not a Scene throws an InvalidCastException; null is accepted.
                MyParent = (Scene)value;
            }
        }
        /// <summary>
        /// Get or set the name of this layer.
        /// </summary>
        public string Name
		{
			get
			{
                return MyName;
			}
			set
			{
                // The event is raised only on a real change. Lock and Hidden raise theirs on every
                // assignment, and Open raises none.
                if (MyName != value)
                {
                    MyName = value;
                    GlobalChange.ChangeValue(this, "Name");
                }
			}
		}
        /// <summary>
        /// Create a full duplicate of this layer which belongs
        /// to the same movie or scene.
        /// </summary>
		public Layer Duplicate(bool Full)
		{
			return Duplicate(MyParent, Full);
		}
        /// <summary>
        /// Create a full duplicate of this layer in the given
        /// movie or scene (it does not have to be the same one
        /// as we belong to).
        /// </summary>
        public Layer Duplicate(Scene NewParent, bool Full)
		{
			return new Layer(this, NewParent, Full);
		}
        /// <summary>
        /// If this layer should be open on the timeline.
        /// </summary>
		public bool Open
		{
			get
			{
                return MyOpen;
			}
			set
			{
                MyOpen = value;
			}
		}
        /// <summary>
        /// If this layer should be locked or not.
        /// </summary>
        public bool Lock
		{
			get
			{
                return MyLock;
			}
			set
			{
                MyLock = value;
                GlobalChange.ChangeValue(this, "Lock");
			}
		}
        /// <summary>
        /// If this layer should be hidden or not.
        /// </summary>
		public bool Hidden
		{
			get
			{
                return MyHidden;
			}
			set
			{
                MyHidden = value;
                GlobalChange.ChangeValue(this, "Hidden");
			}
		}
        /// <summary>
        /// When the mouse moves over the movie stage.
        /// </summary>
        /// <param name="X">In pixels.</param>
        /// <param name="Y">In pixels.</param>
        public GrabDetails OnMouseMove(ISceneHolder MyMovie, Library Lib, bool Edit, int X, int Y)
        {
            // While playing, lock and hidden are ignored; while editing, a locked or hidden layer
            // cannot be grabbed. Sprites are tested from index 0, the top of the stack, so the
            // frontmost hit wins.
            if (!Edit || (!Lock && !Hidden))
            {
                GrabDetails Details = null;
                for (int i=0; i<MySprites.Count; i++)
                {
                    Details = MySprites[i].OnMouseMove(MyMovie, Lib, Edit, X, Y);
                    if (Details != null)
                        return Details;
                }
            }
            return null;
        }
        /// <summary>
        /// Check if this layer has any sprites on it that
        /// aren't a sound-related sprite.
        /// </summary>
        public bool HasVisibleSprites()
        {
            for (int i = 0; i < MySprites.Count; i++)
            {
                // Each sprite is judged by its first frame only. A sprite with no frames counts as
                // not visible.
                if (MySprites[i].Count > 0 && !MySprites[i][0].IsSound)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The last time there's a change in this layer between all
        /// sprites.  TimeLine uses this to take the highest one to
        /// find out how long to make the timeline.
        /// </summary>
		public int LastTime
		{
			get
			{
				return MyLastTime;
			}
		}
        /// <summary>
        /// Add a new sprite to this layer.
        /// </summary>
        public void AddSprite(Sprite NewSprite)
        {
            // Index 0 is the top of the stack: it is drawn last and hit-tested first. LastTime is
            // updated before the event so listeners read the new value.
            MySprites.Insert(0, NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "AddItem");
        }
        /// <summary>
        /// Add a new sprite to this layer.
        /// </summary>
        public void AddSprite(int NewIndex, Sprite NewSprite)
        {
            // There is no clamping here, so an index below 0 or above Count throws
            // ArgumentOutOfRangeException.
            MySprites.Insert(NewIndex, NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "AddItem");
        }
        /// <summary>
        /// Remove a sprite to this layer.
        /// </summary>
        public void RemoveSprite(Sprite NewSprite)
        {
            // Only the first occurrence is removed. The event is raised even if the sprite was not
            // in the layer.
            MySprites.Remove(NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "RemoveItem");
        }
        /// <summary>
        /// How many sprites are in this layer.
        /// </summary>
		public int Count
		{
			get
			{
				return MySprites.Count;
			}
		}
        /// <summary>
        /// Find a sprite in this layer.
        /// </summary>
		public Sprite this[int Index]
		{
			get
			{
				return (Sprite)MySprites[Index];
			}
		}
        /// <summary>
        /// Get all the data in this layer as an Xml string ready
        /// for saving.
        /// </summary>
        public string ToXml()
        {
            HCStringBuilder Str = new HCStringBuilder();
            // Booleans are written through ToString as "True" or "False", which the Xml
            // constructor reads back. Sprites are written in stacking order, so a reload keeps
            // that order.
            Str.Append("\t\t<Layer name=\"" + Tools.XmlEncode(Name) + "\" open=\"" +
				Open + "\" lock=\"" + Lock + "\" hidden=\"" + Hidden + "\" >\r\n");
            for (int i = 0; i < MySprites.Count; i++)
            {
                Str.Append(MySprites[i].ToXml());
            }
            Str.Append("\t\t</Layer>\r\n");
			return Str.ToString();
        }

        public string PlaySounds(int Time, Library Lib, Dictionary<string, AudioPlayer> Sounds)
        {
            string Result = null;
            // Sprites are visited bottom first. The loop stops at the first one that returns a
            // non-null result and returns it, so sprites above it are not asked in that call.
            for (int i = MySprites.Count - 1; i >= 0; i--)
            {
                Result = MySprites[i].PlaySounds(Time, Lib, Sounds);
                if (Result != null)
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Render this layer to the screen for the given moment.
        /// </summary>
        /// <param name="Canvas">The surface to draw onto.</param>
        /// <param name="Bounds">The size of the canvas.</param>
        /// <param name="Time">The current moment in time (float, seconds)</param>
        /// <param name="Lib">The library for all the sprites that aren't
        /// onto this layer</param>
        public void Render(HCGraphics Canvas, HCRectangle Bounds, double Time,
			Library Lib, SpriteBounds SBounds, ref bool HasObject, bool Edit)
        {
            // Hidden layers are skipped only while editing; during playback they are still drawn.
            // Drawing runs from the last index down to 0, so the top sprite is painted last.
            if (Edit && Hidden)
                return;
			bool hasobject = false;
            for (int i = MySprites.Count - 1; i >= 0; i--)
            {
                try
                {
                    MySprites[i].Render(Canvas, Bounds, Time, Lib, SBounds,
                        out hasobject, Edit);
                }
                catch (Exception E)
                {
                    // While editing, a failing sprite is skipped so the rest still draw. During
                    // playback the error is rethrown with the sprite's name added.
                    if (!Edit)
                        throw new Exception(Lang.Get("ErrorRenderSprite", new object[] { MySprites[i].ItemName }) + " " + E.Message);
                }
                // HasObject is only ever set to true here and never cleared, so the caller must
                // start it at false. It can then collect results across several layers.
                if (hasobject)
                    HasObject = true;
			}
        }

        /// <summary>
        /// Render all objects on this layer we can find.
        /// </summary>
        /// <param name="Canvas">The surface to draw onto.</param>
        /// <param name="Bounds">The size of the canvas.</param>
        /// <param name="Time">The current moment in time (float,seconds)</param>
        /// <param name="Lib">The library for all the sprites that aren't
        /// onto this layer</param>
        /// <param name="ControlItems">Control items we found.</param>
        public void RenderObjects(HCGraphics Canvas, HCRectangle Bounds, double Time,
            Library Lib, SpriteBounds SBounds, Dictionary<Sprite, IControl> ControlItems, bool Edit)
        {
            // This uses the same back-to-front order as Render. It also runs for hidden layers and
            // lets sprite exceptions pass through.
            for (int i = MySprites.Count - 1; i >= 0; i--)
            {
                MySprites[i].RenderObjects(Canvas, Bounds, Time, Lib,
                    SBounds, ControlItems, Edit);
            }
		}
		#region Player functions

        public void AddItem(int Index, object NewItem)
        {
            // An index past the end is clamped so the sprite is appended; a negative index still
            // throws.
            if (Index >= MySprites.Count)
                Index = MySprites.Count;
            Sprite NewSprite = (Sprite)NewItem;
            MySprites.Insert(Index, NewSprite);
            UpdateLastTime();
            GlobalChange.ChangeValue(this, "AddItem");
        }
        /// <summary>
        /// Gives 0 for an empty layer. It raises no event, so callers raise their own.
        /// </summary>
        private void UpdateLastTime()
        {
            int LT = 0;
            for (int i = 0; i < MySprites.Count; i++)
            {
                if (MySprites[i].LastTime > LT)
                    LT = MySprites[i].LastTime;
            }
            MyLastTime = LT;
        }
        public void RemoveItem(object NewItem)
        {
            // Only the first match is removed. The event is raised only when a sprite was actually
            // found.
            for (int i=0; i<MySprites.Count; i++)
            {
                if (MySprites[i] == (Sprite)NewItem)
                {
                    MySprites.RemoveAt(i);
                    UpdateLastTime();
                    GlobalChange.ChangeValue(this, "RemoveItem");
                    break;
                }
            }
        }

		/// <summary>
		/// Player edits change only the list: they neither recompute LastTime nor raise a change
		/// event. If S is not in the layer, Remove does nothing and S is still appended.
		/// </summary>
		public void PlayerMoveToBottom(Sprite S)
		{
			// Move the sprite.
			MySprites.Remove(S);
            MySprites.Add(S);
		}
		/// <summary>
		/// Likewise, a sprite not yet in the layer ends up inserted at the top.
		/// </summary>
		public void PlayerMoveToTop(Sprite S)
		{
			// Move the sprite.
			MySprites.Remove(S);
            MySprites.Insert(0, S);
		}
        /// <summary>
        /// As with the other player edits, LastTime is not recomputed here.
        /// </summary>
        public void PlayerDelete(Sprite S)
        {
            MySprites.Remove(S);
        }
        public Sprite PlayerDuplicate(Sprite S)
        {
            // The copy is inserted at S's index, just above S in the stack. If S is not in the
            // layer, the copy is returned without being added.
            Sprite NewS = S.Duplicate(this, false);
            for (int i = 0; i < MySprites.Count; i++)
            {
                if (S == MySprites[i])
                {
                    MySprites.Insert(i, NewS);
                    break;
                }
            }
            return NewS;
        }
        public void PlayerMoveUp(Sprite S)
        {
            // The scan starts at 1, so the top sprite never moves. A found sprite swaps with the
            // one above it.
            for (int i = 1; i < MySprites.Count; i++)
            {
                if (S == MySprites[i])
                {
                    MySprites.RemoveAt(i);
                    MySprites.Insert(i-1, S);
                    break;
                }
            }
        }
        public void PlayerMoveDown(Sprite S)
        {
            // The scan stops before the last index, so the bottom sprite never moves. A found
            // sprite swaps with the one below it.
            for (int i = 0; i < MySprites.Count - 1; i++)
            {
                if (S == MySprites[i])
                {
                    MySprites.RemoveAt(i);
                    MySprites.Insert(i + 1, S);
                    break;
                }
            }
        }
		#endregion

    }
}
