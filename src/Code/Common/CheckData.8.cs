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
		/// Fills the static fields once, before any member of CheckData is first used. The DateTime
		/// built here has Unspecified kind, so comparing it with UTC or local values does no
		/// conversion.
		/// </summary>
		static CheckData()
		{
			LogTime = new DateTime(1970, 1, 1, 0, 0, 0);
			TestTime = DateTime.MinValue;
			LogLen = 0L;
			TestLen = 0L;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Cm17vfToOf5FIqTIwj3y(int a)
		{
			// Every string literal and pattern in this file comes from this lookup by integer key.
			// A key must match an existing entry, or callers get the wrong text.
			return s30DKUxc3TiQUNiwbXv.Agm0O2xlrXeyA4AtOK4.I39m704EPVs(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GvASOFTosExJZNghTZIK(object a)
		{
			return string.IsNullOrEmpty((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object wuyR25TocE4tIVgogZ9L(object a, object b, object c)
		{
			return ((string)a).Replace((string)b, (string)c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool uDuxniToUlvKJmDMCLWw()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RIYY5PToiOoeNMDXyMBW()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void TD7DgHToK51Uj0XZjbis(object a, object b)
		{
			((System.Xml.XmlDocument)a).LoadXml((string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object n1ax0fTok2IvMOE3Eo1f(object a)
		{
			return Newtonsoft.Json.JsonConvert.SerializeXmlNode((System.Xml.XmlNode)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object oqOokmToF6Sof3fr3POt(object a)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool tSBap8ToDcylAHJB3ZFA(object a, object b)
		{
			// string inequality compares by value, ordinally, and accepts null on either side.
			return (string)a != (string)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object HapbZlToYsNnJWu4nPbQ(object a, object b, object c)
		{
			return string.Concat((string)a, (string)b, (string)c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GnNpOZToBZff0SpTCApR(object a, object b)
		{
			return ((System.Text.RegularExpressions.Regex)a).IsMatch((string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int dpDMW4TojFGCda9HQqfp(object a, object b, StringComparison c)
		{
			return ((string)a).IndexOf((string)b, c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int mf8HnMToQ3Um3NXGrMFC(object a)
		{
			return ((System.Collections.Generic.List<string>)a).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.RuntimeTypeHandle pis9rpTo4Ta5S4jU574a(int token)
		{
			return nBneDpxK69KaHxLX48u.rhBGvvxjIxtKT1DUX5A.mDp9Vv8c2BVaQ(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type sXv6etTon6w7YMsyNNOM(RuntimeTypeHandle a)
		{
			return Type.GetTypeFromHandle(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ei45q1ToXF9y6TgXSY2W(Type a, Type b)
		{
			return a == b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int yPtR8kTov1aquxZQ3Stu(object a, object b)
		{
			// Culture-sensitive comparison. Null sorts before any string, and two nulls compare
			// equal.
			return string.Compare((string)a, (string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object XscAtGTofDFfCInMyJBh(object a)
		{
			return string.Concat((string[])a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void nJeH11To6SQbhbFyP6d8(object a)
		{
			System.Diagnostics.Debug.WriteLine((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object xgrG8sTozPi3NhmxHN7M(object a, object b)
		{
			return string.Concat((string)a, (string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PlWHE9TM8CW43QtsiAP8(object a)
		{
			LogHelper.Log((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object dFDfuiTM79pS2Q5mn8cQ()
		{
			return System.Globalization.DateTimeFormatInfo.InvariantInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime w6hf06TMrCtNgWr1DpoO(object a, object b, object c, System.Globalization.DateTimeStyles d)
		{
			// Throws FormatException when the input fits none of the given formats.
			return DateTime.ParseExact((string)a, (string[])b, (IFormatProvider)c, d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool gli4ADTMTJSHpHrjtq70(DateTime a, DateTime b)
		{
			return a != b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime J2x3AETMorSt56M5kpwQ(object a, object b, System.Globalization.DateTimeStyles c)
		{
			return DateTime.Parse((string)a, (IFormatProvider)b, c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool WpcDL5TMM1TGXTvggVuQ(object a, object b)
		{
			return (System.Reflection.PropertyInfo)a != (System.Reflection.PropertyInfo)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool oH8P17TMVNq0MfuLZkOR(object a, object b)
		{
			return (System.Reflection.FieldInfo)a != (System.Reflection.FieldInfo)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool QwDep8TMaqflolh5LEWR(object a, object b, StringComparison c)
		{
			return ((string)a).StartsWith((string)b, c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object MU48j5TMLix9FTuFFi1S(object a)
		{
			return System.Text.Encoding.GetEncoding((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object dNbf51TMRGnbHvODujq5(object a, object b)
		{
			return System.Web.HttpUtility.UrlDecode((string)a, (System.Text.Encoding)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool pGHRvXTMSxCWUC7bBrqZ(object a, object b)
		{
			return System.Text.RegularExpressions.Regex.IsMatch((string)a, (string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object K2dfuITVI3ed8NCnR71U(object a, object b, object c, RegexOptions d)
		{
			return Regex.Replace((string)a, (string)b, (string)c, d);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object cUfZw6TVJHk9f3aYR4NG(object a, object b, object c)
		{
			return ((Regex)a).Replace((string)b, (string)c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object OVDuRMTVrgcCNED6ZtHS(object a, object b)
		{
			return ((Regex)a).Matches((string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int PxBjOPTVxynPsc6eCS4F(object a)
		{
			return ((MatchCollection)a).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object fkxSpsTVTATdxIMAX5px(object a)
		{
			return ((IEnumerable)a).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool eHPkLoTVMwUu6wLpyUZp(object a)
		{
			return ((IEnumerator)a).MoveNext();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object wH6kBhTVoUjEGnPaRaVf(object a)
		{
			return ((IEnumerator)a).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NELPuFTMuouyr1wOf2p7(object a)
		{
			return ((Match)a).Groups;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object xqh5DGTMmR3JQjdP38Pc(object a, object b)
		{
			return ((GroupCollection)a)[(string)b];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object tvDhNYTMgmdVlyc4iTlE(object a)
		{
			return ((Group)a).Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void cD95r1TVVc9GeXldQpbL(object a)
		{
			((IDisposable)a).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Lh9UuPTMIAJikiSOnwSS(object a)
		{
			return ((string)a).Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object hSowgoTVNwUjK4T29nKB()
		{
			return WCClient.Properties.Settings.Default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ObUPPHTV3DmHO5Kf23rf(object a)
		{
			return ((SettingsBase)a).Properties;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object zsxXqnTVAt3rCpMRJEeA(object a)
		{
			return ((SettingsPropertyCollection)a).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object hs7NncTVZj4PlbObivPb(object a)
		{
			return ((SettingsProperty)a).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type XijYKxTV0Ve6JDriepky(object a)
		{
			return ((SettingsProperty)a).PropertyType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void uUu6YbTVeTWJUMb7egU0(object a, object b, object c)
		{
			((SettingsBase)a)[(string)b] = c;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DZj7nHTMD6NGf8xoAuJv(object a)
		{
			return CheckData.Check_Int(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object zJfjbpTVqZlUarymQctY(object a)
		{
			return CheckData.Check_String(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ClearHtmlTags(string html)
		{
			// Null and empty input both give an empty string, never null.
			if (string.IsNullOrEmpty(html))
			{
				return "";
			}
			// Runs before the removal loop. Line 240 swaps this replacement back for the original
			// text, so text matched here is shielded from the patterns below. Keep the two steps
			// paired, and keep them on either side of the loop.
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(332414), Cm17vfToOf5FIqTIwj3y(332426), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(332164), Cm17vfToOf5FIqTIwj3y(332190), RegexOptions.IgnoreCase);
			string[] patterns = new string[]
			{
				(string)Cm17vfToOf5FIqTIwj3y(331690),
				(string)Cm17vfToOf5FIqTIwj3y(332438),
				(string)Cm17vfToOf5FIqTIwj3y(331826),
				(string)Cm17vfToOf5FIqTIwj3y(331854),
				(string)Cm17vfToOf5FIqTIwj3y(331880),
				(string)Cm17vfToOf5FIqTIwj3y(331904),
				(string)Cm17vfToOf5FIqTIwj3y(331928),
				(string)Cm17vfToOf5FIqTIwj3y(331958),
				(string)Cm17vfToOf5FIqTIwj3y(331996),
				(string)Cm17vfToOf5FIqTIwj3y(332032),
				(string)Cm17vfToOf5FIqTIwj3y(332070),
				(string)Cm17vfToOf5FIqTIwj3y(332106),
				(string)Cm17vfToOf5FIqTIwj3y(331800),
				(string)Cm17vfToOf5FIqTIwj3y(332624)
			};
			// Patterns are applied in array order, and each one sees the output of the ones before
			// it. Reordering them can change what is removed.
			for (int i = 0; i < patterns.Length; i++)
			{
				Regex regEx = new Regex(patterns[i], RegexOptions.IgnoreCase);
				// Every match of the current pattern is deleted outright.
				html = (string)cUfZw6TVJHk9f3aYR4NG(regEx, html, string.Empty);
			}
			// This is a plain-text Replace, not a regex. It undoes the swap from line 216 and is
			// case-sensitive, unlike the ignore-case passes.
			html = html.Replace((string)Cm17vfToOf5FIqTIwj3y(332426), (string)Cm17vfToOf5FIqTIwj3y(332414));
			// Uses the same replacement text as line 217, now applied after the shielded text has
			// been restored.
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(24238), Cm17vfToOf5FIqTIwj3y(332190), RegexOptions.IgnoreCase);
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string RemoveIllegalTags(string html)
		{
			// Null and empty input both give an empty string, never null.
			if (string.IsNullOrEmpty(html))
			{
				return "";
			}
			// Fifteen case-insensitive replacements run in a fixed order, each on the result of
			// the one before. Moving a line can let a later pattern match text that an earlier one
			// created.
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(333776), Cm17vfToOf5FIqTIwj3y(333794), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(333814), Cm17vfToOf5FIqTIwj3y(333838), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(333858), Cm17vfToOf5FIqTIwj3y(333874), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(333892), Cm17vfToOf5FIqTIwj3y(333906), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(333922), Cm17vfToOf5FIqTIwj3y(333942), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(333964), Cm17vfToOf5FIqTIwj3y(333982), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334002), Cm17vfToOf5FIqTIwj3y(334018), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334036), Cm17vfToOf5FIqTIwj3y(334052), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334070), Cm17vfToOf5FIqTIwj3y(334110), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334142), Cm17vfToOf5FIqTIwj3y(334174), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334198), Cm17vfToOf5FIqTIwj3y(334232), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334258), Cm17vfToOf5FIqTIwj3y(334290), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334314), Cm17vfToOf5FIqTIwj3y(334344), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334366), Cm17vfToOf5FIqTIwj3y(334398), RegexOptions.IgnoreCase);
			html = (string)K2dfuITVI3ed8NCnR71U(html, Cm17vfToOf5FIqTIwj3y(334422), Cm17vfToOf5FIqTIwj3y(334454), RegexOptions.IgnoreCase);
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] GetHtmlImageTags(string sHtmlText)
		{
			// When nothing matches, the caller gets null, not an empty array.
			string[] result = null;
			Regex regEx = new Regex((string)Cm17vfToOf5FIqTIwj3y(334478), RegexOptions.IgnoreCase);
			MatchCollection matches = (MatchCollection)OVDuRMTVrgcCNED6ZtHS(regEx, sHtmlText);
			if (PxBjOPTVxynPsc6eCS4F(matches) == 0)
			{
				return result;
			}
			// The array is sized to the match count, so num never goes past the last slot.
			result = new string[PxBjOPTVxynPsc6eCS4F(matches)];
			int num = 0;
			IEnumerator enumerator = (IEnumerator)fkxSpsTVTATdxIMAX5px(matches);
			try
			{
				while (eHPkLoTVMwUu6wLpyUZp(enumerator))
				{
					Match match = (Match)wH6kBhTVoUjEGnPaRaVf(enumerator);
					// One entry per match, in the order the matches appear in the text.
					result[num++] = (string)tvDhNYTMgmdVlyc4iTlE(xqh5DGTMmR3JQjdP38Pc(NELPuFTMuouyr1wOf2p7(match), Cm17vfToOf5FIqTIwj3y(333760)));
				}
			}
			finally
			{
				// Disposes the enumerator the way foreach would, even if reading a match throws.
				IDisposable disposable = (object)enumerator as IDisposable;
				if (disposable != null)
				{
					cD95r1TVVc9GeXldQpbL(disposable);
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckIsMobile(string ua)
		{
			bool result;
			try
			{
				// Rejects null, empty, and any input for which Lh9UuPTMIAJikiSOnwSS gives a value
				// below 4, without running the regex.
				if (string.IsNullOrEmpty(ua) || Lh9UuPTMIAJikiSOnwSS(ua) < 4)
				{
					result = false;
				}
				else
				{
					Regex regEx = new Regex((string)Cm17vfToOf5FIqTIwj3y(334504), RegexOptions.IgnoreCase);
					result = regEx.IsMatch(ua);
				}
			}
			catch
			{
				// Any exception counts as "not mobile", so callers never see one from this check.
				result = false;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool PropertiesHasKey(string key)
		{
			IEnumerator enumerator = (IEnumerator)zsxXqnTVAt3rCpMRJEeA(ObUPPHTV3DmHO5Kf23rf(hSowgoTVNwUjK4T29nKB()));
			try
			{
				while (eHPkLoTVMwUu6wLpyUZp(enumerator))
				{
					SettingsProperty settingsProperty = (SettingsProperty)wH6kBhTVoUjEGnPaRaVf(enumerator);
					// string.Compare is culture-sensitive and case-sensitive here. Two keys that
					// differ only in case do not match.
					if (string.Compare((string)hs7NncTVZj4PlbObivPb(settingsProperty), key) == 0)
					{
						// Returns on the first name that matches; the finally block still disposes
						// the enumerator.
						return true;
					}
				}
			}
			finally
			{
				IDisposable disposable = (object)enumerator as IDisposable;
				if (disposable != null)
				{
					cD95r1TVVc9GeXldQpbL(disposable);
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool UpdatePropertyValue(string key, object value)
		{
			IEnumerator enumerator = (IEnumerator)zsxXqnTVAt3rCpMRJEeA(ObUPPHTV3DmHO5Kf23rf(hSowgoTVNwUjK4T29nKB()));
			try
			{
				while (eHPkLoTVMwUu6wLpyUZp(enumerator))
				{
					SettingsProperty settingsProperty = (SettingsProperty)wH6kBhTVoUjEGnPaRaVf(enumerator);
					if (string.Compare((string)hs7NncTVZj4PlbObivPb(settingsProperty), key) != 0)
					{
						continue;
					}
					// The property's declared type decides which of the two conversions is applied
					// to value before it is stored.
					bool sameType = Type.GetTypeFromHandle(pis9rpTo4Ta5S4jU574a(16777220)) == XijYKxTV0Ve6JDriepky(settingsProperty);
					if (sameType)
					{
						uUu6YbTVeTWJUMb7egU0(hSowgoTVNwUjK4T29nKB(), key, (object)DZj7nHTMD6NGf8xoAuJv(value));
					}
					else
					{
						uUu6YbTVeTWJUMb7egU0(hSowgoTVNwUjK4T29nKB(), key, zJfjbpTVqZlUarymQctY(value));
					}
					// Only the first property with a matching name is written.
					return true;
				}
			}
			finally
			{
				IDisposable disposable = (object)enumerator as IDisposable;
				if (disposable != null)
				{
					cD95r1TVVc9GeXldQpbL(disposable);
				}
			}
			// No property matched, so nothing is written.
			return false;
		}
	}
}
