using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Task phase: download sets Downloading when it starts and Done when the request ends, and Update
/// resets a retried task to None before queueing it again.
/// </summary>
public enum DownloadTaskState
{
	None,
	Pending,
	Downloading,
	Done
}

public class DownloadManager : MonoBehaviour {
	/// <summary>
	/// Update compares this with downloading.Count, so it caps how many download coroutines run at
	/// the same time.
	/// </summary>
	public static int MaxDownload = 5;
	public static DownloadManager instance = null;	 	
	public static float DownloadSize 	= 0;
	/// <summary>
	/// Estimated texture memory at 4 bytes per pixel; a 512x256 texture adds 524288.
	/// </summary>
	public static float TextureSize 	= 0;
	public static List<DownloadTask> succeed 		= new List<DownloadTask>();
	public static List<DownloadTask> retry 			= new List<DownloadTask>();
	public static List<DownloadTask> faild 			= new List<DownloadTask>();
	public static List<DownloadTask> toDownload 	= new List<DownloadTask>();
	public static List<DownloadTask> downloading 	= new List<DownloadTask>();	
	
	/// <summary>
	/// Runs on first use of any static member: it reuses a scene instance or, only in play mode,
	/// creates one, so outside play mode instance can stay null.
	/// </summary>
	static DownloadManager()
	{
		instance = FindObjectOfType(typeof(DownloadManager)) as DownloadManager;
		if(instance == null && Application.isPlaying)
        {            
            instance = new GameObject("DownloadManager").AddComponent<DownloadManager>();
        }

        if(instance != null)
		{
            instance.Init();
		}
	}
	
	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}
	
	protected void OnDestroy()
	{
	}
	
	protected void OnApplicationQuit()
	{
		Destroy(gameObject);
	}

    public void Init()
    {

    }

	public static DownloadTask Download(string url, object userData, Action<DownloadTask> onDone)
	{		
		 // In every branch that finds an existing task, this call's userData is dropped; a
		 // finished URL still runs the new onDone at once, with the old task.
		 DownloadTask d = succeed.Find(x => x.url == url);
		if (d != null)
		{			
			if (onDone != null) { onDone(d); }
			return d;
		}
		
		// A URL that is running, queued, retrying or failed returns the existing task and does not
		// attach the new onDone.
		d = downloading.Find(x => x.url == url);
		if (d != null)
		{			
			Debug.LogError("please wait already downloading...");
			return d;
		}
		
		d = toDownload.Find(x => x.url == url);
		if (d != null)
		{			
			Debug.LogError("please wait, will download this...");
			return d;
		}

		d = retry.Find(x => x.url == url);
		if (d != null)
		{
			Debug.LogError("will try download automaticly");
			return d;
		}
		
		d = faild.Find(x => x.url == url);
		if (d != null)
		{
			Debug.LogError("can not download this " + url);
			return d;
		}
		
		d = new DownloadTask();
		d.url = url;
		d.userData = userData;
		d.onDone = onDone;

        toDownload.Add(d);
        return d;		
	}

	/// <summary>
	/// Same lookup for a task the caller built, except that a finished URL clears the existing
	/// task's error and runs that task's own onDone rather than d's.
	/// </summary>
	public static DownloadTask Download(DownloadTask d)
	{		
		DownloadTask existing = succeed.Find(x => x.url == d.url);
		if (existing != null)
		{
			Debug.LogError("donload already done");
			existing.error = string.Empty;
			if (existing.onDone != null) { existing.onDone(existing); }
			return existing;
		}
		
		existing = downloading.Find(x => x.url == d.url);
		if (existing != null)
		{
			Debug.LogError("please wait already downloading...");
			return existing;
		}
		
		existing = toDownload.Find(x => x.url == d.url);
		if (existing != null)
		{
			Debug.LogError("please wait, will download this...");
			return existing;
		}

		existing = retry.Find(x => x.url == d.url);
		if (existing != null)
		{
			Debug.LogError("will try download automaticly");
	
			return existing;
		}
		
		existing = faild.Find(x => x.url == d.url);
		if (existing != null)
		{
			Debug.LogError("can not download this");
			return existing;
		}
		
        toDownload.Add(d);
		
		return d;
	}

    /// <summary>
    /// Like the overload above, but a finished URL passes the existing task to d's callback and
    /// returns d, which is never queued.
    /// </summary>
    public static DownloadTask MyDownload(DownloadTask d)
    {
        DownloadTask existing = succeed.Find(x => x.url == d.url);
        if (existing != null)
        {
            Debug.LogError("donload already done");
            d.error = string.Empty;
            if (d.onDone != null) { d.onDone(existing); }
            return d;
        }

        existing = downloading.Find(x => x.url == d.url);
        if (existing != null)
        {
            Debug.LogError("please wait already downloading...");
            return existing;
        }

        existing = toDownload.Find(x => x.url == d.url);
        if (existing != null)
        {
            Debug.LogError("please wait, will download this...");
            return existing;
        }

        existing = retry.Find(x => x.url == d.url);
        if (existing != null)
        {
            Debug.LogError("will try download automaticly");

            return existing;
        }

        existing = faild.Find(x => x.url == d.url);
        if (existing != null)
        {
            Debug.LogError("can not download this");
            return existing;
        }

        toDownload.Add(d);

        return d;
    }
	
	public void SetHighstPriority(string url)
	{
		
	}
		
	private IEnumerator download(DownloadTask d)
	{
        downloading.Add(d);
        d.state = DownloadTaskState.Downloading;
        toDownload.Remove(d);

		WWW www = new WWW(d.url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{            
			d.text = www.text;
            d.error = string.Empty;
            d.texture = www.texture;
			DownloadSize+=www.bytesDownloaded;
			if (www.texture != null) {
				TextureSize += www.texture.width * www.texture.height * 4;
			}
		}
		else 
		{			
			// Update compares failsCount with 3 to choose between another attempt and faild.
			d.failsCount++;
			d.text = string.Empty;
            d.error = www.error;           
		}

        d.state = DownloadTaskState.Done;

        downloading.Remove(d);
        
		// onDone runs after every attempt, whether it succeeded or failed; callers tell the two
		// apart by whether error is empty.
		if (string.IsNullOrEmpty(www.error))
		{
            succeed.Add(d);
            if (d.onDone != null) { d.onDone(d); }		
		}
		else
		{
			Debug.LogError("download fail " + d.url + " error => " + d.error +" failsCount "+d.failsCount);
            retry.Add(d);

            if (d.onDone != null) d.onDone(d);		
		}
	}
	
	
	void Update()
	{
		if (toDownload.Count > 0 && downloading.Count < MaxDownload) 
		{
			StartCoroutine(download(toDownload[0]));
		}
		else if (retry.Count > 0 && downloading.Count < MaxDownload) 
		{
			DownloadTask d = retry[0];
			retry.Remove(d);
			// The first and second failures requeue the task and the third moves it to faild, so
			// each URL gets three attempts.
			if (d.failsCount < 3) 
			{
				d.error = string.Empty;
				d.state = DownloadTaskState.None;
				toDownload.Add(d);
			} 
			else 
			{
				faild.Add(d);
			}
		}
	}
}
