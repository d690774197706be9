using UnityEngine;

/// <summary>
/// The device's quality score from QualityManagerDB, looked up once by its processor and memory;
/// -1 for a device the table does not know.
/// </summary>
public class QualityManager
{
	static int deviceQuality;
	static bool looked;

	public static int DeviceQuality
	{
		get
		{
			if (!looked)
			{
				deviceQuality = new QualityManagerDB().GetDeviceQuality(SystemInfo.processorType + " (" + SystemInfo.systemMemorySize + " MB)");
				looked = true;
			}
			return deviceQuality;
		}
	}
}
