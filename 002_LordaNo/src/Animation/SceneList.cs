/*
 * Holds an ordered list of scenes for editing, separate from their holder; the ISceneHolder
 * constructor copies the holder's scene references in order. Renames can be staged per scene in a
 * side dictionary and later written to the scenes in a single ApplyTempNames pass. Removing a
 * scene keeps one scene chosen when any remain. Duplicate appends a copy with a unique numbered
 * copy name, and the move methods reorder entries by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLia.Languages;

namespace LordaNo.Animation
{
    public class SceneList
    {
        #region Constructors

        public SceneList() { }

        public SceneList(ISceneHolder NewMovie)
        {
            for (int I = 0; I < NewMovie.SceneCount; I++) { MyValue.Add(NewMovie[I]); }
        }

        #endregion

        #region Temp Names

        /// <summary>
        /// Dictionary storing all scene names before they have been applied to their onwning scene item
        /// </summary>
        private Dictionary<Scene, string> MyTempNames = new Dictionary<Scene, string>();

        /// <summary>
        /// A later call for the same scene overwrites the name staged before.
        /// </summary>
        public void SetTempName(Scene NewScene, string NewName)
        {
            if (MyTempNames.ContainsKey(NewScene))
            {
                MyTempNames[NewScene] = NewName;
            }
            else
            {
                MyTempNames.Add(NewScene, NewName);
            }
        }

        /// <summary>
        /// Falls back to the scene's current name when no name is staged.
        /// </summary>
        public string GetTempName(Scene NewScene)
        {
            if (MyTempNames.ContainsKey(NewScene))
            {
                return MyTempNames[NewScene];
            }
            return NewScene.Name;
        }

        /// <summary>
        /// Only scenes still in the list receive their staged names, and staged entries stay in the
        /// dictionary afterwards. Each scene raises a Name notification only if the name actually
        /// changes.
        /// </summary>
        public void ApplyTempNames()
        {
            for (int I = 0; I < MyValue.Count; I++)
            {
                if (MyTempNames.ContainsKey(MyValue[I]))
                {
                    MyValue[I].Name = MyTempNames[MyValue[I]];
                }
            }
        }

        #endregion

        /// <summary>
        /// If the list is not empty and no scene is chosen, the first scene becomes chosen; an
        /// empty list is left as it is.
        /// </summary>
        public void ChooseAny()
        {
            if (MyValue.Count > 0)
            {
                for (int I = 0; I < MyValue.Count; I++) { if (MyValue[I].Chosen) { return; } }
                MyValue[0].Chosen = true;
            }
        }

        public void Remove(int Index)
        {
            MyValue.RemoveAt(Index);
            ChooseAny();
        }

        /// <summary>
        /// Create a copy of a scene inside this list, then return that copy
        /// </summary>
        public Scene Duplicate(int Index)
        {
            // The copy is made with Full set to false and appended to the end. A trailing
            // localized " Copy(n)" is stripped from the source name, and then the lowest free n
            // from 1 is used. For example, duplicating "Intro Copy(1)" while "Intro" and "Intro
            // Copy(1)" exist gives "Intro Copy(2)".
            Scene O = MyValue[Index];
            Scene S = O.Duplicate(false);
            MyValue.Add(S);
            string BW = Lang.Get("Copy");
            string TName = O.Name;
            int Num = TName.IndexOf(" " + BW + "(");
            if (Num > -1 && TName.EndsWith(")")) { TName = TName.Substring(0, Num); }
            Num = 0;
            bool Re = false;
            do
            {
                Re = false;
                Num++;
                for (int I = 0; I < MyValue.Count; I++)
                {
                    if (MyValue[I].Name == TName + " " + BW + "(" + Num + ")")
                    {
                        Re = true;
                        break;
                    }
                }
            } while (Re);
            S.Name = TName + " " + BW + "(" + Num + ")";
            return S;
        }

        public void MoveToTop(int Index)
        {
            Scene Sc = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Insert(0, Sc);
        }

        public void MoveToEnd(int Index)
        {
            Scene Sc = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Add(Sc);
        }

        public void MoveUp(int Index)
        {
            Scene Sc = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Insert(Index - 1, Sc);
        }

        public void MoveDown(int Index)
        {
            Scene Sc = MyValue[Index];
            MyValue.RemoveAt(Index);
            MyValue.Insert(Index + 1, Sc);
        }

        public void Move(int FromIndex, int ToIndex)
        {
            // ToIndex counts positions after the entry has been removed, so Move(0, 2) on A,B,C,D
            // gives B,C,A,D.
            Scene Sc = MyValue[FromIndex];
            MyValue.RemoveAt(FromIndex);
            MyValue.Insert(ToIndex, Sc);
        }

        public int Count { get { return MyValue.Count; } }

        public Scene this[int Index]
        {
            get { return MyValue[Index]; }
            set { MyValue[Index] = value; }
        }

        private List<Scene> MyValue = new List<Scene>();
        public List<Scene> Value
        {
            get { return MyValue; }
            set { MyValue = value; }
        }

        public override int GetHashCode()
        {
            // Hash and Equals both depend on the List instance, so two SceneLists are equal under
            // Equals only when they share the same list object.
            return MyValue.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is SceneList && ((SceneList)obj).Value == MyValue);
        }

        public static bool operator ==(SceneList x, SceneList y)
        {
            // Unlike Equals, == compares contents. Null equals only null; otherwise the counts
            // must match and each position must hold the same Scene instance, because Scene
            // defines no == of its own.
            if (((object)x == null) && ((object)y != null)) { return false; }
            if (((object)y == null) && ((object)x != null)) { return false; }
            if (((object)x == null) && ((object)y == null)) { return true; }
            if (x.Value.Count != y.Value.Count) { return false; }
            for (int I = 0; I < x.Value.Count; I++) { if (x.Value[I] != y.Value[I]) { return false; } }
            return true;
        }

        public static bool operator !=(SceneList x, SceneList y)
        {
            return !(x == y);
        }

        public override string ToString()
        {
            return "SceneList [" + MyValue.Count + " Scenes]";
        }
    }
}
