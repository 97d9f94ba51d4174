/*
 * Exercises Melbeno's string tokenizing and splitting, path-end helpers, file-time and currency
 * conversions, byte-size formatting, and default-on-failure converters. It also covers an
 * OrderedDictionary index lookup and the property and ListViewItem comparers. Tests that change
 * process-wide state, such as the TZ variable or the thread culture, restore it in a finally block
 * so other tests see the original values. Each expected value follows from the input by a short
 * rule, traced in the comments at each step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Melbeno.Common.Utils;
using Melbeno.Utils;
using Melbeno.Utils.Extensions.String;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// Melbeno's string, path, date and size utilities, converters and comparers.
    /// </summary>
    public class UtilityTests
    {
        [Fact]
        public void StringTokenizer_SplitsOnDelimitersAndCanReturnThem()
        {
            var tokenizer = new StringTokenizer();
            // Each character of ", " is a delimiter, and empty tokens between adjacent delimiters
            // are skipped: "a, b,,c" gives a, b and c, a count of 3.
            tokenizer.Init("a, b,,c", ", ");
            Assert.Equal(3, tokenizer.CountTokens());
            var tokens = new List<string>();
            while (tokenizer.HasMoreTokens())
            {
                tokens.Add(tokenizer.NextToken());
            }
            Assert.Equal(new[] { "a", "b", "c" }, tokens);

            // With the third argument true, delimiters come back as tokens of their own.
            tokenizer.Init("a=b", "=", true);
            Assert.Equal("a", tokenizer.NextToken());
            Assert.Equal("=", tokenizer.NextToken());
            Assert.Equal("b", tokenizer.NextToken());
            // Once the tokens run out, NextToken returns an empty string instead of throwing.
            Assert.Equal("", tokenizer.NextToken());

            // No delimiters: the whole text is one token.
            tokenizer.Init("abc", "");
            Assert.Equal("abc", tokenizer.NextToken());
            Assert.False(tokenizer.HasMoreTokens());
        }

        [Fact]
        public void StringUtilAndExtensions_ExplodeAndPathEnds()
        {
            // By default the text is split on commas and the empty piece between ",," is kept.
            Assert.Equal(new[] { "a", "", "b" }, StringUtil.Explode("a,,b"));
            // With these flags the pieces are trimmed, empty ones are dropped and the repeated "a"
            // is dropped: " a, b,a ," gives a and b.
            Assert.Equal(new[] { "a", "b" }, StringUtil.Explode(" a, b,a ,", ",", false, true, true));
            Assert.Equal(@"C:\dir\", StringUtil.AddTrailingBackslash(@"C:\dir"));
            // The verbatim string ends in two backslashes, and both are removed.
            Assert.Equal("C:", StringUtil.DelTrailingBackslash(@"C:\\"));
            Assert.Equal("dir" + Path.DirectorySeparatorChar, StringUtil.EnsurePlatformTrailingSlash("dir"));
            // A slash already at the end is left as it is.
            Assert.Equal("dir/", StringUtil.EnsurePlatformTrailingSlash("dir/"));

            string sep = Path.DirectorySeparatorChar.ToString();
            // Two trailing separators collapse to one.
            Assert.Equal("dir" + sep, ("dir" + sep + sep).AppendDirectorySeparator());
            Assert.Equal("dir", ("dir" + sep).TrimEndDirectorySeparator());
            // Each run of ',' becomes one "-" and the trailing comma disappears, as if split on
            // the characters, with empties dropped, then joined.
            Assert.Equal("a-b", "a,,b,".Replace(new[] { ',' }, "-"));
        }

        [Fact]
        public void DateTimeHelper_FileTimesRoundTripInBothKinds()
        {
            string savedTz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            // ClearCachedData makes TimeZoneInfo read the zone again, so the TZ change takes
            // effect in this process.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var date = new DateTime(2024, 5, 6, 7, 8, 9);
                // With true, the date is taken as UTC and matches DateTime.ToFileTimeUtc.
                Assert.Equal(date.ToFileTimeUtc(), DateTimeHelper.DateToFileTime(date, true));
                Assert.Equal(date, DateTimeHelper.FileTimeToDateTime(DateTimeHelper.DateToFileTime(date, true), true));
                // Without the flag, the date goes through local time, and reading it back with
                // false must round-trip it.
                Assert.Equal(date, DateTimeHelper.FileTimeToDateTime(DateTimeHelper.DateToFileTime(date), false));
                // The string form is "yyyy-MM-dd HH:mm:ss" of the UTC reading.
                Assert.Equal("2024-05-06 07:08:09", DateTimeHelper.FileTimeToDateString(DateTimeHelper.DateToFileTime(date, true), true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", savedTz);
                TimeZoneInfo.ClearCachedData();
            }
            // Out-of-range input gives fallbacks instead of exceptions: a negative file time gives
            // MinValue, decimal.MaxValue and non-numeric text give "", and unparsable date text
            // gives 0.
            Assert.Equal(DateTime.MinValue, DateTimeHelper.FileTimeToDateTime(-5m, true));
            Assert.Equal("", DateTimeHelper.FileTimeToDateString(decimal.MaxValue));
            Assert.Equal("", DateTimeHelper.FormatFileTimeString("later"));
            Assert.Equal(0, DateTimeHelper.DateToFileTime("no date"));
        }

        [Fact]
        public void DateTimeHelper_CurrencyTextScalesByTenThousand()
        {
            // 1.5 times 10000 is 15000, and the same text comes out under de-DE, so the culture's
            // decimal comma plays no part.
            Assert.Equal("15000", DateTimeHelper.CurrencyToInt64String(1.5m));
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal("15000", DateTimeHelper.CurrencyToInt64String(1.5m));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
#pragma warning disable CS0618
            // CS0618 is suppressed because this member is marked obsolete; 12345 / 10000 = 1.2345
            // and -15 / 10000 = -0.0015.
            Assert.Equal(1.2345m, DateTimeHelper.Int64StringToCurrency("12345"));
            Assert.Equal(-0.0015m, DateTimeHelper.Int64StringToCurrency("-15"));
#pragma warning restore CS0618
        }

        [Fact]
        public void FormatByteSize_PicksTheUnit()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            // en-US fixes the group separator to "," and the decimal point to ".".
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                // 1023 is below 1024 and stays in bytes; 1536 / 1024 = 1.50 KB; 2 × 1024³ gives
                // 2.00 GB; a negative size stays in bytes.
                Assert.Equal("1,023 Bytes", FormatByteSize.FormatBytes(1023));
                Assert.Equal("1.50 KB", FormatByteSize.FormatBytes(1536));
                Assert.Equal("2.00 GB", FormatByteSize.FormatBytes(2L * 1024 * 1024 * 1024));
                Assert.Equal("-5 Bytes", FormatByteSize.FormatBytes(-5));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void NoneExceptionConvert_GivesTheDefaultOnBadText()
        {
            var invariant = CultureInfo.InvariantCulture;
            // Text is parsed with the given culture, and the default is returned when parsing
            // fails.
            Assert.Equal(2.5, NoneExceptionConvert.ToDoubleWithDefault("2.5", invariant, 7.0));
            Assert.Equal(7.0, NoneExceptionConvert.ToDoubleWithDefault("two", invariant, 7.0));
            Assert.Equal(7m, NoneExceptionConvert.ToDecimalWithDefault("two", invariant, 7m));
            Assert.Equal(255, NoneExceptionConvert.HexToInt32WithDefault("FF"));
            // A "0x" prefix is not accepted, so the default -1 comes back.
            Assert.Equal(-1, NoneExceptionConvert.HexToInt32WithDefault("0xFF", -1));
            // A value wider than 32 bits needs the long version.
            Assert.Equal(0x1FFFFFFFFL, NoneExceptionConvert.HexToLongWithDefault("1FFFFFFFF", -1));
            // Here "2.5" reads as true and "0" as false even with a default of true, while "maybe"
            // falls back to the default.
            Assert.True(NoneExceptionConvert.ToBooleanVerboseWithDefault("2.5"));
            Assert.False(NoneExceptionConvert.ToBooleanVerboseWithDefault("0", true));
            Assert.True(NoneExceptionConvert.ToBooleanVerboseWithDefault("maybe", true));
            Assert.Equal(Guid.Empty, NoneExceptionConvert.ToGuid("not a guid"));
            // NaN cannot become a decimal, so the default 3 is returned.
            Assert.Equal(3m, NoneExceptionConvert.ToDecimalWithDefault<double>(double.NaN, 3m));
            Assert.Equal(4111, NoneExceptionConvert.ToInt32WithDefault("4111"));
            // "12.9" gives 12, so the fraction is cut off, not rounded.
            Assert.Equal(12, NoneExceptionConvert.ToInt32WithDefault("12.9"));
            Assert.Equal(7, NoneExceptionConvert.ToInt32WithDefault("port", 7));
            // null gives the default instead of throwing.
            Assert.Equal(7, NoneExceptionConvert.ToInt32WithDefault(null, 7));
        }

        /// <summary>
        /// A plain row type whose properties TypeDescriptor exposes to PropertyComparer.
        /// </summary>
        private class Row
        {
            public string Name { get; set; }
            public int Size { get; set; }
        }

        [Fact]
        public void CollectionsAndComparers_FindAndSort()
        {
            var dict = new OrderedDictionary { { "a", 1 }, { "b", 2 } };
            // GetIndex returns the position of a key in insertion order, or -1 when the key is
            // absent.
            Assert.Equal(1, dict.GetIndex("b"));
            Assert.Equal(-1, dict.GetIndex("z"));

            var rows = new List<Row> { new Row { Name = "b", Size = 2 }, new Row { Name = "a", Size = 3 }, new Row { Name = "c", Size = 1 } };
            var size = TypeDescriptor.GetProperties(typeof(Row))["Size"];
            // Descending by Size gives 3, 2, 1.
            rows.Sort(new PropertyComparer<Row>(size, ListSortDirection.Descending));
            Assert.Equal(new[] { 3, 2, 1 }, rows.Select(r => r.Size));
            var comparer = new PropertyComparer<Row>(size, ListSortDirection.Ascending);
            // SetPropertyAndDirection switches the same comparer to Name ascending, which gives a,
            // b, c.
            comparer.SetPropertyAndDirection(TypeDescriptor.GetProperties(typeof(Row))["Name"], ListSortDirection.Ascending);
            rows.Sort(comparer);
            Assert.Equal(new[] { "a", "b", "c" }, rows.Select(r => r.Name));

            var first = new ListViewItem(new[] { "x", "apple" });
            var second = new ListViewItem(new[] { "y", "banana" });
            // Column 1 compares the sub-item texts "apple" and "banana"; Descending reverses the
            // sign.
            Assert.True(new ListViewItemComparer(1, SortOrder.Ascending).Compare(first, second) < 0);
            Assert.True(new ListViewItemComparer(1, SortOrder.Descending).Compare(first, second) > 0);
            // Column 5 is past both items' sub-items, and the comparer reports them equal.
            Assert.Equal(0, new ListViewItemComparer(5, SortOrder.Ascending).Compare(first, second));
        }
    }
}
