/*
 * Wraps the WinForms clipboard and copes with ExternalException, which is thrown when another
 * process holds the clipboard. GetText retries once at once and lets a second failure propagate.
 * GetDataObject returns null when its retry also fails. Every write goes through SafeSetClipboard,
 * which on failure schedules a single delayed retry. A per-thread counter lets a newer write
 * cancel a pending retry.
 */
namespace Melbeno.Utils;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;

public static class ClipboardWrapper
{
    /// <summary>
    /// ThreadStatic, so versions are counted separately on each thread. A pending retry compares
    /// against the count of the thread that scheduled it.
    /// </summary>
    [ThreadStatic]
    private static int SafeSetClipboardDataVersion;


    [Obsolete("Avoid using this property: it is problematic because it requires exclusive clipboard access. " +
              "The Clipboard.ContainsText() implementation in WPF is much better than the one in WinForms.")]
    public static bool ContainsText
    {
        get
        {
            try
            {
                return Clipboard.ContainsText();
            }
            catch (ExternalException)
            {
                return false;
            }
        }
    }

    public static string GetText()
    {
        try
        {
            return Clipboard.GetText();
        }
        catch (ExternalException)
        {
            return Clipboard.GetText(); //retry
        }
    }

    public static void SetText(string text)
    {
        DataObject data = new DataObject();
        // The true argument lets the text also be read back in formats it can be converted to.
        data.SetData(DataFormats.UnicodeText, true, text);
        ClipboardWrapper.SetDataObject(data);
    }

    public static IDataObject GetDataObject()
    {
        try
        {
            return Clipboard.GetDataObject();
        }
        catch (ExternalException)
        {
            try
            {
                return Clipboard.GetDataObject(); //retry
            }
            catch (ExternalException)
            {
                return null;
            }
        }
    }

    public static void SetDataObject(object data)
    {
        ClipboardWrapper.SafeSetClipboard(data);
    }

    private static void SafeSetClipboard(object dataObject)
    {
        //Exceptions thrown due to external access of the clipboard are known to be flaky.
        //http://stackoverflow.com/questions/68666/clipbrd-e-cant-open-error-when-setting-the-clipboard-from-net
        int version = ++SafeSetClipboardDataVersion;
        try
        {
            // true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(dataObject, true);
        }
        catch (ExternalException)
        {
            //If the Clipboard is accessed by another process at the same time, setting the data may fail.
            //Retry once after 100ms (with a few internal retries), unless a newer value was set meanwhile.
            {
                // A WinForms timer ticks through the message loop of the thread that starts it, so
                // the retry runs only if that thread pumps messages.
                var timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += (_, _) =>
                {
                    timer.Stop();
                    timer.Dispose();
                    // For example, set A fails with version 1 and set B then raises the count to
                    // 2. When A's tick fires it sees 2, not 1, and skips its retry.
                    if (SafeSetClipboardDataVersion == version)
                    {
                        try
                        {
                            // The second attempt makes up to 10 tries spaced 50 ms apart. If the
                            // last try fails, the data is simply not set.
                            Clipboard.SetDataObject(dataObject, true, 10, 50);
                        }
                        catch (ExternalException)
                        {
                            //nop
                        }
                    }
                };
                timer.Start();
            }
        }
    }
}
