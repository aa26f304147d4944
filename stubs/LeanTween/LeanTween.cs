// Stand-in for LeanTween (Dented Pixel's tweening library, global namespace): real tweens and delayed
// calls. Once a frame (UnityEngine.Engine.Updated, after Update) each one moves on by Time.deltaTime, the
// game's scaled time, or by Time.unscaledDeltaTime where setUseEstimatedTime asks; one made during a frame
// (Time.frameCount) starts counting on the next frame, so a delayed call of 0.2 s made in Update fires on
// the first frame at least 0.2 s later. Value tweens call their setter with the eased value (Robert Penner's
// easing equations), scale tweens set localScale, and at the end comes the onComplete call. Tweens whose
// gameObject was destroyed are dropped; cancel by id, by object or all.
using System;
using System.Collections.Generic;
using UnityEngine;
using StubServices;

public class LTDescr
{
	internal enum Kind
	{
		FloatValue,
		ColorValue,
		Scale,
		Call
	}

	internal enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		OutBack
	}

	internal readonly int uniqueId;
	internal readonly Kind kind;
	internal GameObject target;
	internal bool hasTarget;
	internal float time;
	internal float passed;
	internal Ease ease = Ease.Linear;
	internal bool useEstimatedTime;
	internal bool removed;
	internal bool started;
	internal int frameMade;
	internal float fromFloat;
	internal float toFloat;
	internal Color fromColor;
	internal Color toColor;
	internal Vector3 fromVector;
	internal Vector3 toVector;
	internal Action<float> onUpdateFloat;
	internal Action<Color> onUpdateColor;
	internal Action onComplete;

	internal LTDescr(int uniqueId, Kind kind)
	{
		this.uniqueId = uniqueId;
		this.kind = kind;
	}

	public int id
	{
		get { return uniqueId; }
	}

	public LTDescr setEaseInQuad()
	{
		ease = Ease.InQuad;
		return this;
	}

	public LTDescr setEaseOutQuad()
	{
		ease = Ease.OutQuad;
		return this;
	}

	public LTDescr setEaseOutBack()
	{
		ease = Ease.OutBack;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setUseEstimatedTime(bool useEstimatedTime)
	{
		this.useEstimatedTime = useEstimatedTime;
		return this;
	}

	/// <summary>Moves the tween on by dt; true when it has ended (its end call is then due).</summary>
	internal bool Advance(float dt)
	{
		passed += dt;
		if (kind == Kind.Call)
			return passed >= time;
		if (!started)
		{
			started = true;
			if (kind == Kind.Scale)
				fromVector = target.transform.localScale;
		}
		float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
		float eased = Evaluate(ease, ratio);
		switch (kind)
		{
			case Kind.FloatValue:
				if (onUpdateFloat != null)
					onUpdateFloat(fromFloat + (toFloat - fromFloat) * eased);
				break;
			case Kind.ColorValue:
				if (onUpdateColor != null)
					onUpdateColor(new Color(
						fromColor.r + (toColor.r - fromColor.r) * eased,
						fromColor.g + (toColor.g - fromColor.g) * eased,
						fromColor.b + (toColor.b - fromColor.b) * eased,
						fromColor.a + (toColor.a - fromColor.a) * eased));
				break;
			case Kind.Scale:
				target.transform.localScale = new Vector3(
					fromVector.x + (toVector.x - fromVector.x) * eased,
					fromVector.y + (toVector.y - fromVector.y) * eased,
					fromVector.z + (toVector.z - fromVector.z) * eased);
				break;
		}
		return ratio >= 1f;
	}

	internal static float Evaluate(Ease ease, float t)
	{
		switch (ease)
		{
			case Ease.InQuad:
				return t * t;
			case Ease.OutQuad:
				return -t * (t - 2f);
			case Ease.OutBack:
				const float s = 1.70158f;
				float u = t - 1f;
				return u * u * ((s + 1f) * u + s) + 1f;
			default:
				return t;
		}
	}
}

public class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static int lastId;
	static int maxSimultaneousTweens = 400;

	static LeanTween()
	{
		ServiceClock.Restarted += () =>
		{
			tweens.Clear();
		};
	}

	public static void init(int maxSimultaneousTweens)
	{
		ServiceClock.Check();
		LeanTween.maxSimultaneousTweens = maxSimultaneousTweens;
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.FloatValue, gameObject, time);
		tween.onUpdateFloat = callOnUpdate;
		tween.fromFloat = from;
		tween.toFloat = to;
		return tween;
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.ColorValue, gameObject, time);
		tween.onUpdateColor = callOnUpdate;
		tween.fromColor = from;
		tween.toColor = to;
		return tween;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		LTDescr tween = Add(LTDescr.Kind.Scale, gameObject, time);
		tween.toVector = to;
		return tween;
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return delayedCall(null, delayTime, callback);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		LTDescr tween = Add(LTDescr.Kind.Call, gameObject, delayTime);
		tween.onComplete = callback;
		return tween;
	}

	public static void cancel(int uniqueId)
	{
		ServiceClock.Check();
		foreach (LTDescr tween in tweens)
		{
			if (tween.uniqueId == uniqueId)
				tween.removed = true;
		}
	}

	public static void cancel(GameObject gameObject)
	{
		ServiceClock.Check();
		foreach (LTDescr tween in tweens)
		{
			if (tween.hasTarget && object.ReferenceEquals(tween.target, gameObject))
				tween.removed = true;
		}
	}

	public static void cancelAll()
	{
		ServiceClock.Check();
		foreach (LTDescr tween in tweens)
			tween.removed = true;
	}

	static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, float time)
	{
		ServiceClock.Check();
		lastId++;
		LTDescr tween = new LTDescr(lastId, kind);
		tween.target = gameObject;
		tween.hasTarget = kind != LTDescr.Kind.Call || !object.ReferenceEquals(gameObject, null);
		tween.time = time;
		tween.frameMade = Time.frameCount;
		if (tween.hasTarget && gameObject == null)
		{
			// LeanTween asks for an object to tween; without one there is nothing to move.
			Debug.LogError("LeanTween: no gameObject to tween");
			tween.removed = true;
			return tween;
		}
		if (tweens.Count >= maxSimultaneousTweens)
			Debug.LogError("LeanTween: more than " + maxSimultaneousTweens + " tweens at once (LeanTween.init sets the most)");
		tweens.Add(tween);
		return tween;
	}

	/// <summary>One frame of every tween, from the engine's frame (ServiceClock hooks Engine.Updated).</summary>
	internal static void UpdateTweens()
	{
		int frame = Time.frameCount;
		float scaled = Time.deltaTime;
		float unscaled = Time.unscaledDeltaTime;
		LTDescr[] now = tweens.ToArray();
		foreach (LTDescr tween in now)
		{
			if (tween.removed || tween.frameMade >= frame)
				continue;
			if (tween.hasTarget && tween.target == null)
			{
				tween.removed = true;
				continue;
			}
			bool ended;
			try
			{
				ended = tween.Advance(tween.useEstimatedTime ? unscaled : scaled);
			}
			catch (Exception e)
			{
				tween.removed = true;
				ServiceClock.LogException(e);
				continue;
			}
			if (ended)
			{
				tween.removed = true;
				if (tween.onComplete != null)
					ServiceClock.Run(tween.onComplete);
			}
		}
		tweens.RemoveAll(t => t.removed);
	}
}
