/*
 * Fills a stats panel once. For each configured Stat it reads the value from GameData.Current and
 * writes the name and the formatted value into the "nameLabel" and "valueLabel" children of its
 * statObject. It then colors the value and hides children named "flag". After 2.5 seconds the
 * credit scroller, if set, is enabled. An empty or missing stat list shows a notice instead.
 */
using UnityEngine;
using System.Collections;

public class StatsView : MonoBehaviour
{
	[System.Serializable]
	public class Stat
	{
		public string key;
		public string name;
		public PlayerPrefsWrapper.DataType type = PlayerPrefsWrapper.DataType.IntType;
		/// <summary>
		/// Filled by DoFilling from GameData at run time.
		/// </summary>
		[HideInInspector]
		public object value;
		public GameObject statObject;
		public Color col = Color.white;
		public bool roundToDecimal;
	}
	public enum DataType
	{
		Integer,
		Float,
		String,
	}
	//		attributes
	public GameObject leaderBoardItemIcon;
	public UIDraggableCamera viewCamera;
	public Transform rootForBounds;
	public Vector2 cellSize;
	public CreditScrollUp _CreditScrollUp;
	public Vector3 scale = Vector3.one;
	private GuiManager gui;
	public Stat[] allStats;

	// Use this for initialization
	void Start()
	{
		// Stopping first keeps only one DoFilling pass running on this component.
		StopAllCoroutines();
		StartCoroutine(DoFilling());
	}

	/// <summary>
	/// Reads key from PlayerPrefsWrapper as the given type; a type with no branch logs an error and
	/// returns an empty string.
	/// </summary>
	private object getValue(string key, PlayerPrefsWrapper.DataType typeIndex)
	{
		if (typeIndex == PlayerPrefsWrapper.DataType.StringType)
		{
			return PlayerPrefsWrapper.GetString(key);
		}
		if (typeIndex == PlayerPrefsWrapper.DataType.IntType)
		{
			return (object)PlayerPrefsWrapper.GetInt(key);
		}
		if (typeIndex == PlayerPrefsWrapper.DataType.FloatType)
		{
			return (object)PlayerPrefsWrapper.GetFloat(key);
		}
		Debug.LogError("Unknow key type " + key + " " + typeIndex);
		return string.Empty;
	}

	IEnumerator DoFilling()
	{
		if (allStats == null || allStats.Length == 0)
		{
			GuiManager.ShowNoStateToShow(gameObject);
			yield break;
		}
		GuiManager.DestroyLastProgress();
		int count = 0;
		while (count < allStats.Length)
		{
			Stat stat = allStats[count];
			stat.value = GameData.Current.GetFieldValue(stat.key);
			GameObject lbii = stat.statObject;
			UILabelDynamic labal = utiles.findChildByName<UILabelDynamic>(lbii, "nameLabel");
			if (labal != null)
			{
				labal.TextKey = stat.name;
			}
			labal = utiles.findChildByName<UILabelDynamic>(lbii, "valueLabel");
			if (labal != null)
			{
				if (stat.roundToDecimal)
				{
					// Parses the formatted text again; a stat with no value (empty text) stays empty.
					string text = parseStringFromValue(stat.value, stat.type);
					// For example an int 7 becomes "7.00" and a float 3.14159 becomes "3.14".
					labal.TextKey = text.Length == 0 ? text : float.Parse(text).ToString("0.00");
				}
				else
				{
					labal.TextKey = parseStringFromValue(stat.value, stat.type);
				}
				labal.color = stat.col;
			}
			utiles.enableChildrenByName(lbii.transform, false, "flag");
			count++;
		}
		yield return new WaitForSeconds(2.5f);
		if (_CreditScrollUp)
			_CreditScrollUp.enabled = true;
	}

	private string parseStringFromValue(object vValue, PlayerPrefsWrapper.DataType dType)
	{
		if (vValue == null || dType == 0)
		{
			return string.Empty;
		}
		// The boxed value must already be the type dType names, because each branch unboxes it
		// directly and a mismatch throws.
		if (dType == PlayerPrefsWrapper.DataType.StringType)
		{
			string n = (string)vValue;
			return n;
		}
		if (dType == PlayerPrefsWrapper.DataType.FloatType)
		{
			return ((float)vValue).ToString("0.00");
		}
		if (dType == PlayerPrefsWrapper.DataType.IntType)
		{
			return ((int)vValue).ToString();
		}
		return string.Empty;
	}
}
