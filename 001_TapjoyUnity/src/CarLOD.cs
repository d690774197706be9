/*
 * Scales car effects by the distance from the main camera each frame. Start drops null projectors
 * and, outside snow or sand scenes, removes the dirt projector; in those scenes it keeps a
 * reference to it so its far clip is never changed. Update switches all projectors on or off
 * around projectorDisableDistance, shrinks their far clip as the car moves away, fades smoke and
 * the player name label, and derives a sparks count that other code reads through SparksLODCount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CarLOD : MonoBehaviour {
	public CarVisuals visual;
	public Camera mainCamera;
	public List<Projector> projectors;
	public Vector2 projectorFarClipRange = new Vector2(0.0f, 6.0f);

	[Range(0.0f, 1000.0f)]
	public float projectorDisableDistance;
	public Vector2 smokeRange = new Vector2(15.0f, 50.0f);
	
	public Vector2 sparksRange = new Vector2(15.0f, 50.0f);
	public int sparksMinCount = 10;
	public int sparksMaxCount = 1000;
	
	public Vector2 playerNameRange = new Vector2(15.0f, 100.0f);
	[HideInInspector]
	public UILabel playerName;

	/// <summary>
	/// Set only in snow or sand scenes; otherwise null, so the skip in Update never matches a real
	/// projector.
	/// </summary>
	Projector dirtProjector;
	int sparksLODCount;
	
	public int SparksLODCount
	{
		get
		{
			return sparksLODCount;
		}
	}
	
	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
		
	// Use this for initialization
	void Start () {
		mainCamera = RelayGUIInput.instance.mainCamera.camera;

		bool isSnow = SceneParameters.ParamExist ("Snow");
		bool isSand = SceneParameters.ParamExist ("Sand");
		if (!(isSnow || isSand)) {
			for (int i=0; i<projectors.Count; i++) {
				if (projectors[i] == null) {
					Debug.LogError("null projector");
					// Stepping i back keeps the index on the element that shifted into the removed
					// slot.
					projectors.RemoveAt(i);
					i--;
				}
			}
			projectors.RemoveAll(x => x.gameObject.name == "Projector_Dirt");
		} else {
			dirtProjector = projectors.Find(x => x.gameObject.name == "Projector_Dirt");
		}

	}
	
	// Update is called once per frame
	void Update () {
		float distance = (mainCamera.transform.position - transform.position).magnitude;

		if (projectors.Count > 0) {
			if (projectors[0] == null) {
				Debug.LogError("Projector is null");
				enabled = false;
				return;
			}
			
			// Only the first projector's state is checked, since all of them are switched
			// together.
			if (projectors[0].gameObject.activeInHierarchy)
			{
				if (distance > projectorDisableDistance)
				{
					for (int i = 0; i < projectors.Count; i++)
					{
						projectors[i].gameObject.SetActive(false);
					}
				}
				else
				{
					// falloff goes from 1 at the camera to 0 at the disable distance; e.g.
					// distance 50 with a disable distance of 100 and a range of (0, 6) gives a far
					// clip of 3.
					float falloff = 1.0f - distance / projectorDisableDistance;
					float farClip = falloff * (projectorFarClipRange.y - projectorFarClipRange.x)
						+ projectorFarClipRange.x;
					
					for (int i = 0; i < projectors.Count; i++)
					{
						if (projectors[i] == dirtProjector) {
							continue;
						}
						projectors[i].farClipPlane = farClip;
					}
				}
			}
			else if (distance < projectorDisableDistance)
			{
				for (int i = 0; i < projectors.Count; i++)
				{
					projectors[i].gameObject.SetActive(true);
				}
			}
		}

		float smokeT = Mathf.Clamp(distance, smokeRange.x, smokeRange.y);
		// Maps distance to 1 at or inside smokeRange.x and to 0 at or beyond smokeRange.y; with
		// (15, 50), a distance of 32.5 gives 0.5.
		smokeT = 1.0f - (smokeT - smokeRange.x) / (smokeRange.y - smokeRange.x);
		visual.smokeFactor = smokeT;
		
		if (playerName != null)
		{
			if (distance < playerNameRange.y)
			{
				if (playerName.gameObject.activeInHierarchy == false)
				{
					playerName.gameObject.SetActive(true);
				}
			}
			else if (distance > (playerNameRange.y + 1.0f) && 
				playerName.gameObject.activeInHierarchy == true)
			{
				playerName.gameObject.SetActive(false);
			}

			float alpha = Mathf.Clamp(distance, playerNameRange.x, playerNameRange.y);
			alpha = 1.0f - (alpha - playerNameRange.x) / (playerNameRange.y - playerNameRange.x);
			playerName.alpha = alpha;
			
			Color color = playerName.effectColor;
			color.a = alpha;
			playerName.effectColor = color;
		}
		
		float sparksT = Mathf.Clamp(distance, sparksRange.x, sparksRange.y);
		sparksT = 1.0f - (sparksT - sparksRange.x) / (sparksRange.y - sparksRange.x);
		// With the defaults of 10 and 1000 and a sparksT of 0.5, this yields 505.
		sparksLODCount = Mathf.RoundToInt(Mathf.Lerp((float) sparksMinCount, (float) sparksMaxCount, sparksT));
	}
}
