/*
 * An empty MonoBehaviour with no members, so adding it changes no behavior.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LanguageInformation : MonoBehaviour
{
}
