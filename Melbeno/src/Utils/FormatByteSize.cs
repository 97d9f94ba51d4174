/*
 * Formats a byte count with 1024-based units from Bytes up to EB. It picks the largest unit that
 * doesn't exceed the value and prints two decimals using the current culture's "N" format.
 */
namespace Melbeno.Utils;

using System;

public sealed class FormatByteSize
{
    private static readonly Int64 KB = 1024;
    private static readonly Int64 MB = KB * 1024;
    private static readonly Int64 GB = MB * 1024;
    private static readonly Int64 TB = GB * 1024;
    private static readonly Int64 PB = TB * 1024;
    private static readonly Int64 EB = PB * 1024;

    public static string FormatBytes(Int64 bytes)
    {
        // For example, 1536 is below MB, so 1536 / 1024 = 1.5 prints as "1.50 KB". Values below
        // 1024, including negative ones, print as a whole number of Bytes.
        if (bytes < KB)
            return bytes.ToString("N0") + " Bytes";
        else if (bytes < MB)
            return decimal.Divide(bytes, KB).ToString("N") + " KB";
        else if (bytes < GB)
            return decimal.Divide(bytes, MB).ToString("N") + " MB";
        else if (bytes < TB)
            return decimal.Divide(bytes, GB).ToString("N") + " GB";
        else if (bytes < PB)
            return decimal.Divide(bytes, TB).ToString("N") + " TB";
        else if (bytes < EB)
            return decimal.Divide(bytes, PB).ToString("N") + " PB";
        else
            return decimal.Divide(bytes, EB).ToString("N") + " EB";
    }
}
