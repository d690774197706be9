// Engine stand-in (UnityEngine): MonoBehaviour with its lifecycle messages, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public bool useGUILayout = true;

		internal override Component CloneComponent()
		{
			var c = (MonoBehaviour)base.CloneComponent();
			c.awoken = c.started = false;
			return c;
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
				EngineLoop.behaviours.Add(this);
			}
			if (enabled && !destroyed && owner.activeInHierarchy) Call("OnEnable");
		}

		// Calls a method by name on this behaviour, as the engine's messages do.
		// Stands for "no argument given", which only methods without parameters take.
		internal static readonly object NoArg = new object();

		internal bool Call(string methodName) { return Call(methodName, NoArg); }

		internal bool Call(string methodName, object value)
		{
			// With an argument, a method taking it wins over one without parameters.
			return Call(methodName, value, value != NoArg) || (value != NoArg && Call(methodName, value, false));
		}

		bool Call(string methodName, object value, bool withArgument)
		{
			for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName) continue;
					var ps = m.GetParameters();
					object[] args;
					if (!withArgument) { if (ps.Length != 0) continue; args = new object[0]; }
					else if (ps.Length != 1) continue;
					else if (value != null) { if (!ps[0].ParameterType.IsInstanceOfType(value)) continue; args = new[] { value }; }
					else args = new[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
					object result;
					try { result = m.Invoke(this, args); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
					if (result is IEnumerator) StartCoroutine((IEnumerator)result);
					return true;
				}
			}
			return false;
		}

		public void Invoke(string methodName, float time) { EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, due = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, due = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.target == this); }
		public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.target == this && i.method == methodName); }
		public bool IsInvoking(string methodName) { return EngineLoop.invokes.Exists(i => i.target == this && i.method == methodName); }
		public bool IsInvoking() { return EngineLoop.invokes.Exists(i => i.target == this); }

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				// Among methods of that name, the coroutine (an IEnumerator of no or one parameter).
				var m = Array.Find(t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly),
					x => x.Name == methodName && typeof(IEnumerator).IsAssignableFrom(x.ReturnType) && x.GetParameters().Length <= 1);
				if (m == null) continue;
				var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
				return EngineLoop.StartCoroutine(this, routine, methodName);
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.routines.Count > 0 && c.routines.ToArray()[c.routines.Count - 1] == routine); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal object waitingOn;
		internal int lastFrame = -1;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool finished;
		public bool isDone { get { return finished; } }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, jumping when the operation is marked
		/// finished; Unity reports values in between while the operation runs.
		/// </summary>
		public float progress { get { return finished ? 1f : 0f; } }
		public bool allowSceneActivation = true;
		public int priority;
	}
}
