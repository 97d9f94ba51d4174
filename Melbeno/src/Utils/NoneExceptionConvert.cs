/*
 * Converts strings and other values into numbers, dates, booleans and GUIDs, returning a default
 * chosen by the caller instead of throwing. Most methods use TryParse with the current culture.
 * The overloads that take an IFormatProvider allow NumberStyles.Any, and the generic ones call
 * Convert inside a catch-all.
 */
namespace Melbeno.Utils;

using System;
using System.Globalization;

public static class NoneExceptionConvert
{
    public static int ToInt32WithDefault(string origin, int failDefault = 0)
    {
        // Null or empty input returns the default before any parsing.
        if (string.IsNullOrEmpty(origin)) return failDefault;

        int result;
        bool containsDot = origin.Contains(".");

        try
        {
            if (containsDot)
            {
                // Drops everything from the first '.', which truncates toward zero: "12.9" becomes
                // 12 and "-3.7" becomes -3. ".5" leaves an empty string, which fails to parse and
                // gives the default.
                origin = origin.Substring(0, origin.IndexOf('.'));
            }
        }
        catch
        {
            //nop
        }

        result = Int32.TryParse(origin, out result) ? result : failDefault;
        return result;
    }

    public static int HexToInt32WithDefault(string origin, int failDefault = 0)
    {
        // HexNumber takes bare hex digits with no "0x" prefix: "FF" gives 255, and "FFFFFFFF"
        // gives -1 because all 32 bits are read as two's complement.
        return Int32.TryParse(origin, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out var tmp)
                                            ? tmp : failDefault;
    }

    public static double ToDoubleWithDefault(string origin, double failDefault = 0.0)
    {
        double result;
        return double.TryParse(origin, out result) ? result : failDefault;
    }
    public static double ToDoubleWithDefault(string value, IFormatProvider format, double failDefault = 0.0)
    {
        double returnValue = failDefault;
        try
        {
            // NumberStyles.Any lets thousands separators, currency symbols, exponents and
            // parentheses through, as defined by format.
            if (!double.TryParse(value, System.Globalization.NumberStyles.Any, format, out returnValue))
                returnValue = failDefault;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return returnValue;
    }

    public static DateTime ToDateTimeWithDefault(string origin, DateTime failDefault)
    {
        DateTime result;
        return DateTime.TryParse(origin, out result) ? result : failDefault;
    }

    public static bool ToBooleanWithDefault(string origin, bool failDefault = false)
    {
        bool result;
        return bool.TryParse(origin, out result) ? result : failDefault;
    }

    public static bool ToBooleanVerboseWithDefault<T>(T value, bool failDefault = false) where T : IConvertible
    {
        bool result = failDefault;
        try
        {
            // A string is tried first as "true" or "false", then as a float where any nonzero
            // value is true: "1" gives true, "0" false and "2.5" true. Text that parses as neither
            // keeps the default.
            if (value is string)
            {
                string s = value as string;

                bool isbool = false;
                float isfloat = 0.0f;
                if (bool.TryParse(s, out isbool))
                {
                    result = isbool;
                }
                else if (float.TryParse(s, out isfloat))
                {
                    result = Convert.ToBoolean(isfloat);
                }
            }
            else
            {
                // Other types go through Convert.ToBoolean. A type that can't convert throws, and
                // the default is returned.
                result = Convert.ToBoolean(value);
            }
        }
        catch
        {
            result = failDefault;
        }
        return result;
    }
    public static long ToLongWithDefault(string origin, long failDefault = 0L)
    {
        long result;
        return long.TryParse(origin, out result) ? result : failDefault;
    }

    public static float ToFloatWithDefault(string origin, float failDefault = 0.0f)
    {
        float result;
        return float.TryParse(origin, out result) ? result : failDefault;
    }

    public static long HexToLongWithDefault(string origin, long failDefault)
    {
        var result = Int64.TryParse(origin, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var parsed)
            ? parsed : failDefault;
        return result;
    }

    public static bool IsNumeric(string originString)
    {
        var flag = true;
        double num;
        if (!double.TryParse(originString, out num))
        {
            flag = false;
        }
        return flag;
    }

    public static decimal ToDecimalWithDefault(string value, decimal failDefault = 0)
    {
        decimal result;
        result = default(decimal);
        return decimal.TryParse(value, out result) ? result : failDefault;
    }
    public static decimal ToDecimalWithDefault(string value, IFormatProvider format, decimal failDefault = 0.0M)
    {
        decimal returnValue = failDefault;
        if (!decimal.TryParse(value, System.Globalization.NumberStyles.Any, format, out returnValue))
            returnValue = failDefault;
        return returnValue;
    }

    public static decimal ToDecimalWithDefault<T>(T value, decimal failDefault = 0)
    {
        decimal result;
        result = default(decimal);
        try
        {
            // Convert.ToDecimal parses strings in the current culture and widens numeric types. A
            // null value yields 0 rather than failDefault.
            result = System.Convert.ToDecimal(value);
        }
        catch
        {
            result = failDefault;
        }
        return result;
    }

    public static Guid ToGuidWithDefault(string sGUID, Guid failDefault)
    {
        Guid result = Guid.Empty;
        return Guid.TryParse(sGUID, out result) ? result : failDefault;
    }

    public static Guid ToGuid(string sGUID)
    {
        // Input that can't be parsed returns Guid.Empty.
        return ToGuidWithDefault(sGUID, Guid.Empty);
    }
}
