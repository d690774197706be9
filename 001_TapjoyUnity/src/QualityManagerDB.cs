/*
 * Maps a device description string to a quality value and holds one entry. Any model not matching
 * a key exactly, letter case included, gives -1.
 */
using System.Collections.Generic;

public class QualityManagerDB
{
	private Dictionary<string, int> devicesQuality = new Dictionary<string, int>( 1000 );

	public QualityManagerDB()
	{
		devicesQuality["Intel(R) Core(TM) i7-3960X CPU @ 3.30GHz (16301 MB)"] = 100;		
	}

	public int GetDeviceQuality( string model )
	{
		int qualityValue;
		if( devicesQuality.TryGetValue( model, out qualityValue ) )
		{
			return qualityValue;
		}

		return -1;
	}
}
