using UnityEngine;
using UnityEngine.Animations;

namespace XtraOps
{
    public static class AnimatorOps
    {
        #region PARENT CONSTRAINT

        /// <summary>Makes _child follow _parent through a ParentConstraint (added when missing), with the given offsets.</summary>
        public static ParentConstraint AddParentConstraint(GameObject _child, GameObject _parent, Vector3 _translationOffset, Vector3 _rotationOffset)
        {
            // An existing ParentConstraint is reused. Repeated calls therefore add further sources
            // to it rather than replacing the earlier ones.
            if (!_child.TryGetComponent(out ParentConstraint constraint))
                constraint = _child.AddComponent<ParentConstraint>();

            // The offsets are set by source index, so they apply only to the newly added parent.
            int index = constraint.AddSource(new ConstraintSource { sourceTransform = _parent.transform, weight = 1f });
            constraint.SetTranslationOffset(index, _translationOffset);
            constraint.SetRotationOffset(index, _rotationOffset);
            constraint.constraintActive = true;
            return constraint;
        }

        /// <summary>Removes every source of _go's ParentConstraint (if any) and turns it off.</summary>
        public static void ClearParentConstraintSources(this GameObject _go)
        {
            if (!_go.TryGetComponent(out ParentConstraint constraint)) return;

            // The constraint is turned off before its sources are removed. Removal runs from the
            // last index, so the indices still to remove do not shift.
            constraint.constraintActive = false;
            for (int i = constraint.sourceCount - 1; i >= 0; i--)
                constraint.RemoveSource(i);
        }

        /// <summary>Whether a source of the constraint has lost its transform (destroyed).</summary>
        public static bool HasMissingParentConstraintSource(this ParentConstraint _constraint)
        {
            // Unity's overloaded == makes a destroyed transform compare equal to null.
            for (int i = 0; i < _constraint.sourceCount; i++)
                if (_constraint.GetSource(i).sourceTransform == null) return true;
            return false;
        }

        #endregion

        #region ANIMATOR STATE

        /// <summary>The frame the current state of the base layer is at.</summary>
        public static int GetCurrentFrame(this Animator _animator) => _animator.GetCurrentFrame(0);

        /// <summary>The frame the current state of layer is at (its clip's frame rate; 60 without a clip).</summary>
        public static int GetCurrentFrame(this Animator _animator, int layer)
        {
            AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(layer);
            AnimatorClipInfo[] clips = _animator.GetCurrentAnimatorClipInfo(layer);
            // Only the first clip's frame rate is used. For example, normalizedTime 1.5 on a 2 s
            // state at 30 fps gives frame 90. normalizedTime keeps growing on a looping state, so
            // the frame count runs on across loops.
            float frameRate = clips.Length > 0 && clips[0].clip != null ? clips[0].clip.frameRate : 60f;
            return (int)(state.normalizedTime * state.length * frameRate);
        }

        /// <summary>Seconds played of the current state (base layer).</summary>
        public static float GetActualTime(this Animator _animator)
        {
            AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
            // This also grows past the state's length on loops. For example, 2.25 × 0.8 s gives
            // 1.8 s.
            return state.normalizedTime * state.length;
        }

        /// <summary>The name of the current clip (base layer), or "" without one.</summary>
        public static string GetCurrentClipName(this Animator _animator)
        {
            AnimatorClipInfo[] clips = _animator.GetCurrentAnimatorClipInfo(0);
            return clips.Length > 0 && clips[0].clip != null ? clips[0].clip.name : string.Empty;
        }

        /// <summary>
        /// Checks the base layer only; use the layer overload for other layers.
        /// </summary>
        public static bool IsCurrentStateName(this Animator _animator, string _stateName) =>
            _animator.GetCurrentAnimatorStateInfo(0).IsName(_stateName);

        public static bool IsCurrentStateName(this Animator _animator, string _stateName, int _layer) =>
            _animator.GetCurrentAnimatorStateInfo(_layer).IsName(_stateName);

        #endregion

        #region SIMPLE-NAME FORMS
        // `using static XtraOps.AnimatorOps` does not make extension methods callable by simple name.

        public static int GetCurrentFrame(Animator _animator, int layer = 0, bool _simpleName = true) => _animator.GetCurrentFrame(layer);
        /// <summary>
        /// _simpleName is not read. It only gives these forms signatures distinct from the
        /// extension overloads.
        /// </summary>
        public static bool IsCurrentStateName(Animator _animator, string _stateName, bool _simpleName = true) => _animator.IsCurrentStateName(_stateName);

        #endregion
    }
}
