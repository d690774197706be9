using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Hierarchy, component and text helpers shared by the game's scripts.
/// </summary>
public class utiles
{
	/// <summary>
	/// Depth-first search of every descendant, active or not, for the first one with this exact
	/// name; logIfMissing logs when none is found.
	/// </summary>
	public static GameObject findChildByName(GameObject parent, string name, bool logIfMissing = false)
	{
		Transform child = findChildByName<Transform>(parent, name, logIfMissing);
		return child != null ? child.gameObject : null;
	}

	public static T findChildByName<T>(GameObject parent, string name, bool logIfMissing = false) where T : Component
	{
		return findChildByName<T>(parent != null ? parent.transform : null, name, logIfMissing);
	}

	/// <summary>
	/// Returns the T on the first descendant with this name that has one.
	/// </summary>
	public static T findChildByName<T>(Component parent, string name, bool logIfMissing = false) where T : Component
	{
		if (parent != null)
		{
			foreach (Transform child in parent.transform)
			{
				T found = child.name == name ? child.GetComponent<T>() : null;
				if (found == null)
					found = findChildByName<T>(child, name);
				if (found != null)
					return found;
			}
		}
		if (logIfMissing)
			Debug.Log("findChildByName: no " + typeof(T).Name + " named " + name);
		return null;
	}

	/// <summary>
	/// Sets every descendant with this name active or inactive.
	/// </summary>
	public static void enableChildrenByName(Transform parent, bool enable, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				child.gameObject.SetActive(enable);
			enableChildrenByName(child, enable, name);
		}
	}

	/// <summary>
	/// Every T on the object and its descendants, inactive ones included.
	/// </summary>
	public static T[] getAllComponents<T>(GameObject go) where T : Component
	{
		return go.GetComponentsInChildren<T>(true);
	}

	public static T[] getAllComponents<T>(Transform t) where T : Component
	{
		return t.GetComponentsInChildren<T>(true);
	}

	/// <summary>
	/// The first T on the object or one of its parents.
	/// </summary>
	public static T GetComponetInParent<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// The first T on the object or its descendants, inactive ones included.
	/// </summary>
	public static T GetComponentBy<T>(Transform t) where T : Component
	{
		T[] all = getAllComponents<T>(t);
		return all.Length > 0 ? all[0] : null;
	}

	public static void SetCompnentEnable<T>(GameObject go, bool enable) where T : Behaviour
	{
		T comp = go.GetComponent<T>();
		if (comp != null)
			comp.enabled = enable;
	}

	/// <summary>
	/// Sets a public float field or property by name.
	/// </summary>
	public static void SetComponentFValue(Component comp, string member, float value)
	{
		if (comp == null)
			return;
		FieldInfo field = comp.GetType().GetField(member);
		if (field != null)
		{
			field.SetValue(comp, value);
			return;
		}
		PropertyInfo property = comp.GetType().GetProperty(member);
		if (property != null)
			property.SetValue(comp, value, null);
	}

	/// <summary>
	/// Enables or disables each item; a non-empty name limits it to the items with that name.
	/// </summary>
	public static void SetEnabled(Behaviour[] items, bool enable, string name)
	{
		foreach (Behaviour item in items)
		{
			if (item != null && (string.IsNullOrEmpty(name) || item.name == name))
				item.enabled = enable;
		}
	}

	/// <summary>
	/// Destroys every child; they are detached first so childCount is 0 at once.
	/// </summary>
	public static void ClearChildren(Transform parent)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			Transform child = parent.GetChild(i);
			child.parent = null;
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// The topmost object of the hierarchy.
	/// </summary>
	public static GameObject getMainParent(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null)
			t = t.parent;
		return t.gameObject;
	}

	public static bool NotNullOrEmpty(string text)
	{
		return !string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// The part of an id before its "_#$_" marker, e.g. "abc_#$_com.x" gives "abc".
	/// </summary>
	public static string GetFirstPartId(string id)
	{
		int marker = string.IsNullOrEmpty(id) ? -1 : id.IndexOf("_#$_");
		return marker < 0 ? id : id.Substring(0, marker);
	}

	/// <summary>
	/// Seconds since 1970-01-01 UTC, as local time.
	/// </summary>
	public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
	}

	public static bool IsArabic(string text)
	{
		if (text != null)
		{
			foreach (char c in text)
			{
				if (isArabicLetter(c))
					return true;
			}
		}
		return false;
	}

	private static bool isArabicLetter(char c)
	{
		return char.IsLetter(c) && ((c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F') || (c >= '\u08A0' && c <= '\u08FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF'));
	}

	// Number of presentation forms (isolated, final, initial, medial) of each letter from U+0621
	// to U+064A, laid out in that order from U+FE80; 0 for code points without forms.
	private const string arabicFormCounts = "12222424244444222244444444" + "000000" + "4444444224";

	private static int arabicForms(char c)
	{
		int index = c - '\u0621';
		return index >= 0 && index < arabicFormCounts.Length ? arabicFormCounts[index] - '0' : 0;
	}

	// The nearest character before (step -1) or after (step 1) index, skipping vowel marks.
	private static char arabicNeighbour(string text, int index, int step)
	{
		for (index += step; index >= 0 && index < text.Length; index += step)
		{
			if (!isMark(text[index]))
				return text[index];
		}
		return ' ';
	}

	/// <summary>
	/// Arabic text made ready for a renderer that draws left to right without shaping: each letter
	/// takes its joined form, lam-alef becomes its ligature, and the text is reversed, keeping runs
	/// of Latin letters and digits in reading order. Text without Arabic letters is returned as is.
	/// </summary>
	public static string ToArabic(string text)
	{
		if (!IsArabic(text))
			return text;
		StringBuilder shaped = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			int forms = arabicForms(c);
			bool joinsBefore = forms > 1 && arabicForms(arabicNeighbour(text, i, -1)) == 4;
			int alef = c == '\u0644' && i + 1 < text.Length ? "\u0622\u0623\u0625\u0627".IndexOf(text[i + 1]) : -1;
			if (alef >= 0)
			{
				shaped.Append((char)(0xFEF5 + alef * 2 + (joinsBefore ? 1 : 0)));
				i++;
			}
			else if (forms > 0)
			{
				bool joinsAfter = forms == 4 && arabicForms(arabicNeighbour(text, i, 1)) > 1;
				int form = 0xFE80;
				for (int k = 0; k < c - '\u0621'; k++)
					form += arabicFormCounts[k] - '0';
				shaped.Append((char)(form + (joinsBefore ? 1 : 0) + (joinsAfter ? 2 : 0)));
			}
			else
			{
				shaped.Append(c);
			}
		}
		StringBuilder visual = new StringBuilder();
		for (int end = shaped.Length - 1; end >= 0; end--)
		{
			int start = end;
			// A vowel mark stays after its letter, and a Latin or digit run keeps its order.
			while (start > 0 && (isMark(shaped[start]) || (isLeftToRight(shaped[start]) && isLeftToRight(shaped[start - 1]))))
				start--;
			for (int k = start; k <= end; k++)
				visual.Append(shaped[k]);
			end = start;
		}
		return visual.ToString();
	}

	private static bool isMark(char c)
	{
		return char.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;
	}

	private static bool isLeftToRight(char c)
	{
		return char.IsLetterOrDigit(c) && !isArabicLetter(c);
	}
}
