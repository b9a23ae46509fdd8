/*
 * Generic helpers for enum types: listing and stepping through defined values, turning raw numbers
 * into enum values with a logged warning when that fails, and reading or changing bits of flag
 * enums in place through ref extensions. The flag helpers unbox through object to int, so they
 * work only on enums whose underlying type is int; any other underlying type throws
 * InvalidCastException.
 */
using System;
using System.Linq;
using UnityEngine;

namespace XtraOps {
    public static class EnumOps {
        public static T[] GetAllValues<T>() where T : struct, Enum
            => (T[])Enum.GetValues(typeof(T));

        [NonDef]
        public static T GetMaxValue<T>() where T : struct, Enum
            => Enum.GetValues(typeof(T)).Cast<T>().Max();
        
        [NonDef]
        public static T GetNextValue<T>(this T _currentValue) where T : struct, Enum
        {
            T[] a = GetAllValues<T>();
            // Finds the current value's position in the GetValues order, which is sorted by
            // underlying value, and passes that position plus one, with bounds 0 and a.Length - 1,
            // to MathOps.WrapIntValue_; the resulting index picks the returned value.
            int b = MathOps.WrapIntValue_(CollectionOps.IndexOf(a, _currentValue) + 1, 0, a.Length - 1);

            return a[b];
        }
        
        [NonDef]
        public static bool TryParse<T>(int _value, out T result)
            where T : struct, Enum
        {
            result = default;
            // Enum.IsDefined with an int value throws ArgumentException when T's underlying type
            // is not int.
            if (Enum.IsDefined(typeof(T), _value))
            {
                result = (T)Enum.ToObject(typeof(T), _value);
                return true;
            }

            Debug.LogWarning("Invalid enum value");
            return false;
        }
        
        [NonDef]
        public static bool TryParse<T>(byte _value, out T result)
            where T : struct, Enum
        {
            result = default;
            // Unlike the int overload, the byte is converted to T first, so the check works
            // whatever T's underlying type is. A combined flags value such as 3, in an enum
            // defining only 1 and 2, is not defined and returns false.
            if (Enum.IsDefined(typeof(T), Enum.ToObject(typeof(T), _value)))
            {
                result = (T)Enum.ToObject(typeof(T), _value);
                return true;
            }

            Debug.LogWarning("Invalid enum value");
            return false;
        }

        [NonDef]
        public static bool TryParse<T, T2>(T2 _value, out T result)
            where T : struct, Enum
        {
            result = default;
            if (Enum.IsDefined(typeof(T), _value))
            {
                result = (T)Enum.ToObject(typeof(T), _value);
                return true;
            }

            Debug.LogWarning("Invalid enum value");
            return false;
        }
        
        public static T FlagFromIndex<T>(int index) where T : struct, Enum
            => (T)(object)(1 << index);
        public static void SetFlag<T>(this ref T flags, T flagToSet) where T : struct, Enum
            => flags = (T)(object)((int)(object)flags | (int)(object)flagToSet);
        public static void ClearFlag<T>(this ref T flags, T flagToClear) where T : struct, Enum
            => flags = (T)(object)((int)(object)flags & ~(int)(object)flagToClear);
        public static void SetFlagState<T>(this ref T flags, T flag, bool _state) where T : struct, Enum
        {
            if (_state) flags.SetFlag(flag);
            else flags.ClearFlag(flag);
        }
        public static bool IsFlagSet<T>(this T flags, T flagToCheck) where T : struct, Enum
            => ((int)(object)flags & (int)(object)flagToCheck) != 0;
        public static void ToggleFlag<T>(this ref T flags, T flagToToggle) where T : struct, Enum
            => flags = (T)(object)((int)(object)flags ^ (int)(object)flagToToggle);
    }
}
