/*
 * Shows Progress as a percentage by scaling the child named "foreground" along its local x
 * relative to its starting width. Setting Progress applies the change at once.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    private Transform background;
    private Transform foreground;
    private Vector3 orginalForegroundPosition;
    private Vector3 orginalForegroundScale;
    private Vector3 foregroundDirection;
    /// <summary>
    /// The starting value of 50 is not applied to the foreground until Progress is assigned.
    /// </summary>
    private int progress = 50;
    public int Progress
    {
        get
        {
            return this.progress;
        }
        set
        {
            this.progress = value;
            this.setProgress();
        }
    }
    /// <summary>
    /// The first call finds the "background" and "foreground" children and records the foreground's
    /// original scale, and later calls reuse them. The width is the original x times progress/100:
    /// an original x of 2 at 50 gives 1. Values are not clamped, so 150 gives 3.
    /// </summary>
    private void setProgress()
    {
        if (this.background == null)
        {
            this.background = base.transform.FindChild("background");
            this.foreground = base.transform.FindChild("foreground");
            this.orginalForegroundScale = this.foreground.localScale;
            this.orginalForegroundPosition = this.foreground.localPosition;
            this.foregroundDirection = this.foreground.right;
        }
        Vector3 localScale = this.foreground.localScale;
        localScale.x = this.orginalForegroundScale.x * (float)this.progress * 0.01f;
        this.foreground.localScale = localScale;
    }
}
