/*
 * Maps a progress value between 0 and 1 to an eased progress for the chosen EasingTypes curve.
 * Calculate passes the type to the CalculateOne switch. The in, in-out and bounce variants are
 * built from shared patterns, with the bounce ones built on EaseOutBounce. Any type not listed is
 * returned unchanged as linear progress.
 */
using System;

namespace LordaNo.CustomValues
{
	public class EasingFunctions
	{
		public EasingFunctions()
		{
		}

		/// <summary>
		/// Calculate an easing function
		/// </summary>
		/// <param name="Type">The easing function to use</param>
		/// <param name="Pos">A 0.0 - 1.0 value that is the progress </param>
		public static double Calculate(EasingTypes Type, double Pos)
		{
			return CalculateOne(Type, Pos, 1);
		}

		public static double Calculate(EasingTypes Type, double Pos, double Strength)
		{
			// Strength is a percent, and the eased result is mixed with the plain linear position.
			// EaseInQuad at Pos 0.5 with Strength 50 gives 0.5*0.25 + 0.5*0.5 = 0.375. Strength
			// 100 gives the pure curve, and Strength 0 gives Pos itself.
			Strength *= 0.01;
			double pos = CalculateOne(Type, Pos, Strength);
			return (Strength * pos) + ((1 - Strength) * Pos);
		}

		private static double CalculateOne(EasingTypes Type, double Pos, double Strength)
		{
			double s = 1.70158;
			double p = 0;

			switch (Type)
			{
				case EasingTypes.EaseInQuad:
					return Pos * Pos;
				case EasingTypes.EaseOutQuad:
					return -Pos * (Pos - 2);
				case EasingTypes.EaseInOutQuad:
					// In-out curves double Pos so the first half runs the ease-in shape, and the
					// second half shifts it to finish at 1. EaseInOutQuad at Pos 0.25 gives 0.5 *
					// 0.5 * 0.5 = 0.125.
					if ((Pos /= 0.5) < 1) return 0.5 * Pos * Pos;
					return -0.5 * ((--Pos) * (Pos - 2) - 1);
				case EasingTypes.EaseInCubic:
					return Pos * Pos * Pos;
				case EasingTypes.EaseOutCubic:
					return ((--Pos) * Pos * Pos + 1);
				case EasingTypes.EaseInOutCubic:
					if ((Pos /= 0.5) < 1) return 0.5 * Pos * Pos * Pos;
					return 0.5 * ((Pos -= 2) * Pos * Pos + 2);
				case EasingTypes.EaseInQuart:
					return (Pos /= 1) * Pos * Pos * Pos;
				case EasingTypes.EaseOutQuart:
					return -((--Pos) * Pos * Pos * Pos - 1);
				case EasingTypes.EaseInOutQuart:
					if ((Pos /= 0.5) < 1) return 0.5 * Pos * Pos * Pos * Pos;
					return -0.5 * ((Pos -= 2) * Pos * Pos * Pos - 2);
				case EasingTypes.EaseInQuint:
					return Pos * Pos * Pos * Pos * Pos;
				case EasingTypes.EaseOutQuint:
					return ((--Pos) * Pos * Pos * Pos * Pos + 1);
				case EasingTypes.EaseInOutQuint:
					if ((Pos /= 0.5) < 1) return 0.5 * Pos * Pos * Pos * Pos * Pos;
					return 0.5 * ((Pos -= 2) * Pos * Pos * Pos * Pos + 2);
				case EasingTypes.EaseInSine:
					return -Math.Cos(Pos * (Math.PI / 2)) + 1;
				case EasingTypes.EaseOutSine:
					return Math.Sin(Pos * (Math.PI / 2));
				case EasingTypes.EaseInOutSine:
					return -0.5 * (Math.Cos(Math.PI * Pos) - 1);
				case EasingTypes.EaseInExpo:
					// Exact 0 is special-cased because the formula gives 2 to the power -10, about
					// 0.001, rather than 0 at the start.
					return (Pos == 0) ? 0 : 1 * Math.Pow(2, 10 * (Pos / 1 - 1));
				case EasingTypes.EaseOutExpo:
					return (Pos == 1) ? 1 : 1 * (-Math.Pow(2, -10 * Pos / 1) + 1);
				case EasingTypes.EaseInOutExpo:
					if (Pos == 0) return 0;
					if (Pos == 1) return 1;
					if ((Pos /= 0.5) < 1) return 0.5 * Math.Pow(2, 10 * (Pos - 1));
					return 0.5 * (-Math.Pow(2, -10 * --Pos) + 2);
				case EasingTypes.EaseInCirc:
					return -1 * (Math.Sqrt(1 - Pos * Pos) - 1);
				case EasingTypes.EaseOutCirc:
					return 1 * Math.Sqrt(1 - (Pos = Pos / 1 - 1) * Pos);
				case EasingTypes.EaseInOutCirc:
					if ((Pos /= 0.5) < 1) return -0.5 * (Math.Sqrt(1 - Pos * Pos) - 1);
					return 0.5 * (Math.Sqrt(1 - (Pos -= 2) * Pos) + 1);
				case EasingTypes.EaseInElastic:
					if (Pos == 0)
						return 0;
					if (Pos == 1)
						return 1;
					p = 0.3;
					// Since asin(1) is pi/2, s works out to a quarter of the period p, 0.075 here,
					// which sets the phase of the oscillation.
					s = p / (2 * Math.PI) * Math.Asin(1);
					return -(1 * Math.Pow(2, 10 * (Pos -= 1)) * Math.Sin((Pos * 1 - s) * (2 * Math.PI) / p));
				case EasingTypes.EaseOutElastic:
					if (Pos == 0)
						return 0;
					if (Pos == 1)
						return 1;
					p = 0.3;
					s = p / (2 * Math.PI) * Math.Asin(1);
					return (1 * Math.Pow(2, -10 * Pos) * Math.Sin((Pos * 1 - s) * (2 * Math.PI) / p) + 1);
				case EasingTypes.EaseInOutElastic:
					if (Pos == 0)
						return 0;
					if ((Pos /= 0.5) == 2)
						return 1;
					p = (0.3 * 1.5);
					s = p / (2 * Math.PI) * Math.Asin(1);
					if (Pos < 1)
						return (-0.5 * (Math.Pow(2, 10 * (Pos -= 1)) * Math.Sin((Pos * 1 - s) * (2 * Math.PI) / p)));
					return Math.Pow(2, -10 * (Pos -= 1)) * Math.Sin((Pos * 1 - s) * (2 * Math.PI) / p) * 0.5 + 1;
				case EasingTypes.EaseInBack:
					// Back curves go past their ends: at Pos 0.5, EaseInBack gives 0.25 * (2.70158
					// * 0.5 - 1.70158), about -0.088.
					return (Pos) * Pos * ((s + 1) * Pos - s);
				case EasingTypes.EaseOutBack:
					return ((Pos = Pos - 1) * Pos * ((s + 1) * Pos + s) + 1);
				case EasingTypes.EaseInOutBack:
					if ((Pos /= 0.5) < 1)
						return 0.5 * (Pos * Pos * (((s *= 1.525) + 1) * Pos - s));
					return 0.5 * ((Pos -= 2) * Pos * (((s *= 1.525) + 1) * Pos + s) + 2);
				case EasingTypes.EaseInBounce:
					return EaseInBounce(Pos);
				case EasingTypes.EaseOutBounce:
					return EaseOutBounce(Pos);
				case EasingTypes.EaseInOutBounce:
					if (Pos < 0.5)
						return EaseInBounce(Pos * 2) * 0.5;
					return EaseOutBounce(Pos * 2 - 1) * 0.5 + 0.5;
				default:
					return Pos;
			}
		}

		private static double EaseInBounce(double Pos)
		{
			return 1 - EaseOutBounce(1 - Pos);
		}

		private static double EaseOutBounce(double Pos)
		{
			// Builds the curve from four parabolas scaled by 7.5625, which is 2.75 squared. The
			// first reaches exactly 1 at Pos 1/2.75. The later ones dip to 0.75, 0.9375 and
			// 0.984375 at their midpoints and climb back to 1.
			if ((Pos /= 1) < (1 / 2.75))
				return 7.5625 * Pos * Pos;
			if (Pos < (2 / 2.75))
				return (7.5625 * (Pos -= (1.5 / 2.75)) * Pos + 0.75);
			if (Pos < (2.5 / 2.75))
				return (7.5625 * (Pos -= (2.25 / 2.75)) * Pos + 0.9375);
			return (7.5625 * (Pos -= (2.625 / 2.75)) * Pos + 0.984375);
		}
	}
}
