/*
 * On click, moves the selection of the "arenaGrid" object's UIGridSelected one child left or
 * right; at either end it shifts the grid by boarderShift instead.
 */
using UnityEngine;

public class telvabex_arena_nextButton : MonoBehaviour
{
	public enum NextType
	{
		Left,
		Right
	}
	public NextType type;
	public float boarderShift;
	private GameObject arenaGrids;
	private Vector3 temp;
	// Use this for initialization
	void Start ()
	{
		// Looked up once by name; without that object clicks do nothing.
		arenaGrids = GameObject.Find("arenaGrid");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick()
	{
		if (arenaGrids)
		{
			UIGridSelected grid = arenaGrids.GetComponent<UIGridSelected>();
			if (grid)
			{
				GameObject selectedGo = grid.Selected;
				for (int i = 0; i < arenaGrids.transform.childCount; i++)
				{
					// selectedGo holds the selection from before the click, so the step happens
					// once; with no selection nothing matches.
					if (arenaGrids.transform.GetChild(i).gameObject == selectedGo)
					{
						if (type == NextType.Right)
						{
							// E.g. with four children and the last selected, toSelected stays 3
							// and the grid moves left by boarderShift.
							int toSelected = Mathf.Min(i + 1, arenaGrids.transform.childCount - 1);
							GameObject newSelectedGo = arenaGrids.transform.GetChild(toSelected).gameObject;
							if (newSelectedGo != grid.Selected)
							{
								grid.Selected = newSelectedGo;
							}
							else
							{
								temp = arenaGrids.transform.position;
								temp.x -= boarderShift;
								arenaGrids.transform.position = temp;
							}
						}
						else
						{
							GameObject newSelectedGo = arenaGrids.transform.GetChild(Mathf.Max(i - 1, 0)).gameObject;
							if (newSelectedGo != grid.Selected)
							{
								grid.Selected = newSelectedGo;
							}
							else
							{
								temp = arenaGrids.transform.position;
								temp.x += boarderShift;
								arenaGrids.transform.position = temp;
							}
						}
					}
				}
			}
		}
	}
}
