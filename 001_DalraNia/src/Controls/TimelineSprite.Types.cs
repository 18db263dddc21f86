/*
 * Declares a sprite-callback delegate and three timeline line kinds.
 */
using LordaNo.Animation;

namespace DalraNia.Controls
{
    delegate void VSprite(LordaNo.Animation.Sprite NewSprite);
    enum TimelineLineTypes { Loop, Transition, Play }
}
