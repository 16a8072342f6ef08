// Stand-in for the GoKit tween library, not served: a tween moves localPosition frame by frame, then calls back once.
using System;
using System.Collections;
using UnityEngine;

public static class Go {
	public static GoTween to (Transform target, float duration, GoTweenConfig config) {
		GoTween tween = new GoTween ();
		Engine.Start (tween.Run (target, duration, config.end));
		return tween;
	}
}

public class GoTweenConfig {
	internal Vector3 end;
	public GoTweenConfig localPosition (Vector3 endValue) {
		// Unlike GoKit's, this takes no isRelative argument: the value is always the absolute end
		// position.
		end = endValue;
		return this;
	}
}

public class GoTween {
	Action<GoTween> onComplete;

	public GoTween setOnCompleteHandler (Action<GoTween> onComplete) {
		this.onComplete = onComplete;
		return this;
	}

	internal IEnumerator Run (Transform target, float duration, Vector3 end) {
		Vector3 start = target.localPosition;
		for (float begin = Engine.time; Engine.time < begin + duration;) {
			float k = (Engine.time - begin) / duration;
			target.localPosition = start * (1 - k) + end * k;
			yield return null;
		}
		target.localPosition = end;
		onComplete?.Invoke (this);
	}
}
