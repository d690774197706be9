/*
 * Holds a list of ModeButton references in Moodes; Start and Update are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectModeGUI : MonoBehaviour
{
    public List<ModeButton> Moodes;
    private void Start()
    {
    }
    private void Update()
    {
    }
}
