/*
 * Holds one download's request, its result texture or text, its error, its failure count and its
 * completion callback.
 */
using UnityEngine;
using System;

public class DownloadTask
{
	public DownloadTaskState state;
	
	public string id;
	public string url;
	
	public object userData;
	
	public Texture2D texture;
	public string text;
	
	public string error;
	public int failsCount;
	
	public Action< DownloadTask > onDone;
}
