using UnityEngine;

/// <summary>
/// The title of a page of a paged grid, set by the item that the page shows.
/// </summary>
public class PageInfo : MonoBehaviour
{
	public string Title;
}
