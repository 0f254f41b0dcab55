using UnityEngine;

namespace UnityEngine.UI.Extensions
{
   
    internal static class SetPropertyUtility
    {
        /// <summary>
        /// Helper function that can be used in a property's setter. It will keep trying to set the value as long as
        /// the passed in value is different form the passed in reference. If the values are the same then no change
        /// occurs. If the values are different the value is assigned to the reference and true is returned.
        /// </summary>
        /// <param name="currentValue">Reference to the current value of the property being set</param>
        /// <param name="newValue">New value of the property being set</param>
        /// <returns>True if the value has been changed, false otherwise</returns>
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            // Channels are compared exactly, so any difference in r, g, b or a counts as a change
            // and is assigned.
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            // Uses the struct's Equals; a type with no override falls back to comparing its fields
            // by value.
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Two nulls count as equal, and Equals is only called on a non-null current value, so
            // null never throws here.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }



}
