/*
 * Supplies culture records for a localization editor. LECulture is a common read-only view with
 * two subclasses: one wraps a .NET CultureInfo, the other returns fixed Urdu values.
 * LECultureFactory builds them, sending the code "ur" to the fixed subclass and every other code
 * to CultureInfo, and its neutral list puts that Urdu entry first. ArrayExtensions adds a bounds
 * check, and LEKeys holds string keys whose values match their field names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using LocalizationEditor;


namespace LocalizationEditor
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// A null array returns false instead of throwing; for a length-3 array only 0, 1 and 2
		/// pass.
		/// </summary>
		public static bool IsValidIndex(this Array variable, int index)
		{
			return (index > -1 && (variable != null && index < variable.Length));
		}
	}

	public abstract class LECulture
	{
		public abstract String Name{
			get;
		}

		public abstract String NativeName {get;}
		public abstract String DisplayName {get;}
		public abstract String TwoLetterISOLanguageName { get; }
		public abstract bool IsRightToLeft { get; }

	}

	class LEBuiltInCulture: LECulture
	{
		private CultureInfo info;

		/// <summary>
		/// GetCultureInfo throws for a name the platform does not know, and LECultureFactory.Get
		/// turns that exception into a null result.
		/// </summary>
		public LEBuiltInCulture(String code)
		{
			info = CultureInfo.GetCultureInfo(code);
		}

		public LEBuiltInCulture(CultureInfo cul)
		{
			info = cul;
		}

		public override string Name
		{
			get { return info.Name; }
		}

		public override string NativeName
		{
			get { return info.NativeName; }
		}

		public override string DisplayName
		{
			get { return info.DisplayName; }
		}

		public override string TwoLetterISOLanguageName
		{
			get { return info.TwoLetterISOLanguageName; }
		}

		public override bool IsRightToLeft
		{
			get { return info.TextInfo.IsRightToLeft; }
		}

	}

	class LECultureUrdu: LECulture
	{
		public LECultureUrdu()
		{
		}

		/// <summary>
		/// Name reuses the two-letter code, so Name and TwoLetterISOLanguageName are both "ur".
		/// </summary>
		public override string Name
		{
			get { return TwoLetterISOLanguageName; }
		}

		public override string NativeName
		{
			get { return "اردو"; }
		}

		public override string DisplayName
		{
			get { return "Urdu"; }
		}

		public override string TwoLetterISOLanguageName
		{
			get { return "ur"; }
		}

		public override bool IsRightToLeft
		{
			get { return true; }
		}

	}

	public static class LECultureFactory
	{
		/// <summary>
		/// Any exception becomes a null result, including the NullReferenceException from calling
		/// Equals on a null code, so callers must check for null.
		/// </summary>
		public static LECulture Get(String code)
		{
			LECulture cul = null;
			try
			{
				if (code.Equals("ur"))
					cul = new LECultureUrdu();
				else
					cul = new LEBuiltInCulture(code);

			}
			catch
			{
				cul = null;
			}
			return cul;
		}

		static List<LECulture> GetAll(CultureTypes type)
		{
			var cultures = new List<LECulture>();
			var specinfo = CultureInfo.GetCultures(type);
			foreach (var c in specinfo)
			{
				cultures.Add(new LEBuiltInCulture(c));
			}
			return cultures;
		}

		public static List<LECulture> GetAllSpecific()
		{

			return GetAll(CultureTypes.SpecificCultures);
		}

		/// <summary>
		/// Urdu goes in at index 0, ahead of whatever neutral cultures the platform reports.
		/// </summary>
		public static List<LECulture> GetAllNeutral()
		{
			var cultures = GetAll(CultureTypes.NeutralCultures);
			cultures.Insert(0, new LECultureUrdu());
			return cultures;
		}

	}


	public class LEKeys
	{
		public static String customize_cats = "customize_cats",
		customize_trails = "customize_trails",
		customize_new_skin_unlocked = "customize_new_skin_unlocked",
		customize_new_trail_unlocked = "customize_new_trail_unlocked",
		quit = "quit",
		cloud_load_confirmation = "cloud_load_confirmation",
		cloud_load_success = "cloud_load_success",
		cloud_save_success = "cloud_save_success",
		cloud_load_fail = "cloud_load_fail",
		cloud_save_fail = "cloud_save_fail",
		not_enough_coins = "not_enough_coins",
		not_enough_crystals = "not_enough_crystals",
		no_video = "no_video",
		collect_stars = "collect_stars",
		unlock_now = "unlock_now",
		world_happy_forest = "world_happy_forest",
		world_autumn_leaves = "world_autumn_leaves",
		world_misty_caves = "world_misty_caves",
		world_crystal_mine = "world_crystal_mine",
		new_world_unlocked = "new_world_unlocked",

		more_coming_soon = "more_coming_soon",
		unlock_message = "unlock_message"
		;
	}
}
