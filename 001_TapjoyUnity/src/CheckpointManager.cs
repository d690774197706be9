/*
 * Concrete subclass that adds nothing to the inherited BaseCheckpointManager.
 */
using UnityEngine;
public class CheckpointManager : BaseCheckpointManager
{
}
