/*
 * Logs an error and destroys its own GameObject as soon as Start runs.
 */
using System;
using UnityEngine;

public class SuitButton : MonoBehaviour
{
    private CameraRotate r;
    private DriverCustomizer customizer;
    private void Start()
    {
        Debug.LogError("Is this used ---------------------");
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
