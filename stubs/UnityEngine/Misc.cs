// Stand-in of the Unity engine (the rest): inspector attributes, and plain holders of what the game
// sets and reads on Animator, AudioSource/AudioClip, Camera, Renderer, Sprite, the 2D physics types
// (a Rigidbody2D only turns by its angular velocity, slowed by a fixed drag) and StateMachineBehaviour.
// Nothing is drawn or played here.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public class ScriptableObject : Object { }

	public sealed class Sprite : Object { }

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour {
		bool playing;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public struct AnimatorStateInfo { }

	public sealed class Animator : Behaviour {
		[NonSerialized] readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public void Play(string stateName, int layer, float normalizedTime) { }   // no animation runs here
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { float v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject {
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public sealed class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 1f;
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		// orthographic: the screen's height spans twice orthographicSize around the camera's position
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float unit = 2f * orthographicSize / Screen.height;
			Vector3 p = transform.position;
			return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, position.z);
		}
	}

	public class Renderer : Component {
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer {
		public bool flipX { get; set; }
	}

	public class Collider2D : Behaviour { }

	public class Collision2D {
		public Collider2D collider { get; }
	}

	public sealed class Rigidbody2D : Component {
		const float angularDrag = 1f;   // per second
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

		public float angularVelocity { get; set; }   // degrees per second
		public Vector2 centerOfMass { get; set; }

		public Rigidbody2D() { bodies.Add(this); }

		public void AddTorque(float torque) { angularVelocity += torque; }

		// once a frame, before Update: the body turns about z and slows down
		internal static void StepAll(float deltaTime) {
			foreach (Rigidbody2D body in bodies.ToArray()) {
				if (body.destroyed) { bodies.Remove(body); continue; }
				if (body.angularVelocity == 0f || !body.gameObject.activeInHierarchy) continue;
				Vector3 e = body.transform.localEulerAngles;
				body.transform.localEulerAngles = new Vector3(e.x, e.y, e.z + body.angularVelocity * deltaTime);
				body.angularVelocity *= Math.Max(0f, 1f - angularDrag * deltaTime);
			}
		}
	}
}
