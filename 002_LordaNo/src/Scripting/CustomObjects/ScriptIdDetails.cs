/*
 * Pairs a Sprite with any object in two public fields, both assigned by the constructor.
 */
using System;
using LordaNo.Animation;

namespace LordaNo.Scripting.CustomObjects
{
    internal class ScriptIdDetails
    {
        public Sprite Sprite;
        public object Object;

        public ScriptIdDetails(Sprite NewSprite, object NewObject)
        {
            this.Sprite = NewSprite;
            this.Object = NewObject;
        }
    }
}
