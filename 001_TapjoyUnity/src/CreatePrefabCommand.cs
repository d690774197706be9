using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CreatePrefabCommand : Command
{
	// file names
	public string[] create;				// !!!!! if this is changed don't forget to change the  unity commandsPool menu for undo.
	// variables
	List<string> createdObjects = new List<string>();
	public GameObject createdGameObject;
	
	public bool disableOldCameras = false;
	[HideInInspector] public List<Camera> currentSceneActiveCamera = new List<Camera>();
	[HideInInspector] public List<UICamera> currentSceneActiveUICamera = new List<UICamera>();
	public bool clearPool;
	
	public List<CreatePrefabCommand> dependsOn = new List<CreatePrefabCommand>();
	public List<CreatePrefabCommand> dependingMe = new List<CreatePrefabCommand>();

	void Start () 
	{
		
	}

	
	// function to destroy the command 
	public override void Stop ()
	{
		// delete the previously created objects 
		for ( int i = 0 ; i< createdObjects.Count ; ++i)
		{
			GameObject go =  GameObject.Find(createdObjects[i]);
			if (go!= null)
			{
				GameObject.Destroy(go);
			}
		}
		
		if (disableOldCameras)
		{
			foreach (Camera c in currentSceneActiveCamera)
			{
				if (c)
					c.enabled = true;
			}
			currentSceneActiveCamera.Clear();
			foreach (UICamera c in currentSceneActiveUICamera)
			{
				if (c)
					c.enabled = true;
			}
			currentSceneActiveUICamera.Clear();
		}
		
		// Only the first dependency is released; the parent command is stopped once the last
		// command that depends on it has gone.
		if (dependsOn.Count>0)
		{
			CreatePrefabCommand c = dependsOn[0];
			c.dependingMe.Remove(this);
			dependsOn.Remove(c);
			if (c.dependingMe.Count == 0)
				c.Stop();
		}
	}
	
	// function to do the command.
	public override void Do ()
	{
		if (clearPool)
			manager.ClearPool(addToPoolProperty.poolName, false);
		
		// The camera list must be captured before the new prefabs are instantiated, or the new
		// screen's own cameras would be collected and switched off as well.
		if (disableOldCameras)
			calculateOldCameras();
		
		base.Do ();
		
		// Only commands with a pool name take part in pool bookkeeping; without one the prefabs
		// are still created but nothing is registered for undo.
		if (!string.IsNullOrEmpty(addToPoolProperty.poolName))
		{
			CommandsPool pool = manager.GetPool(addToPoolProperty.poolName);
			if (pool!= null)
			{
				pool.ProcessDo(this);
			}
			else
			{
				Debug.LogError(" Pool " + addToPoolProperty.poolName + " is not found in manager");
			}
	
		}
		
		// create the environment 
		for ( int i = 0 ; i< create.Length ; ++i)
		{
			// The prefab path is recorded even when loading fails, so Stop and UnDo later look up
			// that name and simply find nothing.
			GameObject go =  GameObject.Find(create[i]);
			createdObjects.Add(create[i]);
			
			GameObject prefab = Resources.Load(create[i], typeof(GameObject)) as GameObject;
			if (prefab != null) 
			{
				GameObject t = (GameObject)Instantiate(prefab);
				// The instance is renamed to its resource path because Stop and UnDo find it again
				// by name with GameObject.Find; if two objects share that name, only one of them
				// is destroyed.
				t.name = create[i];
				// With several prefabs this keeps only the last one that was instantiated, and
				// that is the object the static Do helper returns.
				createdGameObject = t;
			}else
			{
				Debug.LogError("can not find prefab : " + create[i] + " in resources folder");
			}
		}
		
		CommandsPool p =  manager.GetPool(addToPoolProperty.poolName);
		
		if (p!= null)
		{
			p.RegisterUndo("");
		}
		
		if (disableOldCameras)
		{
			foreach (Camera c in currentSceneActiveCamera)
			{
				if (c!=null)
					c.enabled = false;
				else
					Debug.LogError("camera is null");
			}
			foreach (UICamera c in currentSceneActiveUICamera)
			{
				if (c!= null)
					c.enabled = false;
				else
					Debug.LogError("uicamera is null");
			}
		}
		OnDone();
	}
	
	// function to undo the command 
	public override void UnDo ()
	{
		// This guard stops a second undo from destroying objects, popping the pool and re-enabling
		// cameras a second time.
		if (state == CommandState.UnDo)
			return;
		
		base.UnDo ();
		
		if (!string.IsNullOrEmpty(addToPoolProperty.poolName))
		{
			CommandsPool pool = manager.GetPool(addToPoolProperty.poolName);
			if (pool!= null)
			{
				pool.ProcessUnDo(this);
			}
			else
			{
				Debug.LogError(" Pool " + addToPoolProperty.poolName + " is not found in manager");
			}
	
		}
		
		// delete the previously created objects 
		for ( int i = 0 ; i< createdObjects.Count ; ++i)
		{
			GameObject go =  GameObject.Find(createdObjects[i]);
			if (go!= null)
			{
				// DestroyImmediate removes the object within this call, before the pool undoes the
				// previous command, so a re-created prefab with the same name cannot be found and
				// destroyed by mistake.
				GameObject.DestroyImmediate(go,true);
			}		
		}
		
		CommandsPool pool1 =  manager.GetPool(addToPoolProperty.poolName);
		if (pool1!=null)
		{
			pool1.PopLastUndo();
			pool1.Undo("");
		}
		
		if (disableOldCameras)
		{
			foreach (Camera c in currentSceneActiveCamera)
			{
				if (c)
					c.enabled = true;
			}
			currentSceneActiveCamera.Clear();
			foreach (UICamera c in currentSceneActiveUICamera)
			{
				if (c)
					c.enabled = true;
			}
			currentSceneActiveUICamera.Clear();
		}
		OnUndoDone();
	}	
	public override void OnDone ()
	{
		base.OnDone ();
	}
	public override void OnUndoDone ()
	{
		base.OnUndoDone ();
	}
	// make the command as a 3rd person command in addToPool to register it in the pool.
	public override Command Clone()
	{
		// get the commands root for creating new command there
		CommandsRoot cr = GameObject.FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		
		//check if commandsRoot is created 
		if (cr == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			cr = go.AddComponent<CommandsRoot>();
		}
		
		// add a new object for this command
		GameObject goo = new GameObject();
		goo.name = "commandClone";
		goo.transform.parent = cr.transform;
		
		// copy all variables to the new command 
		CreatePrefabCommand ret = goo.AddComponent<CreatePrefabCommand>();
		
		ret.CloneBaseFrom(this);
		ret.addToPoolProperty.poolName = addToPoolProperty.poolName;
		ret.addToPoolProperty.addType = addToPoolProperty.addType;
		ret.addToPoolProperty.dependsOn = addToPoolProperty.dependsOn;
		//override default clone

		ret.create = create;
		// These lists are shared with the clone rather than copied, so clearing or filling them on
		// either command affects both.
		ret.createdObjects = createdObjects;
		// bool in case we need to disable old cameras
		ret.disableOldCameras = disableOldCameras;
		ret.currentSceneActiveCamera = currentSceneActiveCamera;
		ret.currentSceneActiveUICamera = currentSceneActiveUICamera;
		
		//shared variables
		ret.dependsOn = dependsOn;
		ret.dependingMe = dependingMe;
		
		return ret;
	}
	
	void calculateOldCameras()
	{
		Camera[] sceneCameras = GameObject.FindObjectsOfType(typeof(Camera)) as Camera[];
		currentSceneActiveCamera.Clear();
		foreach (Camera c in sceneCameras)
		{
			// Cameras that clear to a skybox or a colour are skipped and stay enabled; only
			// cameras that draw on top of others (depth-only or no clear) are collected.
			if ((c.clearFlags == CameraClearFlags.Skybox) || (c.clearFlags == CameraClearFlags.Color))
				continue;
			if (c.enabled)
				currentSceneActiveCamera.Add(c);
		}
		
		currentSceneActiveUICamera.Clear();
		UICamera[] sceneUICameras = GameObject.FindObjectsOfType(typeof(UICamera)) as UICamera[];
		foreach (UICamera c in sceneUICameras)
		{
			if (c.enabled)
				currentSceneActiveUICamera.Add(c);
		}
	}
	
	// helper function for creating the do command 
	public static GameObject Do(string[] prefabs , AddToPoolProperty.AddType addType , string poolName, string dependsOn ="")
	{
		// get the commands root for creating new command there
		CommandsRoot cr = GameObject.FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		
		//check if commandsRoot is created 
		if (cr == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			cr = go.AddComponent<CommandsRoot>();
		}
		
		// add a new object for this command
		GameObject goo = new GameObject();
		goo.name = "commandClone";
		goo.transform.parent = cr.transform;
		
		// copy all variables to the new command 
		CreatePrefabCommand cmd = goo.AddComponent<CreatePrefabCommand>();
		cmd.create = prefabs;
		cmd.addToPoolProperty.poolName = poolName;
		cmd.addToPoolProperty.addType = addType;
		cmd.addToPoolProperty.dependsOn = dependsOn;
		// Do runs at once, so the prefabs exist by the time this helper returns.
		cmd.Do();
		
		
		return cmd.createdGameObject;
	}
}
