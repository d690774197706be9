/*
 * Concrete subclass that adds nothing to the inherited BaseMachineLearning.
 */
using UnityEngine;
public class MachineLearning : BaseMachineLearning
{
}
