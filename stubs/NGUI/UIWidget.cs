// NGUI replacement: widgets keep what is set on them (colour, text); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UIInput : MonoBehaviour
{
	public string text = string.Empty;
}
