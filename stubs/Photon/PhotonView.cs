// Photon stand-in (PUN 1.x): networked views. The views of this process sharing an id stand for the copies on every client: RPCs run on all of them, streams go from the owner's to the others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonMessageInfo { }

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

// Values written by the owner's OnPhotonSerializeView, read back in the same order by the copies.
public class PhotonStream
{
	readonly bool writing;
	readonly List<object> data;
	int next;

	internal PhotonStream(bool writing, List<object> data) { this.writing = writing; this.data = data; }

	public bool isWriting { get { return writing; } }
	public int Count { get { return data.Count; } }

	public void Serialize<T>(ref T value)
	{
		if (writing) data.Add(value);
		else if (next < data.Count) value = (T)data[next++];
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	const float SerializeInterval = 0.1f;
	internal static float nextSerialize;

	public int viewID;
	public int group;
	internal PhotonPlayer ownerPlayer;
	// The client whose copy this is: another player's (PhotonCloud.Copy), or null for this client's own.
	internal PhotonPlayer client;
	// The Resources path the object was instantiated from over the network.
	internal string prefabName;
	int levelPrefix = -1;

	// Objects instantiated over the network belong to their creator; scene objects to the master client.
	public PhotonPlayer owner { get { return ownerPlayer ?? PhotonNetwork.masterClient; } }
	public bool isMine { get { return client != null ? owner == client : ownerPlayer != null ? ownerPlayer == PhotonNetwork.player : !PhotonNetwork.inRoom || PhotonNetwork.isMasterClient; } }
	public int prefix { get { return levelPrefix >= 0 ? levelPrefix : PhotonNetwork.currentLevelPrefix; } set { levelPrefix = value; } }

	// This view and every other view of this process with the same id.
	IEnumerable<PhotonView> Copies()
	{
		yield return this;
		if (viewID == 0) yield break;
		foreach (PhotonView v in FindObjectsOfType(typeof(PhotonView)))
			if (v != this && v.viewID == viewID) yield return v;
	}

	// This process stands for every client: the RPC runs on the copies here, for Others on those of the other clients only.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (parameters == null) parameters = new object[0];
		if (!Execute(methodName, parameters, false))
		{
			Debug.LogError("PhotonView " + viewID + " (" + name + ") has no [PunRPC] method '" + methodName + "' for " + parameters.Length + " argument(s).");
			return;
		}
		foreach (var view in Copies().ToArray())
			if (view != null && (target == PhotonTargets.All || view.client != client)) view.Execute(methodName, parameters, true);
	}

	// Runs the method on this view's components (or only tells whether one has it).
	bool Execute(string methodName, object[] parameters, bool run)
	{
		bool found = false;
		foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			var m = FindMethod(mb.GetType(), methodName, ps => Fits(ps, parameters, out _));
			if (m == null) continue;
			found = true;
			if (!run) continue;
			object[] args;
			Fits(m.GetParameters(), parameters, out args);
			object result;
			try { result = m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); continue; }
			if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
		}
		return found;
	}

	// The arguments match the parameters, with a PhotonMessageInfo appended when the last one wants it.
	static bool Fits(ParameterInfo[] ps, object[] parameters, out object[] args)
	{
		args = parameters;
		if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
			args = parameters.Concat(new object[] { new PhotonMessageInfo() }).ToArray();
		if (ps.Length != args.Length) return false;
		for (int i = 0; i < ps.Length; i++)
		{
			Type t = ps[i].ParameterType;
			if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}

	static MethodInfo FindMethod(Type type, string name, Func<ParameterInfo[], bool> fits)
	{
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && fits(m.GetParameters())) return m;
		return null;
	}

	// Ten times a second, among the views of this process sharing an id, the first one owned here writes its stream and the other copies read it.
	internal static void SerializeViews()
	{
		if (Time.realtimeSinceStartup < nextSerialize) return;
		nextSerialize = Time.realtimeSinceStartup + SerializeInterval;
		foreach (var copies in ((PhotonView[])FindObjectsOfType(typeof(PhotonView))).Where(v => v.viewID != 0).GroupBy(v => v.viewID))
		{
			var writer = copies.OrderBy(v => v.GetInstanceID()).FirstOrDefault(v => v.isMine);
			if (writer == null) continue;
			var data = new List<object>();
			writer.Serialize(new PhotonStream(true, data));
			if (data.Count == 0) continue;
			foreach (var copy in copies)
				if (copy != writer && copy != null) copy.Serialize(new PhotonStream(false, data));
		}
	}

	void Serialize(PhotonStream stream)
	{
		foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (!mb.enabled) continue;
			for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethod("OnPhotonSerializeView", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
				if (m == null) continue;
				try { m.Invoke(mb, new object[] { stream, new PhotonMessageInfo() }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				break;
			}
		}
	}
}
