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
            if (!_child.TryGetComponent(out ParentConstraint constraint))
                constraint = _child.AddComponent<ParentConstraint>();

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

            constraint.constraintActive = false;
            for (int i = constraint.sourceCount - 1; i >= 0; i--)
                constraint.RemoveSource(i);
        }

        /// <summary>Whether a source of the constraint has lost its transform (destroyed).</summary>
        public static bool HasMissingParentConstraintSource(this ParentConstraint _constraint)
        {
            for (int i = 0; i < _constraint.sourceCount; i++)
                if (_constraint.GetSource(i).sourceTransform == null) return true;
            return false;
        }

        #endregion
    }
}
