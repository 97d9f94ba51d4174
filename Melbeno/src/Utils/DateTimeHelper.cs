/*
 * Converts between DateTime values, Windows file times and strings, and handles a fixed-point
 * currency text with four implied decimals. File-time inputs arrive as decimal, double or long and
 * are truncated to long before conversion. Several methods catch conversion errors and return an
 * empty string or DateTime.MinValue instead. Parsing and default formatting use the current
 * culture.
 */
#nullable disable

namespace Melbeno.Utils;

using System;

public static class DateTimeHelper
{
    [Obsolete("Obsoleted, only support for VB6 upgrade to C#, and please use ToDecimalWithDefault")]
    public static decimal CCurrency(string vValue, decimal cyDefault = 0)
    {
        return NoneExceptionConvert.ToDecimalWithDefault(vValue, cyDefault);
    }
    public static string CurrencyToInt64String(decimal cy)
    {
        // Formats with exactly four decimals in the invariant culture, then removes the point:
        // 12.5 becomes "12.5000" and then "125000"; -3 becomes "-30000".
        return cy.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture).Replace(".", "");
    }

    [Obsolete("depricated and only support for VB6 migration, and backwarks compatible")]
    public static decimal Int64StringToCurrency(string s)
    {
        string temp = s.Trim();
        decimal sign = temp.StartsWith("-") ? -1 : 1;
        // Padding with four zeros on the left leaves at least four digits to split off: "5"
        // becomes "00005" and reads as 0.0005. The sign is removed here and applied again after
        // parsing.
        var intS = "0000" + temp.Replace(".", "").Replace("-", "");//need protect less one digital situation
        int length = intS.Length;
        // Puts the point before the last four digits: "125000" is padded to "0000125000", split
        // into "000012.5000", and parses as 12.5.
        var decIS = intS.Substring(0, length - 4) + "." + intS.Substring(length - 4);

        return NoneExceptionConvert.ToDecimalWithDefault(decIS, 0) * sign;
    }
    /// <summary>
    /// Current UTC file time (100-nanosecond intervals since 1601.01.01)
    /// </summary>
    /// <returns></returns>
    public static string GetFileTimeAsString()
    {
        var lTicks = System.DateTime.UtcNow.ToFileTimeUtc();
        // A long formatted with "0.0000" gains four zero decimals, so removing the point
        // multiplies the text by 10000: 123 becomes "123.0000" and then "1230000".
        return lTicks.ToString("0.0000").Replace(".", "");
    }

    /// <summary>
    /// Convert from file time to system date style
    /// </summary>
    /// <param name="sFileTime"></param>
    /// <returns></returns>
    public static string FormatFileTimeString(string sFileTime)
    {
        // Text that doesn't parse as a number returns an empty string, and the cast below drops
        // any fraction.
        if (!double.TryParse(sFileTime.Trim(), out var fileTime)) return string.Empty;

        string result = string.Empty;
        try
        {
            var lFileTimeNew = (long)fileTime;
            // FromFileTime gives local time, which is turned back to UTC before formatting, so the
            // text shows UTC in the culture's default pattern.
            var utc = DateTime.FromFileTime(lFileTimeNew).ToUniversalTime();
            result = utc.ToString(); // based on local system datetime format
        }
        catch (Exception e)
        {
            //nop
        }
        return result;
    }

    public static string FileTimeToDateString(decimal cyFileTime, bool bSourceIsUtc = false)
    {
        string result = string.Empty;
        try
        {
            var lFileTimeNew = (long)cyFileTime;
            DateTime utc;
            // bSourceIsUtc chooses between reading the value as UTC and converting it to local
            // time. A negative or out-of-range value is caught and gives an empty string.
            if (bSourceIsUtc)
            {
                utc = DateTime.FromFileTimeUtc(lFileTimeNew);
            }
            else
            {
                utc = DateTime.FromFileTime(lFileTimeNew);
            }

            const string myDataformatStyle = "yyyy-MM-dd HH:mm:ss";
            result = utc.ToString(myDataformatStyle);
        }
        catch (Exception e)
        {
            //nop
        }
        return result;
    }

    public static DateTime FileTimeToDateTime(decimal cyFileTime, bool bUTC = false)
    {
        // Stays MinValue when the file time is negative or out of range and the conversion throws.
        var result = DateTime.MinValue;
        try
        {
            var lLocalFileTime = (long)cyFileTime;
            if (bUTC)
            {
                result = DateTime.FromFileTimeUtc(lLocalFileTime);
            }
            else
            {
                result = DateTime.FromFileTime(lLocalFileTime);
            }
        }
        catch (Exception e)
        {
            // nop
        }
        return result;
    }

    /// <summary>
    /// Convert from system date to file time
    /// </summary>
    /// <param name="vDate"></param>
    /// <param name="bUTC"></param>
    /// <returns></returns>
    public static long DateToFileTime(DateTime vDate, bool bUTC = false)
    {
        long fileTime = 0;
        if (bUTC)
        {
            fileTime = vDate.ToFileTimeUtc(); //UTC FileTime
        }
        else
        {
            fileTime = vDate.ToFileTime();//Local FileTime
        }
        return fileTime;
    }

    public static long DateToFileTime(string timeStr, bool bUTC = false)
    {
        long fileTime = 0;
        if (DateTime.TryParse(timeStr, out var vDate))
        {
            fileTime = DateToFileTime(vDate, bUTC);
        }

        return fileTime;
    }

    public static bool IsDate(string value)
    {
        var flag = true;
        // The starting value is overwritten by TryParse. Only the success flag is used.
        var dt = DateTime.FromOADate(0.0);
        if (!DateTime.TryParse(value, out dt))
        {
            flag = false;
        }
        return flag;
    }

    [Obsolete("please use Datetime.ToString()")]
    public static string ToString(DateTime dateTime)
    {
        String stringDateTime = "M/d/yyyy h:mm:ss tt";
        // A date part equal to MinValue's date gives time only, an exact midnight gives date only,
        // and any other value gives both.
        if (dateTime.Date == System.DateTime.MinValue.Date) stringDateTime = "h:mm:ss tt";
        else if (dateTime.TimeOfDay.Ticks == 0) stringDateTime = "M/d/yyyy";
        return dateTime.ToString(stringDateTime);
    }

    public static DateTime CreateBy(DateTime yearMonthDayPart, DateTime hourMinSecondPart)
    {
        // Keeps whole seconds only, so milliseconds from both inputs are dropped.
        return new DateTime(yearMonthDayPart.Year, yearMonthDayPart.Month, yearMonthDayPart.Day,
         hourMinSecondPart.Hour, hourMinSecondPart.Minute, hourMinSecondPart.Second);
    }

    public static DateTime FileTimeToDate(long cyFileTime)
    {
        // Each unit of the input becomes 10000 file-time ticks of 100 ns, so the input is read as
        // milliseconds. The result is local time.
        cyFileTime = cyFileTime * 10000;
        return DateTime.FromFileTime(cyFileTime);
    }
}
