// Replacement for the HOTween tween library, which no registry serves: written from the scripts'
// calls. It tweens public fields and properties by name on the engine's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only the ease types the scripts use; HOTween's enum has many more, such as EaseInQuad.
	/// </summary>
	public enum EaseType { Linear, EaseInBack, EaseInOutBack, EaseInCirc, EaseOutSine, EaseInExpo, EaseInOutElastic, EaseInOutBounce }

	public class TweenEvent
	{
		public object[] parms;
	}

	interface IPlayable
	{
		// True once it has ended.
		bool Step();
	}

	public static class HOTween
	{
		static List<IPlayable> running = new List<IPlayable>();
		static GameObject driver;

		// The tween plays at once.
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tween = new Tweener(target, duration, parms);
			Play(tween);
			return tween;
		}

		internal static void Play(IPlayable playable)
		{
			if (!driver) driver = new GameObject("HOTween").AddComponent<HOTweenComponent>().gameObject;
			running.Add(playable);
		}

		internal static void Stop(IPlayable playable) { running.Remove(playable); }

		internal static void Update()
		{
			foreach (IPlayable playable in running.ToArray())
				if (playable.Step()) running.Remove(playable);
		}
	}

	// Steps the tweens once a frame.
	class HOTweenComponent : MonoBehaviour
	{
		void Update() { HOTween.Update(); }
	}

	public class TweenParms
	{
		internal List<(string name, object value, bool relative)> props = new List<(string, object, bool)>();
		internal EaseType ease = EaseType.Linear;
		internal float delay;
		internal Action onComplete;

		public TweenParms Prop(string propName, object endVal) { return Prop(propName, endVal, false); }
		public TweenParms Prop(string propName, object endVal, bool isRelative) { props.Add((propName, endVal, isRelative)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay(float delay) { this.delay = delay; return this; }
		public TweenParms OnComplete(Action function) { onComplete = function; return this; }

		public TweenParms OnComplete(Action<TweenEvent> function, params object[] funcParms)
		{
			onComplete = () => function(new TweenEvent { parms = funcParms });
			return this;
		}
	}

	public class Tweener : IPlayable
	{
		object target;
		float duration;
		TweenParms parms;
		object[] from;
		internal float startAt;
		internal bool killed;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			startAt = Time.time + parms.delay;
		}

		bool IPlayable.Step()
		{
			// A destroyed target stops the tween without its callback.
			if (target is UnityEngine.Object o && !o) return killed = true;
			if (startAt < 0) startAt = Time.time + parms.delay;
			if (Time.time < startAt) return false;
			// Each property starts from the value it has when the tween starts.
			if (from == null) from = parms.props.Select(p => Get(p.name)).ToArray();
			float t = duration > 0 ? Mathf.Min(1f, (Time.time - startAt) / duration) : 1;
			float e = Ease(parms.ease, t);
			for (int i = 0; i < from.Length; i++)
				Set(parms.props[i].name, Value(from[i], parms.props[i].value, parms.props[i].relative, e));
			if (t < 1) return false;
			parms.onComplete?.Invoke();
			return true;
		}

		object Get(string name)
		{
			Type type = target.GetType();
			return type.GetField(name) != null ? type.GetField(name).GetValue(target) : type.GetProperty(name).GetValue(target);
		}

		void Set(string name, object value)
		{
			Type type = target.GetType();
			if (type.GetField(name) != null) type.GetField(name).SetValue(target, value);
			else type.GetProperty(name).SetValue(target, value);
		}

		// A relative tween ends at start plus value; a Vector3 for a rotation is Euler angles.
		static object Value(object from, object to, bool relative, float e)
		{
			if (from is float f) return f + (Convert.ToSingle(to) + (relative ? f : 0) - f) * e;
			if (from is Vector3 v) return Vector3.LerpUnclamped(v, (Vector3)to + (relative ? v : Vector3.zero), e);
			// Only float, Vector3 and Quaternion values can be tweened in this stub; any other
			// type fails this cast, whereas HOTween also tweens types such as Color and Vector2.
			Quaternion q = (Quaternion)from;
			if (to is Vector3 euler)
			{
				if (relative) return Quaternion.Euler(euler * e) * q;
				to = Quaternion.Euler(euler);
			}
			return Quaternion.SlerpUnclamped(q, relative ? q * (Quaternion)to : (Quaternion)to, e);
		}

		static float Ease(EaseType type, float t)
		{
			const float s = 1.70158f, s2 = s * 1.525f;
			float u = 2 * t, w = 2 * t - 2;
			switch (type)
			{
				case EaseType.EaseInBack: return t * t * ((s + 1) * t - s);
				case EaseType.EaseInOutBack: return t < 0.5f ? u * u * ((s2 + 1) * u - s2) / 2 : (w * w * ((s2 + 1) * w + s2) + 2) / 2;
				case EaseType.EaseInCirc: return 1 - Mathf.Sqrt(1 - t * t);
				case EaseType.EaseOutSine: return Mathf.Sin(t * Mathf.PI / 2);
				case EaseType.EaseInExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
				case EaseType.EaseInOutElastic:
					if (t == 0 || t == 1) return t;
					float wave = Mathf.Sin((20 * t - 11.125f) * 2 * Mathf.PI / 4.5f) / 2;
					return t < 0.5f ? -Mathf.Pow(2, 20 * t - 10) * wave : Mathf.Pow(2, 10 - 20 * t) * wave + 1;
				case EaseType.EaseInOutBounce: return t < 0.5f ? (1 - Bounce(1 - u)) / 2 : (1 + Bounce(u - 1)) / 2;
				default: return t;
			}
		}

		static float Bounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1 / d) return n * t * t;
			if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
			if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
			return n * (t -= 2.625f / d) * t + 0.984375f;
		}
	}

	public class SequenceParms { }

	public class Sequence : IPlayable
	{
		List<object> items = new List<object>();
		int current;

		/// <summary>
		/// The parameters are ignored in this stub, so a sequence plays once, unlike HOTween, whose
		/// SequenceParms can set loops and callbacks.
		/// </summary>
		public Sequence(SequenceParms p) { }

		// The tween stops playing and waits for its turn.
		public void Append(Tweener tween)
		{
			HOTween.Stop(tween);
			tween.startAt = -1;
			items.Add(tween);
		}

		public void AppendCallback(Action callback) { items.Add(callback); }

		public void AppendCallback(Action<TweenEvent> callback, params object[] parms)
		{
			items.Add((Action)(() => callback(new TweenEvent { parms = parms })));
		}

		public void Play() { HOTween.Play(this); }

		bool IPlayable.Step()
		{
			for (; current < items.Count; current++)
			{
				if (items[current] is Tweener tween)
				{
					if (!((IPlayable)tween).Step()) return false;
					if (tween.killed) return true;
				}
				else ((Action)items[current])();
			}
			return true;
		}
	}
}
