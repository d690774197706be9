/*
 * Fades a grid item on selection. OnSelectItem enables the component and sets every active
 * UISprite and UILabel under target, or this object when target is unset, to selectedAlpha.
 * OnUnSelectItem does the same with unselectedAlpha and disables the component.
 */
using UnityEngine;

public class UIGridChangeAlphaOnSelect : MonoBehaviour
{
	public GameObject target;
	public float selectedAlpha;
	public float unselectedAlpha;
	// Use this for initialization
	void Start()
	{

	}

	void OnSelectItem()
	{
		enabled = true;
		GameObject go = target ? target : gameObject;
		// GetComponentsInChildren also includes components on go itself.
		UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			// Only alpha changes; each color's red, green and blue are kept.
			Color NewColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, selectedAlpha);
			sprite.color = NewColor;
		}
		UILabel[] labels = go.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			Color NewColor = new Color(label.color.r, label.color.g, label.color.b, selectedAlpha);
			label.color = NewColor;
		}
	}

	void OnUnSelectItem()
	{
		enabled = false;
		GameObject go = target ? target : gameObject;
		UISprite[] sprites = go.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			Color NewColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, unselectedAlpha);
			sprite.color = NewColor;
		}
		UILabel[] labels = go.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			Color NewColor = new Color(label.color.r, label.color.g, label.color.b, unselectedAlpha);
			label.color = NewColor;
		}
	}

}
