// Stand-in for Unity's built-in components and assets: sound, animation, rendering and particles
// keep only their state and timing; nothing is heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float volume = 1;
		float playedAt = -1;

		public bool isPlaying { get { return playedAt >= 0 && clip != null && (loop || Time.time - playedAt < clip.length); } }
		public void Play() { playedAt = Time.time; }
		public void Stop() { playedAt = -1; }
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		// The default clip; playing another clip leaves it as it is.
		public AnimationClip clip;
		public WrapMode wrapMode;
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

		// The clip last started, which the start prints. Clips are not timed, so it plays until the next.
		public string playing { get; private set; }

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
		public AnimationClip GetClip(string name) { return clips.GetValueOrDefault(name); }
		public bool IsPlaying(string name) { return name == playing; }

		public bool Play(string animation)
		{
			AnimationClip c = GetClip(animation);
			if (c == null) Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
			else playing = animation;
			return c != null;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class Camera : Behaviour
	{
		// The camera whose object is tagged MainCamera.
		public static Camera main { get { return GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>(); } }
	}

	public class Mesh : Object
	{
		Vector3[] points = new Vector3[0];
		internal MeshFilter owner;

		public Vector3[] vertices { get { return (Vector3[])points.Clone(); } set { points = (Vector3[])value.Clone(); } }

		// Nothing draws here, so there are no normals to keep.
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		Mesh shared;

		// As in Unity, each filter gets its own copy of the mesh it was given once it reads it.
		public Mesh mesh
		{
			get
			{
				if (shared != null && shared.owner != this)
					shared = new Mesh { name = shared.name, vertices = shared.vertices, owner = this };
				return shared;
			}
			set { shared = value; }
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 5;
		public bool enableEmission = true;
		float playedAt = -1;

		// Alive for its duration once it plays.
		public bool IsAlive(bool withChildren)
		{
			if (playedAt >= 0 && Time.time - playedAt < duration) return true;
			if (withChildren)
				foreach (Transform child in transform.children)
					if (child.particleSystem != null && child.particleSystem.IsAlive(true)) return true;
			return false;
		}

		public void Play(bool withChildren)
		{
			playedAt = Time.time;
			if (withChildren)
				foreach (Transform child in transform.children)
					if (child.particleSystem != null) child.particleSystem.Play(true);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class GUIStyle { }
}
