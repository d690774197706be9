/// <summary>
/// A car's number plate as the network sends it.
/// </summary>
public class PlateData
{
}
