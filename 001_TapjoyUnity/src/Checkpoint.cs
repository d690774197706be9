/*
 * Concrete subclass that adds nothing to the inherited BaseCheckpoint.
 */
using UnityEngine;
public class Checkpoint : BaseCheckpoint
{
}
