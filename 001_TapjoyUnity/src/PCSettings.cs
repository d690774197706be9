/*
 * Holds only fields for a PC settings panel: static flags for full screen and each graphics
 * effect, plus inspector references to the resolution and display tables, checkboxes and quality
 * slider.
 */
using UnityEngine;

public class PCSettings : MonoBehaviour {
	public static bool isFullScreen;
	public static bool isMotionBlur;
	public static bool isBloomBokeh;
	public static bool isWeather;
    public static bool isReflections;
		
	public GameObject resolutionPrefab, displayPrefab;
	public UITable resolutionTable, displayTable;
	public UIGridSelected resolutionDragCamera, displayDragCamera;
	public UICheckboxDynamic fullScreen, motionBlur, bloomBokeh, weather, reflections;
	public UISlider graphicsSlider;
	private float graphicsQuality;
	private int currentResolutionIndex, currentDisplayIndex;
}
