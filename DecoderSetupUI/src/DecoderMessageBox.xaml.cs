/*
 * A two-button modal dialog that shows a title, a message and caller-chosen button captions. The
 * left button closes it with DialogResult true and the right with false. IsCancel starts true and
 * both button handlers clear it, so a caller can tell an explicit choice from a dialog closed any
 * other way.
 */
using System.Windows;

namespace DecoderSetup.UI
{
    /// <summary>
    /// DecoderMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class DecoderMessageBox : Window
    {
        /// <summary>
        /// The content of left button.
        /// </summary>
        public string LeftButtonContent
        {
            get;
            set;
        }

        public bool IsCancel
        {
            get;
            set;
        }

        public DecoderMessageBox(string title, string content, string buttonLeft, string buttonright)
        {
            InitializeComponent();
            this.Title = title;
            this.ContentBlock.Text = content;
            this.LeftButton.Content = buttonLeft;
            this.RightButton.Content = buttonright;

            // Stays true unless a button handler runs, so closing the window by other means reads
            // as cancel.
            this.IsCancel = true;
        }
        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsCancel = false;
            // For a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return this value.
            DialogResult = true;
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsCancel = false;
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
