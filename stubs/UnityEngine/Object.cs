// Stand-in for the Unity engine (not Unity's code): objects, components and coroutines,
// only the members XViewKit calls. The host runs frames with MonoBehaviour.RunFrame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public class Object {
		public string name;
		static List<KeyValuePair<Object,float>> delayed = new List<KeyValuePair<Object,float>>();

		/// <summary>
		/// With no delay it removes the object and its children at once; Unity waits until the end
		/// of the frame.
		/// </summary>
		public static void Destroy(Object obj,float t = 0) {
			if(t > 0) {
				delayed.Add(new KeyValuePair<Object,float>(obj,Time.realtimeSinceStartup + t));
			} else if(obj is GameObject) {
				GameObject go = (GameObject)obj;
				GameObject.scene.Remove(go);
				foreach(GameObject child in GameObject.scene.ToArray()) {
					if(child.transform.parent == go.transform) Destroy(child);
				}
			} else if(obj is Component) {
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}

		public static Object Instantiate(Object original) {
			// Copies only the name, with (Clone) added, and the layer; Unity clones components and
			// children too.
			return new GameObject(original.name + "(Clone)") { layer = ((GameObject)original).layer };
		}

		internal static int RunDelayed() {
			foreach(KeyValuePair<Object,float> d in delayed.ToArray()) {
				if(d.Value <= Time.realtimeSinceStartup) {
					delayed.Remove(d);
					Destroy(d.Key);
				}
			}
			return delayed.Count;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public int layer;
		public bool activeSelf { get; private set; }

		public GameObject(string name) : this(name,true) {}

		internal GameObject(string name,bool inScene) {
			this.name = name;
			activeSelf = true;
			transform = AddComponent<Transform>();
			if(inScene) scene.Add(this);
		}

		public static GameObject Find(string name) {
			// Tests only the object's own flag; Unity also skips children of inactive parents.
			return scene.Find(go => go.name == name && go.activeSelf);
		}

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			MethodInfo awake = typeof(T).GetMethod("Awake",BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,Type.EmptyTypes);
			if(awake != null) awake.Invoke(c,null);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components) {
				if(c is T) return (T)c;
			}
			return null;
		}

		public void SendMessage(string methodName,object value) {
			bool received = false;
			foreach(Component c in components.ToArray()) {
				MethodInfo m = c.GetType().GetMethod(methodName);
				if(m != null) {
					m.Invoke(c,new object[] { value });
					received = true;
				}
			}
			if(!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Transform parent;
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Camera : Behaviour {
		public int cullingMask = -1;
	}

	public class MonoBehaviour : Behaviour {
		static List<Coroutine> running = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine(routine);
			if(c.Step()) running.Add(c);
			return c;
		}

		/// <summary>Runs one frame of about 10 ms: resumes the coroutines whose wait is over and
		/// the delayed Destroy calls that are due. Returns true while anything still waits.</summary>
		public static bool RunFrame() {
			// No Update method is called here, unlike Unity's frame loop.
			Thread.Sleep(10);
			foreach(Coroutine c in running.ToArray()) {
				if(c.IsReady() && !c.Step()) running.Remove(c);
			}
			return Object.RunDelayed() + running.Count > 0;
		}
	}

	public class Coroutine {
		IEnumerator routine;
		internal bool done;

		internal Coroutine(IEnumerator routine) { this.routine = routine; }

		internal bool Step() {
			done = !routine.MoveNext();
			return !done;
		}

		internal bool IsReady() {
			object w = routine.Current;
			if(w is WWW) return ((WWW)w).isDone;
			if(w is WaitForSeconds) return ((WaitForSeconds)w).until <= Time.realtimeSinceStartup;
			if(w is Coroutine) return ((Coroutine)w).done;
			return true;
		}
	}

	public class WaitForSeconds {
		internal float until;
		public WaitForSeconds(float seconds) { until = Time.realtimeSinceStartup + seconds; }
	}
}
