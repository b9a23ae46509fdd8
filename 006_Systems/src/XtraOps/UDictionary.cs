/*
 * Serializable holder whose only member is a nested Unity PropertyAttribute that carries two float
 * values, Key and Value, set once by its constructor.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace XtraOps
{
    [Serializable]
    public class UDictionary
    {
        public class SplitAttribute : PropertyAttribute
        {
            public float Key { get ; protected set; }
            public float Value { get ; protected set; }

            public SplitAttribute(float key, float value)
            {
                Key = key;
                Value = value;
            }
        }
    }
}
