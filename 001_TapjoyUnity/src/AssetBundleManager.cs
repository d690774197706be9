using System.IO;
using UnityEngine;
using System.Collections.Generic;
public class  AssetBundleManager {
	public static Dictionary<string, WWW> bundles = new Dictionary<string, WWW>();
	public static string GetPath(string file){
		string path= Application.platform.ToString();
		// Editor platforms load the Android bundles.
		if (path.Contains("Editor")) {
			path="Android";
		}
		string url = Path.Combine(Application.streamingAssetsPath, file + "_" + path.ToLower() + ".assetbundle");
		if (Application.platform != RuntimePlatform.OSXWebPlayer && Application.platform != RuntimePlatform.WindowsWebPlayer && !url.Contains("://")) {
			url = "file://" + url;
		}
		return url;
	}
	public static WWW Get(string file) {
		// Requests are cached by name, so a second call returns the same WWW, even if it is still
		// downloading.
		if (bundles.ContainsKey(file)) return bundles[file];
		string url = GetPath(file);
		if (!Manager.Instance.Release) {
			Debug.Log("Loading " + url + " ...");
		}
		WWW bundle = new WWW(url);
		bundles[file] = bundle;
		return bundle;
	}
	public static void Unload(string file) {
		if (bundles.ContainsKey(file)) {
			// Unload(true) also destroys objects loaded from the bundle (a failed or unfinished
			// download has none), and the entry is removed so the next Get downloads it again.
			if (bundles[file].assetBundle != null) bundles[file].assetBundle.Unload(true);
			bundles[file].Dispose();
			bundles.Remove(file);
		}
	}
}
