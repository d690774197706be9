// Engine stand-in (UnityEngine): rendering, physics, audio and animation as plain state holders.
// Values set are kept; nothing is simulated or drawn. Raycast hits nothing unless a test says so.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 1, height = 1;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
	}
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public byte[] encoded = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Keeps the bytes as given and returns true for any non-empty data, without decoding or
		/// resizing; Unity decodes PNG or JPG data into pixels, resizes the texture to the image
		/// and returns false for data it cannot read.
		/// </summary>
		public bool LoadImage(byte[] data) { encoded = data ?? new byte[0]; return encoded.Length > 0; }
		/// <summary>
		/// Returns the bytes last loaded, not an encoding of the pixels; pixels set through
		/// SetPixels32 never reach it, unlike Unity, which encodes the current pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return encoded; }
		Color32[] pixels;
		public Color32[] GetPixels32() { return pixels ?? (pixels = new Color32[width * height]); }
		public void SetPixels32(Color32[] colors) { pixels = colors; }
		/// <summary>
		/// Empty body: no pixels are copied from the screen or the active render texture, unlike
		/// Unity.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public static RenderTexture active;
		public bool Create() { return true; }
	}

	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf }

	public class Shader : Object
	{
		/// <summary>
		/// Gives a new shader for any name, known or not, where Unity gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		// The blank material Resources.Load gives for art it doesn't have.
		internal Material() { }
		/// <summary>
		/// Copies only shader, colour and main texture; values set through SetFloat, SetTexture and
		/// the other setters, and the main texture offset and scale, start fresh, unlike Unity,
		/// which copies every property.
		/// </summary>
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
		public void SetColor(string property, Color c) { properties[property] = c; if (property == "_Color") color = c; }
		public Color GetColor(string property) { object v; return properties.TryGetValue(property, out v) ? (Color)v : property == "_Color" ? color : Color.white; }
		public void SetTexture(string property, Texture t) { properties[property] = t; if (property == "_MainTex") mainTexture = t; }
		public Texture GetTexture(string property) { object v; return properties.TryGetValue(property, out v) ? (Texture)v : property == "_MainTex" ? mainTexture : null; }
		public void SetFloat(string property, float f) { properties[property] = f; }
		public void SetTextureOffset(string property, Vector2 offset) { properties[property + "_ST_offset"] = offset; if (property == "_MainTex") mainTextureOffset = offset; }
		public void SetTextureScale(string property, Vector2 scale) { properties[property + "_ST_scale"] = scale; if (property == "_MainTex") mainTextureScale = scale; }
		public float GetFloat(string property) { object v; return properties.TryGetValue(property, out v) ? (float)v : 0f; }
		/// <summary>
		/// True for every name, where Unity answers from the shader's properties.
		/// </summary>
		public bool HasProperty(string property) { return true; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		// material is the first of materials, as in Unity.
		public Material[] materials = { new Material((Shader)null) };
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
		}
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		/// <summary>
		/// Only enabled and active; Unity's isVisible also needs the renderer to be in view of some
		/// camera.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public bool castShadows, receiveShadows;
		public int lightmapIndex = -1;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time; }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class MeshCollider : Collider { public Mesh sharedMesh; }
	public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; }
	public class PhysicMaterial : Object { public float dynamicFriction, staticFriction, bounciness; }

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		/// <summary>
		/// The position is ignored, so no torque results, unlike Unity, which also spins the body
		/// when the point is off the centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position) { AddForce(f); }
		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode) { AddForce(f, mode); }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			// The change goes straight into velocity at the call, where Unity applies forces at
			// the next physics step. Force mode is scaled by Time.fixedDeltaTime, so a 10 N force
			// on a 2 kg body with a 0.02 s step adds 0.1 m/s per call.
			velocity += mode == ForceMode.VelocityChange ? f : mode == ForceMode.Impulse ? f / mass : f / mass * Time.fixedDeltaTime;
		}
		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f)); }
		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
		public void AddTorque(Vector3 t, ForceMode mode) { if (!isKinematic) angularVelocity += mode == ForceMode.VelocityChange ? t : mode == ForceMode.Impulse ? t / mass : t / mass * Time.fixedDeltaTime; }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion q) { rotation = q; }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { }
		/// <summary>
		/// Sleep here means zero velocity, so a body stopped by any means counts as sleeping and
		/// WakeUp does nothing; Unity tracks sleep separately from velocity.
		/// </summary>
		public bool IsSleeping() { return velocity == Vector3.zero; }
	}

	public struct ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		// As in Unity: the object of the body the collider belongs to, else the collider's own.
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) { return origin + direction * d; }
	}

	/// <summary>No physics world: a raycast hits what a test put in Physics.hits (a hit's collider on a layer of the mask), else nothing.</summary>
	public static class Physics
	{
		public static readonly List<RaycastHit> hits = new List<RaycastHit>();
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			foreach (var h in hits)
				if (h.distance <= distance && (h.collider == null || (layerMask & (1 << h.collider.gameObject.layer)) != 0)) { hit = h; return true; }
			hit = new RaycastHit();
			return false;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, -1); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, float.PositiveInfinity, -1); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, -1); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance, -1); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, -1); }
		public static void IgnoreCollision(Collider a, Collider b) { }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) { }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Color = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth, orthographicSize = 5, aspect = 16f / 9f;
		public bool orthographic, hdr;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public static Camera main { get { var go = GameObject.FindWithTag("MainCamera"); return go == null ? null : go.GetComponent<Camera>(); } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
		/// <summary>
		/// No projection: the point is only brought into the camera's local space, where Unity
		/// gives pixel coordinates with depth; the next three methods differ from Unity in the same
		/// way.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p) { return transform.InverseTransformPoint(p); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return transform.TransformPoint(p); }
		public Vector3 WorldToViewportPoint(Vector3 p) { return transform.InverseTransformPoint(p); }
		/// <summary>
		/// The screen point is ignored: every ray starts at the camera and runs along its forward
		/// axis, unlike Unity, whose ray passes through that pixel.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(transform.position, transform.forward); }
		public void Render() { }
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1, range = 10, spotAngle = 30;
		public LightType type = LightType.Point;
	}

	public class LensFlare : Behaviour { }

	public class AudioClip : Object
	{
		public float length;
		public int samples, channels = 1, frequency = 44100;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, time, minDistance = 1, maxDistance = 500;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
		bool playing;
		public bool isPlaying { get { return playing && enabled && gameObject.activeInHierarchy; } }
		public void Play() { playing = clip != null; time = 0; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
		public static bool pause;
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationState
	{
		public static implicit operator bool(AnimationState s) { return s != null; }
		public string name;
		public float speed = 1, time, normalizedTime, weight, length = 1;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public int layer;
	}

	public class AnimationClip : Object { public float length = 1; public WrapMode wrapMode; }

	/// <summary>Keeps which clip plays; nothing is animated.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool playAutomatically = true;
		string playing;
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool isPlaying { get { return playing != null; } }
		public bool Play() { return Play(clip == null ? "default" : clip.name); }
		/// <summary>
		/// Succeeds for any name, even one with no clip added, where Unity returns false when there
		/// is no animation of that name to play.
		/// </summary>
		public bool Play(string name) { playing = name; this[name].enabled = true; this[name].time = 0; return true; }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public bool Play(PlayMode mode) { return Play(); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fade) { Play(name); }
		public void Blend(string name) { }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public bool IsPlaying(string name) { return playing == name; }
		public void Sample() { }
		public void AddClip(AnimationClip c, string name) { this[name].clip = c; }
		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1;
		public void SetBool(string name, bool v) { parameters[name] = v; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float v) { parameters[name] = v; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetInteger(string name, int v) { parameters[name] = v; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
		public void SetTrigger(string name) { parameters[name] = true; }
		/// <summary>
		/// The state name is kept as a parameter called state, so it shares storage with a
		/// parameter of that name set through the setters.
		/// </summary>
		public void Play(string state) { parameters["state"] = state; }
		public void Play(string state, int layer, float normalizedTime) { Play(state); }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true, playOnAwake = true;
		public int maxParticles = 1000;
		public float gravityModifier;
		public float emissionRate = 10, startSpeed = 5, startSize = 1, startLifetime = 5;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}
	public class MeshFilter : Component { public Mesh mesh = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }

	public class Font : Object { }
	public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }

	public class GUIStyle
	{
		public int fontSize;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		/// <summary>
		/// Copies only the font size; font and normal state start fresh, unlike Unity, which copies
		/// the whole style.
		/// </summary>
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
	}

	/// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	/// <summary>Editor gizmos: kept, never drawn.</summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public static class SystemInfo
	{
		public static string deviceModel = "PC";
		public static string deviceUniqueIdentifier = "local-device";
		public static string processorType = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "x86_64";
		public static int systemMemorySize = 8192;
		public static int graphicsMemorySize = 1024;
		public static string operatingSystem = Environment.OSVersion.ToString();
	}

	public static class QualitySettings
	{
		public static int antiAliasing, vSyncCount, pixelLightCount = 4;
		public static float shadowDistance = 150;
		static int level = 3;
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor, ambientLight;
		public static float fogDensity, fogStartDistance, fogEndDistance;
		public static Material skybox;
	}
}

namespace UnityEngine
{
	public class GUITexture : Behaviour
	{
		public Color color = Color.gray;
		public Texture texture;
		public Rect pixelInset;
		public bool HitTest(Vector3 screenPosition) { return enabled && pixelInset.Contains(screenPosition); }
	}

	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct WheelHit { public float force, forwardSlip, sidewaysSlip; public Vector3 point, normal; public Collider collider; }

	/// <summary>The ground under the wheel, groundHit, is what the vehicle stand-in (CarControl) or a test sets.</summary>
	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.1f, rpm, steerAngle, motorTorque, brakeTorque, mass = 1;
		public JointSpring suspensionSpring;
		public WheelHit? groundHit;
		public bool isGrounded { get { return groundHit.HasValue; } }
		public bool GetGroundHit(out WheelHit hit) { hit = groundHit ?? new WheelHit(); return groundHit.HasValue; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public Vector3 rndVelocity;
		public bool rndRotation;
		public float angularVelocity, rndAngularVelocity, emitterVelocityScale;
		public float minEmission, maxEmission, minSize, maxSize, minEnergy, maxEnergy;
		public Vector3 localVelocity, worldVelocity;
		public int particleCount;
		public void Emit() { particleCount++; }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity) { particleCount++; }
		public void ClearParticles() { }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
		public Vector3 force;
		public Color[] colorAnimation = new Color[5];
	}
}

namespace UnityEngine
{
	public class Projector : Behaviour
	{
		public Material material;
		public float orthographicSize = 10, nearClipPlane = 0.1f, farClipPlane = 100, fieldOfView = 60;
		public bool orthographic;
	}

	public class LightmapData { public Texture2D lightmapFar, lightmapNear; }
	public class LightProbes : Object { }
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightProbes lightProbes;
	}

	public class AssetBundle : Object
	{
		public Object Load(string name) { return Resources.Load(name); }
		public Object Load(string name, System.Type type) { return Resources.Load(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	/// <summary>Immediate-mode layout: nothing is drawn.</summary>
	public static class GUILayout
	{
		public static void BeginArea(Rect area) { }
		public static void EndArea() { }
		public static void Label(string text) { }
	}

	/// <summary>The old built-in networking: never a client here.</summary>
	public static class Network
	{
		public static bool isClient { get { return false; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		string userName { get; }
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	/// <summary>Sign-in stand-in: the local user is signed in, with the id and name of the settings
	/// GAME_USER_ID and GAME_USER_NAME.</summary>
	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser
		{
			public string id { get { return System.Environment.GetEnvironmentVariable("GAME_USER_ID") ?? "1000"; } }
			public string userName { get { return System.Environment.GetEnvironmentVariable("GAME_USER_NAME") ?? "Player"; } }
			public bool authenticated { get { return true; } }
		}
		public static readonly SocialPlatforms.ILocalUser localUser = new LocalUser();
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static System.Type GetTypeOf(object o) { return o == null ? null : o.GetType(); }
	}
}

namespace UnityEngine
{
	public class Cubemap : Texture { }
}
