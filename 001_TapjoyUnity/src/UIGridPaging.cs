using System.Collections;
using UnityEngine;

/// <summary>
/// A paged grid: each item with a PageInfo is a page. Unless createIcons is cleared before it
/// starts, it puts an icon for each page, showing the page's title, under icons.
/// </summary>
public class UIGridPaging : MonoBehaviour
{
	public bool createIcons = true;
	public Transform icons;

	IEnumerator Start()
	{
		// The items title their pages in their own Start.
		yield return null;
		if (!createIcons || icons == null)
			yield break;
		foreach (PageInfo page in GetComponentsInChildren<PageInfo>(true))
		{
			GameObject icon = new GameObject(page.name);
			icon.transform.parent = icons;
			icon.AddComponent<UILabel>().text = page.Title;
		}
	}
}
