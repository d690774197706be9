/*
 * When hideOnTouchEnded is set, recolours the GUITexture every frame, using visibleColor while the
 * pointer position hits it and hiddenColor otherwise. Start falls back to this object's GUITexture
 * if none is assigned.
 */
using UnityEngine;
 
public class HideUnhide:MonoBehaviour
{
	public GUITexture	guiTexture ;
	public bool		hideOnTouchEnded = false;
	
	public Color		hiddenColor;
	public Color		visibleColor;

	void Start()
	{
		if (!guiTexture)
		{
			guiTexture = GetComponent("GUITexture") as GUITexture;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (hideOnTouchEnded)
		{
			if( guiTexture.HitTest( new Vector3(Input.mousePosition.x,Input.mousePosition.y,Input.mousePosition.z) ) )
			{
				guiTexture.color = visibleColor;
			}
			else
			{
				guiTexture.color = hiddenColor;
			}
		}
		
	}
}
