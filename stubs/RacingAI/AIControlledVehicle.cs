// AI-controlled vehicle (RacingAI replacement): the marker interface of a car driven by a ProRacingAI; the game calls nothing through it.
public interface AIControlledVehicle
{
}
