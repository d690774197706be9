/*
 * Every frame, shows the assigned button and its children only while the input text holds at least
 * one character; does nothing if either reference is unset.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ControllButtonByInput : MonoBehaviour
{
    public UIButton button;
    public UIInput input;
    private void Start()
    {
    }
    private void Update()
    {
        if (this.button != null && this.input != null)
        {
            this.button.gameObject.SetActiveRecursively(this.input.text.Length > 0);
        }
    }
}
