/*
 * Strips or rewrites HTML with ignore-case regex passes, pulls a named group out of each match of
 * an image pattern, tests a user-agent string against one regex, and reads or changes entries of
 * the application's default settings by name. Patterns and replacement texts are fetched by
 * numeric id through GetString rather than written inline, so each pass behaves according to the
 * text stored under its id. The public methods reach the framework mostly through small internal
 * wrappers that cast object arguments to the needed type and forward one call. The settings
 * methods walk the property collection with an explicit enumerator and dispose it in a finally
 * block, whether the loop ends by a match, by running out, or by an exception.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace WCClient.Code.Common
{
	public static partial class CheckData
	{
		/// <summary>
		/// Runs once before the class is first used. LogTime starts at the Unix epoch while
		/// TestTime starts at DateTime.MinValue, so the two times begin with different values. Both
		/// length counters start at zero.
		/// </summary>
		static CheckData()
		{
			LogTime = new DateTime(1970, 1, 1, 0, 0, 0);
			TestTime = DateTime.MinValue;
			LogLen = 0L;
			TestLen = 0L;
		}

		/// <summary>
		/// Each wrapper from here down casts its object arguments to the type the forwarded call
		/// needs, so a value of another type raises InvalidCastException at the cast. NoInlining
		/// keeps every wrapper a separate call frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetString(int id)
		{
			// Forwards the id unchanged and returns whatever object the lookup gives back; callers
			// cast that result to string.
			return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringIsNullOrEmpty(object value)
		{
			// A null argument passes the cast and yields true; a non-string argument throws
			// instead of returning false.
			return string.IsNullOrEmpty((string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StringReplace(object text, object oldValue, object newValue)
		{
			// Ordinal, case-sensitive replacement of every occurrence; a null or empty oldValue
			// makes string.Replace throw.
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnTrue()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnFalse()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void XmlDocumentLoadXml(object document, object xml)
		{
			((System.Xml.XmlDocument)document).LoadXml((string)xml);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object JsonSerializeXmlNode(object node)
		{
			return Newtonsoft.Json.JsonConvert.SerializeXmlNode((System.Xml.XmlNode)node);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object JsonDeserializeObject(object json)
		{
			// With no target type, Json.NET returns a JToken-based object or a primitive value,
			// typed here as object.
			return Newtonsoft.Json.JsonConvert.DeserializeObject((string)json);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringNotEquals(object left, object right)
		{
			// Uses string value equality, which is ordinal and case-sensitive; two nulls count as
			// equal, so the result is false.
			return (string)left != (string)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StringConcat(object first, object second, object third)
		{
			// string.Concat treats a null argument as empty, so nulls never reach the result as
			// text.
			return string.Concat((string)first, (string)second, (string)third);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RegexIsMatch(object regex, object input)
		{
			return ((System.Text.RegularExpressions.Regex)regex).IsMatch((string)input);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int StringIndexOf(object text, object value, StringComparison comparison)
		{
			// Returns -1 when value is absent and 0 when value is empty.
			return ((string)text).IndexOf((string)value, comparison);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ListCount(object list)
		{
			// Only a List<string> passes the cast; a list with any other element type throws.
			return ((System.Collections.Generic.List<string>)list).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.RuntimeTypeHandle GetTypeHandle(int token)
		{
			// Passes the token through and returns the handle the lookup produces;
			// UpdatePropertyValue resolves one such token to a Type for its comparison.
			return nBneDpxK69KaHxLX48u.rhBGvvxjIxtKT1DUX5A.mDp9Vv8c2BVaQ(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type TypeFromHandle(RuntimeTypeHandle handle)
		{
			return Type.GetTypeFromHandle(handle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TypeEquals(Type left, Type right)
		{
			return left == right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int StringCompare(object left, object right)
		{
			// Culture-sensitive and case-sensitive comparison: null sorts before any string, and
			// two nulls give 0.
			return string.Compare((string)left, (string)right);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StringConcatArray(object values)
		{
			// Null elements of the array are treated as empty strings.
			return string.Concat((string[])values);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DebugWriteLine(object message)
		{
			System.Diagnostics.Debug.WriteLine((string)message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StringConcatTwo(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteLog(object message)
		{
			LogHelper.Log((string)message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvariantDateTimeFormat()
		{
			return System.Globalization.DateTimeFormatInfo.InvariantInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime DateTimeParseExact(object text, object formats, object provider, System.Globalization.DateTimeStyles styles)
		{
			// The text must match one of the formats exactly, or ParseExact throws
			// FormatException.
			return DateTime.ParseExact((string)text, (string[])formats, (IFormatProvider)provider, styles);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DateTimeNotEquals(DateTime left, DateTime right)
		{
			return left != right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime DateTimeParse(object text, object provider, System.Globalization.DateTimeStyles styles)
		{
			return DateTime.Parse((string)text, (IFormatProvider)provider, styles);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool PropertyInfoNotEquals(object left, object right)
		{
			return (System.Reflection.PropertyInfo)left != (System.Reflection.PropertyInfo)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool FieldInfoNotEquals(object left, object right)
		{
			return (System.Reflection.FieldInfo)left != (System.Reflection.FieldInfo)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringStartsWith(object text, object value, StringComparison comparison)
		{
			return ((string)text).StartsWith((string)value, comparison);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EncodingGetEncoding(object name)
		{
			return System.Text.Encoding.GetEncoding((string)name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object HttpUtilityUrlDecode(object text, object encoding)
		{
			return System.Web.HttpUtility.UrlDecode((string)text, (System.Text.Encoding)encoding);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RegexIsMatchPattern(object input, object pattern)
		{
			return System.Text.RegularExpressions.Regex.IsMatch((string)input, (string)pattern);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RegexReplace(object input, object pattern, object replacement, RegexOptions options)
		{
			return Regex.Replace((string)input, (string)pattern, (string)replacement, options);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RegexReplaceWith(object regex, object input, object replacement)
		{
			return ((Regex)regex).Replace((string)input, (string)replacement);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RegexMatches(object regex, object input)
		{
			return ((Regex)regex).Matches((string)input);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int MatchCollectionCount(object matches)
		{
			return ((MatchCollection)matches).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EnumerableGetEnumerator(object enumerable)
		{
			return ((IEnumerable)enumerable).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool EnumeratorMoveNext(object enumerator)
		{
			return ((IEnumerator)enumerator).MoveNext();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EnumeratorCurrent(object enumerator)
		{
			return ((IEnumerator)enumerator).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object MatchGroups(object match)
		{
			return ((Match)match).Groups;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GroupCollectionItem(object groups, object name)
		{
			// An unknown group name yields a Group whose Value is empty, not null.
			return ((GroupCollection)groups)[(string)name];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GroupValue(object group)
		{
			return ((Group)group).Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int StringLength(object text)
		{
			return ((string)text).Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DefaultSettings()
		{
			return WCClient.Properties.Settings.Default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SettingsProperties(object settings)
		{
			return ((SettingsBase)settings).Properties;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SettingsPropertiesGetEnumerator(object properties)
		{
			return ((SettingsPropertyCollection)properties).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SettingsPropertyName(object property)
		{
			return ((SettingsProperty)property).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type SettingsPropertyType(object property)
		{
			return ((SettingsProperty)property).PropertyType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSettingsValue(object settings, object key, object value)
		{
			((SettingsBase)settings)[(string)key] = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CheckInt(object value)
		{
			// Both Check wrappers forward to the class's own coercion methods; UpdatePropertyValue
			// picks one of them according to the property's declared type.
			return CheckData.Check_Int(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CheckString(object value)
		{
			return CheckData.Check_String(value);
		}

		/// <summary>
		/// Null or empty input returns an empty string, never null. Otherwise the text passes
		/// through two ignore-case rewrites, fourteen removal passes, a plain restore, and a final
		/// rewrite, with each step working on the previous step's output.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ClearHtmlTags(string html)
		{
			if (string.IsNullOrEmpty(html))
			{
				return "";
			}
			// Runs before the removal loop. The plain Replace after the loop swaps this replacement back for the original
			// text, so text matched here is shielded from the patterns below. Keep the two steps
			// paired, and keep them on either side of the loop.
			html = (string)RegexReplace(html, GetString(332414), GetString(332426), RegexOptions.IgnoreCase);
			// The output of this rewrite is what the removal patterns see, so changing its
			// replacement text can change which of them match.
			html = (string)RegexReplace(html, GetString(332164), GetString(332190), RegexOptions.IgnoreCase);
			// Order matters: each pattern runs on the text left by the one before. A removal can
			// join fragments into something a later pattern matches, or delete text a later
			// pattern would have matched.
			string[] patterns = new string[]
			{
				(string)GetString(331690),
				(string)GetString(332438),
				(string)GetString(331826),
				(string)GetString(331854),
				(string)GetString(331880),
				(string)GetString(331904),
				(string)GetString(331928),
				(string)GetString(331958),
				(string)GetString(331996),
				(string)GetString(332032),
				(string)GetString(332070),
				(string)GetString(332106),
				(string)GetString(331800),
				(string)GetString(332624)
			};
			for (int i = 0; i < patterns.Length; i++)
			{
				// A new Regex is built for each pass on every call, fourteen per call. Each match
				// is replaced with string.Empty, so matched text is deleted.
				Regex regEx = new Regex(patterns[i], RegexOptions.IgnoreCase);
				html = (string)RegexReplaceWith(regEx, html, string.Empty);
			}
			// This is a plain-text Replace, not a regex. It undoes the first swap before the loop and is
			// case-sensitive, unlike the ignore-case passes.
			html = html.Replace((string)GetString(332426), (string)GetString(332414));
			// Uses the same replacement text as the second replacement before the loop, now applied after the shielded text has
			// been restored.
			html = (string)RegexReplace(html, GetString(24238), GetString(332190), RegexOptions.IgnoreCase);
			return html;
		}

		/// <summary>
		/// Null or empty input returns an empty string. Otherwise fifteen ignore-case replacements
		/// run in a fixed order, each on the previous result and each with its own replacement
		/// text, so reordering them can change the output.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string RemoveIllegalTags(string html)
		{
			if (string.IsNullOrEmpty(html))
			{
				return "";
			}
			html = (string)RegexReplace(html, GetString(333776), GetString(333794), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(333814), GetString(333838), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(333858), GetString(333874), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(333892), GetString(333906), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(333922), GetString(333942), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(333964), GetString(333982), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334002), GetString(334018), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334036), GetString(334052), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334070), GetString(334110), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334142), GetString(334174), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334198), GetString(334232), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334258), GetString(334290), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334314), GetString(334344), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334366), GetString(334398), RegexOptions.IgnoreCase);
			html = (string)RegexReplace(html, GetString(334422), GetString(334454), RegexOptions.IgnoreCase);
			return html;
		}

		/// <summary>
		/// Returns null, not an empty array, when the pattern finds nothing, so callers must check
		/// for null. A null sHtmlText makes Matches throw ArgumentNullException instead of
		/// returning null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] GetHtmlImageTags(string sHtmlText)
		{
			string[] result = null;
			Regex regEx = new Regex((string)GetString(334478), RegexOptions.IgnoreCase);
			MatchCollection matches = (MatchCollection)RegexMatches(regEx, sHtmlText);
			// Reading Count makes the collection find every match up front; the count is read
			// again to size the array.
			if (MatchCollectionCount(matches) == 0)
			{
				return result;
			}
			// The array is sized to the match count, so index never goes past the last slot.
			result = new string[MatchCollectionCount(matches)];
			int index = 0;
			IEnumerator enumerator = (IEnumerator)EnumerableGetEnumerator(matches);
			try
			{
				while (EnumeratorMoveNext(enumerator))
				{
					Match match = (Match)EnumeratorCurrent(enumerator);
					// Stores only the value of the group named by that id, not the whole match; a
					// slot holds an empty string if the group took no part in its match. Example:
					// two matches fill result[0] and result[1], and index ends at 2.
					result[index++] = (string)GroupValue(GroupCollectionItem(MatchGroups(match), GetString(333760)));
				}
			}
			finally
			{
				// The as-cast turns disposal into a no-op when the enumerator does not implement
				// IDisposable.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					DisposeObject(disposable);
				}
			}
			return result;
		}

		/// <summary>
		/// The regex is built anew on every call. The catch turns any exception into false, so a
		/// failure inside the try returns the same answer as a non-mobile agent. Example: "abc" has
		/// length 3 and returns false before any regex runs, while "abcd" is tested against the
		/// pattern.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckIsMobile(string ua)
		{
			bool result;
			try
			{
				// Rejects null, empty, and any input for which StringLength gives a value
				// below 4, without running the regex.
				if (string.IsNullOrEmpty(ua) || StringLength(ua) < 4)
				{
					result = false;
				}
				else
				{
					Regex regEx = new Regex((string)GetString(334504), RegexOptions.IgnoreCase);
					result = regEx.IsMatch(ua);
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Scans Settings.Default's property definitions in turn and returns true at the first name
		/// for which string.Compare gives 0. That comparison is case-sensitive, so a key that
		/// differs only in case is not found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool PropertiesHasKey(string key)
		{
			IEnumerator enumerator = (IEnumerator)SettingsPropertiesGetEnumerator(SettingsProperties(DefaultSettings()));
			try
			{
				while (EnumeratorMoveNext(enumerator))
				{
					SettingsProperty settingsProperty = (SettingsProperty)EnumeratorCurrent(enumerator);
					if (string.Compare((string)SettingsPropertyName(settingsProperty), key) == 0)
					{
						return true;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					DisposeObject(disposable);
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the first property whose name compares equal in the same way as in
		/// PropertiesHasKey, writes the coerced value through the settings indexer, and returns
		/// true. When no name matches, it returns false and leaves the settings unchanged. This
		/// method does not call Save.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool UpdatePropertyValue(string key, object value)
		{
			IEnumerator enumerator = (IEnumerator)SettingsPropertiesGetEnumerator(SettingsProperties(DefaultSettings()));
			try
			{
				while (EnumeratorMoveNext(enumerator))
				{
					SettingsProperty settingsProperty = (SettingsProperty)EnumeratorCurrent(enumerator);
					if (string.Compare((string)SettingsPropertyName(settingsProperty), key) != 0)
					{
						continue;
					}
					// Compares the property's declared type with the type resolved from a fixed
					// token. On a match, the value goes through CheckInt and its int result is
					// stored; otherwise it goes through CheckString.
					bool sameType = Type.GetTypeFromHandle(GetTypeHandle(16777220)) == SettingsPropertyType(settingsProperty);
					if (sameType)
					{
						SetSettingsValue(DefaultSettings(), key, CheckInt(value));
					}
					else
					{
						SetSettingsValue(DefaultSettings(), key, CheckString(value));
					}
					// Returning inside the try still runs the finally block, so the enumerator is
					// disposed on this path as well.
					return true;
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					DisposeObject(disposable);
				}
			}
			return false;
		}
	}
}
