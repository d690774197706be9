using UnityEngine;



/// <summary>
/// An empty component; Start does nothing.
/// </summary>
public class LanguageSetter : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
    }
}
