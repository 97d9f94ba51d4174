/*
 * Covers StreamConfigConvert's mapping between display names and codes, and StreamConfig.Clone. It
 * also covers the UIHelper numeric input helpers, which filter keys and clamp or reset text boxes.
 * Finally it covers ListComboBoxItemData, which fills a ComboBox with text and data pairs and
 * finds and reads items by data. The WinForms controls need a display.
 */
using System.Windows.Forms;
using global::Melbeno.Gui;
using global::Melbeno.Settings.CameraSettings.StreamSettings;
using global::Melbeno.Utils;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// Camera stream settings codes and the WinForms input helpers (these run under Xvfb).
    /// </summary>
    public class SettingsAndFormsHelperTests
    {
        [Fact]
        public void StreamConfigConvert_MapsNamesAndCodesBothWays()
        {
            var convert = new StreamConfigConvert();
            // Lookups work in both directions; name lookup is case-sensitive, so "h.264" below
            // gives null.
            Assert.Equal("3", convert.CodecToValue("H.265"));
            Assert.Equal("MJPEG", convert.CodecToKey("2"));
            Assert.Equal("0", convert.ProfileToValue("BaseLine"));
            Assert.Equal("CBR", convert.BitrateModeToKey("1"));
            Assert.Equal("SMART STREAM ETC", convert.SmartStreamToKey("2"));
            Assert.Null(convert.CodecToValue("h.264"));

            var config = new StreamConfig { Codec = "H.264", Quality = 5 };
            // The clone is independent: changing its Quality leaves the original at 5, while Codec
            // is copied.
            var copy = config.Clone();
            copy.Quality = 9;
            Assert.Equal(5, config.Quality);
            Assert.Equal("H.264", copy.Codec);
        }

        [Fact]
        public void NumericInputHelpers_KeepDigitsAndRange()
        {
            // The key is passed as an int by ref, and the helper overwrites it in place.
            int key = '7';
            UIHelper.CheckNumKey(ref key);
            Assert.Equal('7', key);
            key = 'x';
            UIHelper.CheckNumKey(ref key);
            // A non-digit is replaced by 0, which discards the key.
            Assert.Equal(0, key);
            key = 8;
            UIHelper.CheckNumKey(ref key);
            // Code 8, backspace, is kept so that editing still works.
            Assert.Equal(8, key);

            var box = new TextBox { Text = "120" };
            // 120 is above the maximum of 100, so the text is clamped to 100 and the call reports
            // false.
            Assert.False(UIHelper.ValidateNumericTextBox(box, 1, 100, "50", true));
            Assert.Equal("100", box.Text);
            box.Text = "abc";
            // Non-numeric text is replaced by the default "50", again with false.
            Assert.False(UIHelper.ValidateNumericTextBox(box, 1, 100, "50", true));
            Assert.Equal("50", box.Text);
            box.Text = "42";
            // A value inside the range is left alone and gives true.
            Assert.True(UIHelper.ValidateNumericTextBox(box, 1, 100));
        }

        [Fact]
        public void ListComboBoxItemData_SelectsByData()
        {
            var combo = new ComboBox();
            ListComboBoxItemData<string, int>.InitializeCtrlWithData(combo, new[]
            {
                new ListComboBoxItemData<string, int>("VGA", 1),
                new ListComboBoxItemData<string, int>("HDMI", 3),
            });

            // Data 3 is at index 1, and after the lookup the current selection reads data 3 with
            // text HDMI.
            Assert.Equal(1, ListComboBoxItemData<string, int>.FindItemDataIndex(combo, 3));
            Assert.Equal(3, ListComboBoxItemData<string, int>.GetCurrentSelectedData(combo));
            Assert.Equal("HDMI", ListComboBoxItemData<string, int>.GetCurrentSelectedItem(combo));
            // Data that no item holds gives -1 and leaves the selection at index 1.
            Assert.Equal(-1, ListComboBoxItemData<string, int>.FindItemDataIndex(combo, 9));
            Assert.Equal(1, combo.SelectedIndex);
            // Reading the selected data of an empty ComboBox throws NoneItemDataIsSetException
            // rather than returning a default.
            Assert.Throws<ListComboBoxItemData<string, int>.NoneItemDataIsSetException>(
                () => ListComboBoxItemData<string, int>.GetCurrentSelectedItemData(new ComboBox()));
        }
    }
}
