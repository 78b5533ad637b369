using UnityEngine;

/// <summary>
/// Helpers for Mecanim animators.
/// </summary>
public static class AnimationUtil
{
	/// <summary>True once the layer's current state has played to its end and no transition is running.</summary>
	public static bool IsPlayCompleted(Animator animator, int layer)
	{
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layer);
		return info.normalizedTime >= 1f && !animator.IsInTransition(layer);
	}

	/// <summary>Jumps to the last key frame of the named state, on the layer given (any layer when null).</summary>
	public static void SkipToLastKeyFrame(Animator animator, int? layer, string stateName)
	{
		animator.Play(stateName, layer ?? -1, 1f);
	}
}
