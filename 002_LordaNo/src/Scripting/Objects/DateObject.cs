/*
 * Gives scripts a date type whose only value is a .NET DateTime, stored through SetValue and read
 * back by the instance members with a cast from GetValue. The static Date constructor and parse
 * build values from script arguments or from text. The get methods read parts either directly or
 * after ToUniversalTime. The set methods rebuild a whole DateTime from the current parts with some
 * replaced, store it, and return the same object so calls can chain. Months are zero-based on the
 * script side and are shifted by one in each direction.
 */
using System;

using PeldeLia.Languages;
using LordaNo.Scripting.Objects.Errors;

namespace LordaNo.Scripting.Objects
{
	/// <summary>
	/// Registered with the base under the class name "Date". The stored DateTime is the only state
	/// this class adds, so every setter replaces it as a whole rather than changing one part.
	/// </summary>
	public sealed class DateObject : ObjectBase
	{
		/// <summary>
		/// The DateTime is stored with its Kind unchanged. DateTime.Now is Local and a DateTime
		/// built from parts is Unspecified; ToUniversalTime in the UTC members treats both as local
		/// time.
		/// </summary>
		public DateObject(DateTime NewDate, Engine NewEngine)
			: base("Date", NewEngine)
		{
			SetValue(NewDate);
		}

		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Date(RunBlock RB, ScriptObject year, ScriptObject month, ScriptObject date, ScriptObject hours, ScriptObject minutes, ScriptObject seconds, ScriptObject ms)
		{
			// With no arguments at all the result is the current local time. Once any argument is
			// supplied, every part goes through Evaluate.GetInt.
			if (year == RB.engine.global.undefined && month == RB.engine.global.undefined && date == RB.engine.global.undefined
				&& hours == RB.engine.global.undefined && minutes == RB.engine.global.undefined && seconds == RB.engine.global.undefined
				& ms == RB.engine.global.undefined)
			{
				return new DateObject(DateTime.Now, RB.engine);
			}
			int Yr = Evaluate.GetInt(year);
			// Script months are zero-based, so 0 becomes January (1) and 11 becomes December (12).
			// A month of 12 or more gives 13 or higher, and the DateTime constructor then throws
			// ArgumentOutOfRangeException, as it does for any other part out of range.
			int Mo = Evaluate.GetInt(month) + 1;
			int Da = Evaluate.GetInt(date);
			int Hr = Evaluate.GetInt(hours);
			int Mi = Evaluate.GetInt(minutes);
			int Se = Evaluate.GetInt(seconds);
			int Ms = Evaluate.GetInt(ms);

			// A day or month of zero or less is raised to 1 rather than rolled back into the
			// previous month; for example, date 0 gives the 1st.
			if (Da <= 0) {
				Da = 1;
			}

			if (Mo <= 0) {
				Mo = 1;
			}

			// This clamp runs before the two-digit rule below, so a year of 0 or less ends up as
			// 1901 and a year of 99 as 1999. Years from 100 upward are taken literally.
			if (Yr <= 0) {
				Yr = 1;
			}

			if (Yr < 100)
			{
				Yr += 1900;
			}

			return new DateObject(new DateTime(Yr, Mo, Da, Hr, Mi, Se, Ms), RB.engine);
		}

		[Declared]
		public override ScriptObject toString()
		{
			string Outcome;
			// The text is the local date and time, followed by the offset of local time from UTC
			// in the form (UTC ±hhmm).
			Outcome = toLocaleDateString().ToString() + " " + toLocaleTimeString().ToString() + " (UTC ";
			// Diff is local minus UTC, so a zone two hours ahead gives +2h and the text "(UTC
			// +0200)". A value of Kind Utc converts to itself and shows +0000.
			TimeSpan Diff = (DateTime)GetValue() - ((DateTime)GetValue()).ToUniversalTime();
			if (Diff.TotalMinutes < 0)
			{
				Outcome += "-";
			}
			else
			{
				Outcome += "+";
			}
			// Hours and minutes are taken as absolute values and padded to two digits each. For
			// -5:30, TotalMinutes is -330, the sign is "-", and the digits read "0530".
			if (Math.Abs(Diff.Hours) < 10)
			{
				Outcome += "0";
			}
			Outcome += Math.Abs(Diff.Hours).ToString();
			if (Math.Abs(Diff.Minutes) < 10)
			{
				Outcome += "0";
			}
			Outcome += Math.Abs(Diff.Minutes).ToString();
			Outcome += ")";
			return new StringObject(Outcome, engine);
		}

		[Declared]
		public StringObject toUTCString()
		{
			string Outcome;
			// Both parts come from the UTC-converted value, so the text shows the UTC wall-clock
			// time followed by the literal word UTC.
			Outcome = toDateString().ToString() + " ";
			Outcome += toTimeString().ToString() + " UTC";
			return new StringObject(Outcome, engine);
		}

		[Declared]
		public static ScriptObject parse(ScriptObject x)
		{
			try
			{
				// DateTime.Parse reads the text using the current culture. Any failure in parsing
				// or conversion is caught and rethrown as a script error carrying the
				// ~ErrorBadDate key and the input text.
				DateTime Local = DateTime.Parse(Evaluate.GetString(x)).ToUniversalTime();
				// The epoch is UTC midnight, as in getTime; the parsed value is converted to UTC above.
				DateTime Started = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				TimeSpan Diff = Local - Started;
				// TotalMilliseconds is returned as is, without the rounding that getTime applies.
				return new NumberObject(Diff.TotalMilliseconds, x.engine);
			}
			catch
			{
				throw new ErrorException(new ErrorObject(new LangText("~ErrorBadDate," + Evaluate.GetString(x)), x.engine));
			}
		}

		[Declared]
		public StringObject toDateString()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			// DayOfWeek.ToString gives the enum name, such as "Monday", whatever the culture,
			// while ToLongDateString follows the current culture's long date pattern.
			return new StringObject(Local.DayOfWeek.ToString() + ", " + Local.ToLongDateString(), engine);
		}

		[Declared]
		public StringObject toLocaleDateString()
		{
			// Builds the same text as toDateString, but from the stored value without UTC
			// conversion.
			DateTime Local = (DateTime)GetValue();
			return new StringObject(Local.DayOfWeek.ToString() + ", " + Local.ToLongDateString(), engine);
		}

		[Declared]
		public StringObject toTimeString()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new StringObject(Local.ToLongTimeString(), engine);
		}

		[Declared]
		public StringObject toLocaleTimeString()
		{
			return new StringObject(((DateTime)GetValue()).ToLongTimeString(), engine);
		}

		[Declared]
		public ScriptObject getTime()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			DateTime Started = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Returns milliseconds since the UTC epoch, rounded to a whole number. For example,
			// 1970-01-01 00:00:01.5 UTC gives 1500, and dates before the epoch give negative
			// numbers.
			return new NumberObject(Math.Round((Local - Started).TotalMilliseconds), engine);
		}

		[Declared]
		public ScriptObject getFullYear()
		{
			return new NumberObject(((DateTime)GetValue()).Year, engine);
		}

		[Declared]
		public ScriptObject getUTCFullYear()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Year, engine);
		}

		[Declared]
		public ScriptObject getMonth()
		{
			// Subtracting 1 keeps the zero-based script convention, so January reads as 0.
			return new NumberObject(((DateTime)GetValue()).Month - 1, engine);
		}

		[Declared]
		public ScriptObject getUTCMonth()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Month - 1, engine);
		}

		[Declared]
		public ScriptObject getDate()
		{
			return new NumberObject(((DateTime)GetValue()).Day, engine);
		}
		
		[Declared]
		public ScriptObject getUTCDate()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Day, engine);
		}

		[Declared]
		public ScriptObject getDay()
		{
			// The DayOfWeek cast yields Sunday as 0 through Saturday as 6.
			return new NumberObject((int)((DateTime)GetValue()).DayOfWeek, engine);
		}

		[Declared]
		public ScriptObject getUTCDay()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject((int)Local.DayOfWeek, engine);
		}

		[Declared]
		public ScriptObject getHours()
		{
			return new NumberObject(((DateTime)GetValue()).Hour, engine);
		}

		[Declared]
		public ScriptObject getUTCHours()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Hour, engine);
		}

		[Declared]
		public ScriptObject getMinutes()
		{
			return new NumberObject(((DateTime)GetValue()).Minute, engine);
		}

		[Declared]
		public ScriptObject getUTCMinutes()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Minute, engine);
		}

		[Declared]
		public ScriptObject getSeconds()
		{
			return new NumberObject(((DateTime)GetValue()).Second, engine);
		}

		[Declared]
		public ScriptObject getUTCSeconds()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Second, engine);
		}

		[Declared]
		public ScriptObject getMilliseconds()
		{
			return new NumberObject(((DateTime)GetValue()).Millisecond, engine);
		}

		[Declared]
		public ScriptObject getUTCMilliseconds()
		{
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			return new NumberObject(Local.Millisecond, engine);
		}

		[Declared]
		public ScriptObject getTimezoneOffset()
		{
			DateTime Local = (DateTime)GetValue();
			DateTime Utc = ((DateTime)GetValue()).ToUniversalTime();
			// Computes UTC minus local, so the sign is opposite to the offset shown by toString: a
			// zone two hours ahead of UTC gives -120.
			return new NumberObject((Utc - Local).TotalMinutes, engine);
		}

		[Declared]
		public ScriptObject setTime(ScriptObject time)
		{
			// The argument counts milliseconds from the UTC epoch and is scaled by
			// TicksPerMillisecond (10000 ticks). A time of 1000 gives 00:00:01 UTC on 1 January
			// 1970, which is converted to local time for storage. Any argument that is not a
			// NumberObject leaves the epoch itself.
			Int64 Started = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
			if (time is NumberObject)
			{
				Started += Convert.ToInt64(time.GetValue()) * TimeSpan.TicksPerMillisecond;
			}
			SetValue(new DateTime(Started, DateTimeKind.Utc).ToLocalTime());
			return this;
		}

		[Declared]
		public ScriptObject setMilliseconds(ScriptObject ms)
		{
			// Delegates to setMillieconds, which holds the logic under that name.
			return setMillieconds(ms);
		}

		[Declared]
		public ScriptObject setMillieconds(ScriptObject ms)
		{
			int Milli;
			DateTime Local = (DateTime)GetValue();
			// A null argument, as distinct from undefined, sets the milliseconds to 0. The other
			// parts are copied from the current local value, and a result outside 0-999 makes the
			// DateTime constructor throw.
			if (ms == null)
			{
				Milli = 0;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Local.Hour, Local.Minute, Local.Second, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setUTCMilliseconds(ScriptObject ms)
		{
			int Milli;
			// This setter takes the UTC-converted parts and stores the rebuilt DateTime as is, so
			// the stored value holds those UTC parts.
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (ms == null)
			{
				Milli = 0;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Local.Hour, Local.Minute, Local.Second, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setSeconds(ScriptObject sec, ScriptObject ms)
		{
			int Secs;
			int Milli;
			DateTime Local = (DateTime)GetValue();
			// The leading argument defaults to 0 when null, while a null ms keeps the current
			// milliseconds. This pattern, with the leading part zeroed and the trailing parts
			// kept, repeats in setMinutes and setHours.
			if (sec == null)
			{
				Secs = 0;
			}
			else
			{
				Secs = Evaluate.GetInt(sec);
			}
			if (ms == null)
			{
				Milli = Local.Millisecond;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Local.Hour, Local.Minute, Secs, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setUTCSeconds(ScriptObject sec, ScriptObject ms)
		{
			int Secs;
			int Milli;
			// As in setUTCMilliseconds, the parts are read after UTC conversion and the rebuilt
			// value is stored without converting back.
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (sec == null)
			{
				Secs = 0;
			}
			else
			{
				Secs = Evaluate.GetInt(sec);
			}
			if (ms == null)
			{
				Milli = Local.Millisecond;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Local.Hour, Local.Minute, Secs, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setMinutes(ScriptObject min, ScriptObject sec, ScriptObject ms)
		{
			int Mins;
			int Secs;
			int Milli;
			DateTime Local = (DateTime)GetValue();
			if (min == null)
			{
				Mins = 0;
			}
			else
			{
				Mins = Evaluate.GetInt(min);
			}
			if (sec == null)
			{
				Secs = Local.Second;
			}
			else
			{
				Secs = Evaluate.GetInt(sec);
			}
			if (ms == null)
			{
				Milli = Local.Millisecond;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Local.Hour, Mins, Secs, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setUTCMinutes(ScriptObject min, ScriptObject sec, ScriptObject ms)
		{
			int Mins;
			int Secs;
			int Milli;
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (min == null)
			{
				Mins = 0;
			}
			else
			{
				Mins = Evaluate.GetInt(min);
			}
			if (sec == null)
			{
				Secs = Local.Second;
			}
			else
			{
				Secs = Evaluate.GetInt(sec);
			}
			if (ms == null)
			{
				Milli = Local.Millisecond;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Local.Hour, Mins, Secs, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setHours(ScriptObject hour, ScriptObject min, ScriptObject sec, ScriptObject ms)
		{
			int Hour;
			int Mins;
			int Secs;
			int Milli;
			DateTime Local = (DateTime)GetValue();
			if (hour == null)
			{
				Hour = 0;
			}
			else
			{
				Hour = Evaluate.GetInt(hour);
			}
			if (min == null)
			{
				Mins = Local.Minute;
			}
			else
			{
				Mins = Evaluate.GetInt(min);
			}
			if (sec == null)
			{
				Secs = Local.Second;
			}
			else
			{
				Secs = Evaluate.GetInt(sec);
			}
			if (ms == null)
			{
				Milli = Local.Millisecond;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Hour, Mins, Secs, Milli));
			return this;
		}

		[Declared]
		public ScriptObject setUTCHours(ScriptObject hour, ScriptObject min, ScriptObject sec, ScriptObject ms)
		{
			int Hour;
			int Mins;
			int Secs;
			int Milli;
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (hour == null)
			{
				Hour = 0;
			}
			else
			{
				Hour = Evaluate.GetInt(hour);
			}
			if (min == null)
			{
				Mins = Local.Minute;
			}
			else
			{
				Mins = Evaluate.GetInt(min);
			}
			if (sec == null)
			{
				Secs = Local.Second;
			}
			else
			{
				Secs = Evaluate.GetInt(sec);
			}
			if (ms == null)
			{
				Milli = Local.Millisecond;
			}
			else
			{
				Milli = Evaluate.GetInt(ms);
			}
			// Unlike the other UTC setters, the rebuilt value is marked Utc and converted back
			// with ToLocalTime, so the stored DateTime stays in local time. For example, in a zone
			// one hour ahead, setUTCHours(10) stores 11:00 local.
			SetValue(new DateTime(Local.Year, Local.Month, Local.Day, Hour, Mins, Secs, Milli, DateTimeKind.Utc).ToLocalTime());
			return this;
		}

		[Declared]
		public ScriptObject setFullYear(ScriptObject year, ScriptObject month, ScriptObject date)
		{
			int Yr;
			int Mo;
			int Da;
			DateTime Local = (DateTime)GetValue();
			if (year == null)
			{
				Yr = 0;
			}
			else
			{
				Yr = Evaluate.GetInt(year);
			}
			// A null year becomes 0 and then 1900 through this rule. Any year below 100, negatives
			// included, has 1900 added with no clamp, so -5 gives 1895.
			if (Yr < 100)
			{
				Yr += 1900;
			}
			if (month == null)
			{
				Mo = Local.Month;
			}
			else
			{
				Mo = Evaluate.GetInt(month)+1;
			}
			if (date == null)
			{
				Da = Local.Day;
			}
			else
			{
				Da = Evaluate.GetInt(date);
			}
			// The time of day is kept. Changing the year or month can leave the day out of range,
			// as when 29 February is moved to 2023, and the DateTime constructor then throws
			// rather than rolling over.
			SetValue(new DateTime(Yr, Mo, Da, Local.Hour, Local.Minute, Local.Second, Local.Millisecond));
			return this;
		}

		[Declared]
		public ScriptObject setUTCFullYear(ScriptObject year, ScriptObject month, ScriptObject date)
		{
			int Yr;
			int Mo;
			int Da;
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (year == null)
			{
				Yr = 0;
			}
			else
			{
				Yr = Evaluate.GetInt(year);
			}
			if (Yr < 100)
			{
				Yr += 1900;
			}
			if (month == null)
			{
				Mo = Local.Month;
			}
			else
			{
				Mo = Evaluate.GetInt(month) + 1;
			}
			if (date == null)
			{
				Da = Local.Day;
			}
			else
			{
				Da = Evaluate.GetInt(date);
			}
			SetValue(new DateTime(Yr, Mo, Da, Local.Hour, Local.Minute, Local.Second, Local.Millisecond));
			return this;
		}

		[Declared]
		public ScriptObject setMonth(ScriptObject month, ScriptObject date)
		{
			int Mo;
			int Da;
			DateTime Local = (DateTime)GetValue();
			// A null month sets January, unlike setFullYear, where a null month keeps the current
			// one.
			if (month == null)
			{
				Mo = 1;
			}
			else
			{
				Mo = Evaluate.GetInt(month) + 1;
			}
			if (date == null)
			{
				Da = Local.Day;
			}
			else
			{
				Da = Evaluate.GetInt(date);
			}
			SetValue(new DateTime(Local.Year, Mo, Da, Local.Hour, Local.Minute, Local.Second, Local.Millisecond));
			return this;
		}

		[Declared]
		public ScriptObject setUTCMonth(ScriptObject month, ScriptObject date)
		{
			int Mo;
			int Da;
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (month == null)
			{
				Mo = 1;
			}
			else
			{
				Mo = Evaluate.GetInt(month) + 1;
			}
			if (date == null)
			{
				Da = Local.Day;
			}
			else
			{
				Da = Evaluate.GetInt(date);
			}
			SetValue(new DateTime(Local.Year, Mo, Da, Local.Hour, Local.Minute, Local.Second, Local.Millisecond));
			return this;
		}

		[Declared]
		public ScriptObject setDate(ScriptObject date)
		{
			int Da;
			DateTime Local = (DateTime)GetValue();
			// A null date sets the 1st. The day is not clamped, so 31 in a 30-day month throws
			// from the DateTime constructor.
			if (date == null)
			{
				Da = 1;
			}
			else
			{
				Da = Evaluate.GetInt(date);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Da, Local.Hour, Local.Minute, Local.Second, Local.Millisecond));
			return this;
		}

		[Declared]
		public ScriptObject setUTCDate(ScriptObject date)
		{
			int Da;
			// The UTC-converted year, month and time are stored together with the new day, without
			// converting back to local time.
			DateTime Local = ((DateTime)GetValue()).ToUniversalTime();
			if (date == null)
			{
				Da = 1;
			}
			else
			{
				Da = Evaluate.GetInt(date);
			}
			SetValue(new DateTime(Local.Year, Local.Month, Da, Local.Hour, Local.Minute, Local.Second, Local.Millisecond));
			return this;
		}
	}
}
