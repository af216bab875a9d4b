// Stand-in for DOTween (DG.Tweening): the members that src/ calls. Each tween runs with the stand-in
// engine's frames from the value at its start to its target over its duration, through its ease.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		OutQuad, InBack, OutBack, InOutBack
	}

	public class Tween
	{
		static System.Random random = new System.Random();
		Component target;
		Action<Vector3> set;
		Vector3 start, end;
		float duration, elapsed, shake;
		Ease ease = Ease.OutQuad;
		Action complete;

		internal Tween(Component target, Vector3 start, Action<Vector3> set, Vector3 end, float duration, float shake = 0)
		{
			this.target = target;
			this.start = start;
			this.set = set;
			this.end = end;
			this.duration = duration;
			this.shake = shake;
			Engine.tweens.Add(Step);
		}

		public Tween OnComplete(Action action)
		{
			complete = action;
			return this;
		}

		public Tween SetEase(Ease ease)
		{
			this.ease = ease;
			return this;
		}

		float Eased(float t)
		{
			const float c = 1.70158f, c2 = c * 1.525f;
			switch(ease)
			{
				case Ease.InBack:
					return t * t * ((c + 1) * t - c);
				case Ease.OutBack:
					return (t - 1) * (t - 1) * ((c + 1) * (t - 1) + c) + 1;
				case Ease.InOutBack:
					t *= 2;
					return t < 1 ? t * t * ((c2 + 1) * t - c2) / 2 : ((t - 2) * (t - 2) * ((c2 + 1) * (t - 2) + c2) + 2) / 2;
				default:
					return t * (2 - t);
			}
		}

		// Returns true when the tween is over; one whose target is destroyed ends at once.
		bool Step(float dt)
		{
			if(!target)
				return true;
			elapsed = Math.Min(elapsed + dt, duration);
			float t = elapsed / duration;
			Vector3 shaken = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f);
			set(start + (end - start) * Eased(t) + shaken * (2 * shake * (1 - t)));
			if(t >= 1)
				complete?.Invoke();
			return t >= 1;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tween DOMoveX(this Transform target, float endValue, float duration)
		{
			return new Tween(target, target.position, v => target.position = new Vector3(v.x, target.position.y, target.position.z), new Vector3(endValue, target.position.y, target.position.z), duration);
		}

		public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tween(target, target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tween DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness)
		{
			// vibrato and randomness are ignored in this stub: each frame adds a random offset of
			// up to the strength on each axis, shrinking to none at the end, while DOTween uses
			// both arguments to shape the shake.
			return new Tween(target, target.localScale, v => target.localScale = v, target.localScale, duration, strength);
		}

		public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return new Tween(target, target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
		}
	}
}
