/*
 * Generic helpers over System.Enum for random choice, parsing, definition checks and listing
 * values.
 */
using System;
using System.Linq;

public static class EnumUtils
{
    public static T RandomExclude<T>(params T[] exclude) where T : struct, IFormattable, IConvertible, IComparable
    {
        // If every value is excluded, the list is empty; Random.Range(0, 0) returns 0, and list[0]
        // then throws.
        var list = Enum.GetValues(typeof(T)).OfType<T>().Where(o => !exclude.Contains(o)).ToList();
        // The int overload of Random.Range excludes its upper bound, so the index stays within
        // 0..Count-1.
        var index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    public static bool IsDefined<T>(object value) where T : struct, IFormattable, IConvertible, IComparable
    {
        return Enum.IsDefined(typeof(T), value);
    }
    public static T Parse<T>(string value, bool ignoreCase = false) where T : struct, IFormattable, IConvertible, IComparable
    {
        return (T)Enum.Parse(typeof(T), value, ignoreCase);
    }

    public static bool TryParse<T>(string value, out T result, bool ignoreCase = false) where T : struct, IFormattable, IConvertible, IComparable
    {
        try
        {
            // Enum.Parse also accepts numeric strings, so "7" succeeds even when no member has
            // that value. Null, empty or unknown names throw, and the method then returns false
            // with result set to default.
            result = (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
        catch (Exception) 
        {
            result = default;
            return false;
        }
        return true;
    }
    public static T? TryParse<T>(string value, bool ignoreCase = false) where T : struct, IFormattable, IConvertible, IComparable
    {
        try
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
        catch (Exception) { }

        return (T?)null;
    }

    public static T[] Values<T>() where T : struct, IFormattable, IConvertible, IComparable
    {
        return (T[])Enum.GetValues(typeof(T));
    }
}
