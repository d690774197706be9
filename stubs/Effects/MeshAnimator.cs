// Baked mesh animation stand-in (MeshAnimator): holds the name of the animation last played; nothing is animated.
using UnityEngine;

public class MeshAnimator : MonoBehaviour
{
	public string currentAnimation;

	public void Play(string animationName) { currentAnimation = animationName; }
}
