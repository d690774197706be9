/*
 * Concrete subclass that adds nothing to the inherited BaseStartTimeCollider.
 */
using UnityEngine;
public class StartTimeCollider : BaseStartTimeCollider
{
}
