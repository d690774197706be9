/*
 * Holds a racer prefab reference; its Start method does nothing.
 */
using UnityEngine;

public class AttachRacer : MonoBehaviour
{
    public GameObject racerPrefab;
    void Start()
    {
    }
}
