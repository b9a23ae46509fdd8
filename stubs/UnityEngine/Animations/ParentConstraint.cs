// Stand-in for UnityEngine.Animations' ParentConstraint (Unity is not available here): it keeps its
// sources and their offsets; the constrained object is not moved (no animation is evaluated).
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public sealed class ParentConstraint : Behaviour
    {
        readonly List<ConstraintSource> sources = new List<ConstraintSource>();
        readonly List<Vector3> translationOffsets = new List<Vector3>(), rotationOffsets = new List<Vector3>();

        public bool constraintActive { get; set; }
        public float weight { get; set; } = 1f;
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }
        public int sourceCount => sources.Count;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            translationOffsets.Add(Vector3.zero);
            rotationOffsets.Add(Vector3.zero);
            return sources.Count - 1;
        }
        public void RemoveSource(int index)
        {
            sources.RemoveAt(index);
            translationOffsets.RemoveAt(index);
            rotationOffsets.RemoveAt(index);
        }
        public ConstraintSource GetSource(int index) => sources[index];
        /// <summary>
        /// Offsets are kept per source, in step with the sources list. This stub has no getter to
        /// read one back, unlike Unity's GetTranslationOffset and GetRotationOffset.
        /// </summary>
        public void SetTranslationOffset(int index, Vector3 value) => translationOffsets[index] = value;
        public void SetRotationOffset(int index, Vector3 value) => rotationOffsets[index] = value;
    }
}
