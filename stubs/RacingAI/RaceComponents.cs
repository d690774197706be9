// Race components (RacingAI replacement): BaseCheckpoint, BaseCheckpointManager, BaseMachineLearning and BaseStartTimeCollider, bases of the game's own classes, which add and call no members on them; plain components (progress and laps come from ProRacingAI along the racing line).
using UnityEngine;

public class BaseCheckpoint : MonoBehaviour
{
}

public class BaseCheckpointManager : MonoBehaviour
{
}

public class BaseMachineLearning : MonoBehaviour
{
}

public class BaseStartTimeCollider : MonoBehaviour
{
}
