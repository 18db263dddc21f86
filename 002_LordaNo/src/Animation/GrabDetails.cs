/*
 * Carries a grabbed sprite, the grab point and the grab type together. ToString shows the sprite's
 * ItemName and the type, or "[Grab Empty]" when there is no sprite.
 */
using System;
using PeldeLia;

namespace LordaNo.Animation
{
    public class GrabDetails
    {
        public Sprite Sprite;
        public HCPoint Point;
        public GrabType Type;
        public GrabDetails(Sprite NewSprite, HCPoint NewPoint, GrabType NewType)
        {
            this.Sprite = NewSprite;
            Point = NewPoint;
            Type = NewType;
        }
        public override string ToString()
        {
            if ((Sprite == null))
            {
                return ("[Grab Empty]");
            }
            return ("[Grab " + Sprite.ItemName + " " + Type + "]");
        }
    }
}
