/*
 * Concrete subclass that adds nothing to the inherited BaseRacingLine.
 */
using UnityEngine;
public class RacingLine : BaseRacingLine
{
}
