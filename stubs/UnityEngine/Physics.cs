// Stand-in for the Unity engine (UnityEngine.dll): plain physics (gravity, forces, one ground plane
// at y = 0 that box colliders rest on), the camera's projection, and the media components. Written
// for this project from its callers; not Unity's code.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>The stand-in world has one collider: the ground plane y = 0.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.y >= 0 || origin.y < 0) return false;
			hit.distance = origin.y / -d.y;
			hit.point = origin + d * hit.distance;
			return true;
		}

		internal static void Step(float dt)
		{
			foreach (Component c in Engine.components.ToArray())
			{
				if (c is Rigidbody body && !body.destroyed && body.awoken && body.gameObject.activeInHierarchy) body.Step(dt);
			}
		}
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
	}

	/// <summary>A box centred on its transform; a Rigidbody with one rests on the ground at its bottom.</summary>
	public sealed class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
	}

	public sealed class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
		public bool useGravity = true;
		public bool freezeRotation;
		bool kinematic, grounded;
		Vector3 force;

		public bool isKinematic
		{
			get { return kinematic; }
			set { kinematic = value; if (value) velocity = Vector3.zero; }
		}

		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>Applied at the next physics step.</summary>
		public void AddForce(Vector3 f) { force = force + f; }

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		internal void Step(float dt)
		{
			Vector3 f = force;
			force = Vector3.zero;
			if (kinematic) return;
			velocity = velocity + (f / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			Vector3 p = transform.position + velocity * dt;
			BoxCollider box = GetComponent<BoxCollider>();
			float bottom = box != null ? box.size.y / 2 : 0;
			bool touching = p.y <= bottom;
			if (touching)
			{
				p.y = bottom;
				Vector3 impact = -velocity;
				velocity = Vector3.zero;
				transform.position = p;
				if (!grounded)
				{
					grounded = true;
					Collision collision = new Collision { relativeVelocity = impact };
					foreach (Component c in gameObject.components.ToArray()) if (c is MonoBehaviour) Engine.Send(c, "OnCollisionEnter", collision);
				}
				return;
			}
			grounded = false;
			transform.position = p;
		}
	}

	/// <summary>A perspective camera looking along its transform's +z.</summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				// Unity returns the first enabled camera tagged MainCamera; this stub returns the
				// first active, enabled camera not in a prefab, whatever its tag.
				foreach (Component c in Engine.components) if (c is Camera cam && cam.isActiveAndEnabled && !cam.gameObject.IsPrefab) return cam;
				return null;
			}
		}

		float HalfHeight { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float Aspect { get { return (float)pixelWidth / pixelHeight; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + p.x / (p.z * HalfHeight * Aspect) / 2, 0.5f + p.y / (p.z * HalfHeight) / 2, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 p = new Vector3((position.x - 0.5f) * 2 * position.z * HalfHeight * Aspect, (position.y - 0.5f) * 2 * position.z * HalfHeight, position.z);
			return transform.position + transform.rotation * p;
		}
	}

	public sealed class Animation : Behaviour
	{
		string playing;
		/// <summary>
		/// Unity blends the animation in over time and IsPlaying turns false when a clip ends; here
		/// the name is only stored, so IsPlaying holds for the last name passed until another is.
		/// </summary>
		public void CrossFade(string animation) { playing = animation; }
		public bool IsPlaying(string animation) { return playing == animation; }
	}

	public sealed class AudioClip : Object
	{
		/// <summary>A blank clip of the given length.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// Unity builds a clip with the given samples, channels and frequency; this stub
			// ignores all but the name.
			return new AudioClip { name = name };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public enum TextureFormat { RGB24, RGBA32 }

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public IntPtr nativeTexture { get; private set; }

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
		{
			return new Texture2D(width, height) { nativeTexture = nativeTex };
		}

		public void UpdateExternalTexture(IntPtr nativeTex) { nativeTexture = nativeTex; }
	}

	public sealed class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
	}

	public abstract class PropertyAttribute : Attribute { }
}
