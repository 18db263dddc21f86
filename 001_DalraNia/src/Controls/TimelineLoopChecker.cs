/*
 * Decides whether a timeline may be placed inside another timeline without creating a nesting
 * loop. AllowAddTimeline first collects every timeline reachable from the candidate through
 * sprites in each timeline's current scene. It then walks every scene of the movie and of each
 * nested timeline. Each time it reaches the candidate, it compares the chain of enclosing
 * timelines against that collected set.
 */
using System;
using System.Collections.Generic;
using LordaNo.Animation;

namespace DalraNia.Controls
{
	internal class TimelineLoopChecker
	{
		public TimelineLoopChecker ()
		{
		}

		/// <summary>
		/// Returns false, meaning refuse, when the target parent is the candidate, appears among
		/// the candidate's nested timelines, or an existing chain already closes a loop.
		/// </summary>
		public static bool AllowAddTimeline(Movie MyMovie, Timeline TA, TimelineData Holder)
		{
			Timeline TL = Holder.ParentTimeline;
			if (TA == TL)
				return false;

			// The dictionary serves only as a set. It also holds TA itself.
			Dictionary<Timeline, bool> MyTimeLines = new Dictionary<Timeline, bool> ();
			FindSubTimelines (MyMovie, TA, MyTimeLines);

			Dictionary<Timeline, bool>.Enumerator it = MyTimeLines.GetEnumerator ();
			List<Timeline> MySubTimelines = new List<Timeline> ();
			while (it.MoveNext())
			{
				if (it.Current.Key == TL)
					return false;
				MySubTimelines.Add(it.Current.Key);
			}
			// FindChains returns true when a loop is found, so its result is inverted here.
			if (FindChains(MyMovie, TA, MyMovie, null, MySubTimelines))
				return false;
			return true;
		}

		/// <summary>
		/// Recurses depth-first through sprites whose library item is a timeline, passing each
		/// timeline's data as the next scene holder.
		/// </summary>
		private static bool FindChains(Movie MyMovie, Timeline TA, ISceneHolder Holder, TimelineBackLink BackLink, List<Timeline> MySubTimelines)
		{
			ILibraryItem Item;
			for (int SceneCounter = 0; SceneCounter < Holder.SceneCount; SceneCounter++)
			{
				Scene S = Holder[SceneCounter];
				for (int Layers = 0; Layers < S.LayerCount; Layers++)
				{
					for (int sp = 0; sp < S[Layers].Count; sp++)
					{
						Sprite Sp = S[Layers][sp];
						Item = MyMovie.Library[Sp.ItemName];
						if (Item.Type == LibraryItemTypes.Timeline)
						{
							Timeline T = (Timeline)Item;
							TimelineBackLink MyBackLink = new TimelineBackLink(T, BackLink);
							if (T == TA)
							{
								// The walk starts at the timeline that encloses this occurrence of
								// TA. For example, if timeline B contains TA and B is among TA's
								// nested timelines, the result is true.
								TimelineBackLink TemP = MyBackLink.BackLink;
								while (TemP != null)
								{
									for (int Counter = 0; Counter < MySubTimelines.Count; Counter++)
									{
										if (MySubTimelines[Counter] == TemP.TimeLine)
											return true;
									}
									TemP = TemP.BackLink;
								}
							}
							if (FindChains(MyMovie, TA, T.TimelineData, MyBackLink, MySubTimelines))
								return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only the current scene of each timeline is searched.
		/// </summary>
		private static void FindSubTimelines(Movie MyMovie, Timeline TA, Dictionary<Timeline, bool> MyTimelines)
		{
			if (!MyTimelines.ContainsKey (TA))
				MyTimelines.Add (TA, true);
			Scene S = TA.TimelineData.CurrentScene;
			if (S != null)
			{
				for (int LayerCounter = 0; LayerCounter < S.LayerCount; LayerCounter++)
				{
					for (int SpriteCounter = 0; SpriteCounter < S[LayerCounter].Count; SpriteCounter++)
					{
						Sprite Sp = S[LayerCounter] [SpriteCounter];
						ILibraryItem Item = MyMovie.Library [Sp.ItemName];
						if (Item.Type == LibraryItemTypes.Timeline)
							FindSubTimelines (MyMovie, (Timeline)Item, MyTimelines);
					}
				}
			}

		}

	}

	/// <summary>
	/// Singly linked chain from a timeline out to its enclosing timelines. BackLink is null at
	/// movie level.
	/// </summary>
	class TimelineBackLink
	{
		public Timeline TimeLine;
		public TimelineBackLink BackLink;

		public TimelineBackLink(Timeline NewTimeline, TimelineBackLink NewBackLink)
		{
			TimeLine = NewTimeline;
			BackLink = NewBackLink;
		}
	}
}
