/*
 * Runs a three-page setup wizard (decoder settings, decoder activation, camera settings) inside
 * one frame, with Back/Next/Finish/Apply buttons. _pageIndex is the single cursor into _pages;
 * NextPage and PrePage move it, animate the frame, navigate, and then relabel the buttons. The
 * activation page is passed over automatically in both directions. Finishing and applying push
 * settings through SettingManager and DecoderSetupContext. Closing always stops detection,
 * releases resources and ends the process. A window-message hook forwards camera plug/unplug
 * notifications to the device detector.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using DecoderSetup.UI;
using DecoderSetup.UI.Model;
using DecoderSetup.UI.Pages;
using System.ComponentModel;
using Melbeno.CameraCommon.CameraHelper.Detect;
using Melbeno.DecoderSetup.Core;
using Melbeno.DecoderSetup.Core.CustomMessageBox;
using Melbeno.Log;

namespace MELBENODecoderSetupUtility
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared by every instance; used to log startup, shutdown and errors from the message
        /// hook.
        /// </summary>
        private static readonly ILogger Logger = Melbeno.Log.LogService.GetLogger();
        /// <summary>
        /// Position of the shown page in _pages, from 0 to _pages.Count - 1; the buttons and
        /// PageIndex lookups all depend on it.
        /// </summary>
        private int _pageIndex;
        private List<Page> _pages;
        #region Public methods

        /// <summary>
        /// On a work area under 1024x768 the window starts sized to its content so it fits;
        /// Window_Loaded then switches back to manual sizing.
        /// </summary>
        public MainWindow()
        {
            double workHeight = System.Windows.SystemParameters.WorkArea.Height;
            double workWidth = System.Windows.SystemParameters.WorkArea.Width;
            if (workHeight < 768 || workWidth < 1024)
            {
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }

            InitializeComponent();
            Logger.Info("________________________Decoder Setup Start___________________________");
            InitializePages();
        }

        public int GetCurrentPageIndex()
        {
            return _pageIndex;
        }
        #endregion

        private static void TitleLabelPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            // Only a MainWindow sender updates its title label; any other sender is ignored.
            if (sender is MainWindow mainWindow) mainWindow.TitleLabel.Content = arg.NewValue;
        }
        private void InitializePages()
        {
            // The order is PageIndex's: GetDecoderSettingsPage, GetCamerasSettingsPage and
            // ClosePopUpMenuInCameraSetting index this list by PageIndex, so reordering it means
            // reordering PageIndex too.
            _pages = new List<Page>
            {
                new DecoderSettings(), new ActivateDecoder(), new  CameraSettings(SettingManager.GetInstance().SecondPageSettings, SettingManager.GetInstance().ThirdPageSettings)
            };

            // Shows the first page; _pageIndex is still 0, so the index and the frame agree.
            PagesFrame.Navigate(_pages[0]);
        }
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopUpMenuInCameraSetting();
            NextPage();
        }

        private void BtnFinish()
        {
            // Settings are copied before the comparison so the profile check sees the pages'
            // current values.
            SettingManager.GetInstance().CopySettings();
            // An unchanged profile closes at once without asking.
            if (DecoderSetupContext.Decoder.DecoderProfile.Equals(DecoderSetupContext.Decoder.BackupProfile))
            {
                CloseMe();
            }
            else
            {
                MessageBoxResult r = CustomMessageBox.Show(
                 "Changes have been made that must be applied before finishing.\nWould you like to apply these changes now?",
                 "Configuration Result",
                 MessageBoxButton.YesNoCancel,
                 MessageBoxImage.Question);

                // Yes saves and closes only on success; a failed save leaves the wizard open. No
                // closes without saving, and Cancel returns to the current page.
                if (r == MessageBoxResult.Yes)
                {
                    // it is neccesary to apply the changes
                    if (DecoderSetupContext.Decoder.SaveDecoderProfile())
                    {
                        CustomMessageBox.Show(
                             "The decoder has been successfully configured.",
                             "Configuration Result");
                        CloseMe();
                    }
                    else
                    {
                        CustomMessageBox.Show(
                             "The decoder was not successfully configured.",
                             "Configuration Result");
                    }
                }
                else if (r == MessageBoxResult.No)
                {
                    // discard changes and exit
                    CloseMe();
                }
            }
        }
        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopUpMenuInCameraSetting();
            PrePage();
        }
        public void NextPage(bool bForce = false)
        {
            // The current page must pass its own Verify; every page is assumed to implement
            // IPageFunction, or this cast throws.
            if (!((IPageFunction)_pages[_pageIndex]).Verify())
                return;
            if (_pageIndex < _pages.Count - 1)
            {
                // Read from the decoder page before moving, since it decides below whether the
                // activation page is skipped.
                DecoderProperty settings = GetDecoderSettingsPage().GetSelectedDecoder();
                // Without bForce, Next on the activation page goes back instead: PrePage moves
                // from index 1 to 0, skipping activation again.
                if (_pages[_pageIndex] is ActivateDecoder && !bForce)
                {
                    PrePage();
                    return;
                }

                // Drop left to right animation
                PagesFrame.BeginAnimation(MarginProperty, new ThicknessAnimation
                {
                    From = new Thickness(30, 0, -30, 0),
                    To = new Thickness(0),
                    Duration = new Duration(TimeSpan.FromSeconds(0.2))
                });

                // fade-in animation.
                PagesFrame.BeginAnimation(OpacityProperty, new DoubleAnimation
                {
                    From = 0.6,
                    To = 1,
                    Duration = new Duration(TimeSpan.FromSeconds(0.2))
                });

                _pageIndex++;
                // next page.            
                PagesFrame.Navigate(_pages[_pageIndex]);

                UpdateButtonText();

                // Example from page 0 with an activated decoder: index becomes 1, then
                // NextPage(true) verifies the activation page, passes the check above thanks to
                // bForce, and lands on index 2. With a non-activated decoder the wizard stays on
                // index 1 with Next disabled until EnableNextPageButton turns it on.
                if (_pages[_pageIndex] is ActivateDecoder)
                {
                    if (settings.IsActivated)
                    {
                        NextPage(true);
                    }
                    else
                        RightButton.IsEnabled = false;
                }

            }
            else
            {
                // On the last page Next acts as Finish.
                BtnFinish();
            }
        }

        public void EnableNextPageButton(bool isEnable)
        {
            RightButton.IsEnabled = isEnable;
        }
        private void PrePage()
        {
            // At index 0 the left button reads Exit, so going back closes the application.
            if (_pageIndex > 0)
            {

                PagesFrame.BeginAnimation(MarginProperty, new ThicknessAnimation
                {
                    From = new Thickness(-30, 0, 30, 0),
                    To = new Thickness(0),
                    Duration = new Duration(TimeSpan.FromSeconds(0.2))
                });
                // fade-in animation.
                PagesFrame.BeginAnimation(OpacityProperty, new DoubleAnimation
                {
                    From = 0.6,
                    To = 1,
                    Duration = new Duration(TimeSpan.FromSeconds(0.2))
                });

                _pageIndex--;

                PagesFrame.Navigate(_pages[_pageIndex]);
                UpdateButtonText();
                // Example from index 2: index becomes 1, Next is re-enabled (it may have been
                // disabled there), and the recursive call moves on to index 0.
                if (_pages[_pageIndex] is ActivateDecoder)
                {
                    // skip the decoder activation page when going back, where Next is usable again.
                    RightButton.IsEnabled = true;
                    PrePage();
                    return;
                }
            }
            else
            {
                CloseMe();
            }
        }

        private void UpdateButtonText()
        {
            // Last page shows Finish and the Apply button; first page shows Exit instead of Back.
            RightButton.Content = _pageIndex == _pages.Count - 1 ? "Finish" : "Next";
            LeftButton.Content = _pageIndex == 0 ? "Exit" : "Back";
            ApplyButton.Visibility = _pageIndex == _pages.Count - 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        private void CloseMe()
        {
            Logger.Info("CloseMe start");
            // Close raises Closing, whose handler calls StopDetect and ReleaseResource again, so
            // on this path both run twice.
            DecoderSetupContext.StopDetect();
            DecoderSetupContext.ReleaseResource();
            Close();
            Logger.Info("CloseMe end");
            // Ends the process with exit code 0 even if other windows or threads are still
            // running.
            Environment.Exit(0);
        }

        private void PagesFrame_OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The commands are static, so clearing their gestures removes frame back/forward keys
            // throughout the application; page changes then happen only through NextPage and
            // PrePage, keeping the frame in step with _pageIndex.
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
            // The title comes from the page at _pageIndex, not from the navigation event, so the
            // index must be updated before Navigate is called.
            TitleLabel.Content = ((IPageFunction)_pages[_pageIndex]).GetTitleLabel();
            UpdateButtonText();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this window in the shared context before detection starts.
            DecoderSetupContext.MainWin = this;

            // To limit window size in top-left position
            if (Left < 0)
            {
                Left = 0;
            }
            if (Top < 0)
            {
                Top = 0;
            }

            // Undoes the small-screen content sizing set in the constructor so the user can resize
            // freely.
            SizeToContent = System.Windows.SizeToContent.Manual;
            //set timer for camera detection
            DecoderSetupContext.DevManager.RestartCameraDetection(new WindowInteropHelper(this).Handle, false);

            Title += " - v" + AssemblyInfoHelper.Version;
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Runs once the native window exists, before Loaded, so the hook is in place before
            // camera detection restarts.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WindowProc);
            }
        }

        /// <summary>
        /// handled is never set and IntPtr.Zero is returned, so every message, including the
        /// detector one, still reaches normal WPF processing.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            switch (msg)
            {
                case UdpCamDetector.WmNotifyNewDevice:
                    //  unplug or plug
                    try
                    {
                        Logger.Info("Message 333 fired.");
                        DecoderSetupContext.DevManager.DevDetector.OnFoundUdpCamera();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message);
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Calls Reset on each page in list order; a page that is not an IPageFunction makes this
        /// throw.
        /// </summary>
        public void Reset()
        {
            foreach (var p in _pages)
            {
                (p as IPageFunction).Reset();
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter means Next only when the window itself has focus and Next is enabled, so Enter
            // inside a page control keeps its own behavior.
            if (e.Key == Key.Enter && RightButton.IsEnabled && Keyboard.FocusedElement is MainWindow)
            {
                e.Handled = true;
                NextPage();
                return;
            }
        }

        public DecoderSettings GetDecoderSettingsPage()
        {
            // Relies on _pages being in PageIndex order; a mismatch makes this cast throw.
            return (DecoderSettings)_pages[(int)PageIndex.DecodePage];
        }

        public CameraSettings GetCamerasSettingsPage()
        {
            return (CameraSettings)_pages[(int)PageIndex.CameraPage];
        }
        /// <summary>
        /// Also runs when the window is closed by other means, such as the title-bar button, so
        /// detection is stopped on every close path.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //stop detection.
            DecoderSetupContext.StopDetect();
            DecoderSetupContext.ReleaseResource();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopUpMenuInCameraSetting();
            // Apply is available only on the last page, so the camera page is verified before
            // saving.
            if (!((IPageFunction)_pages[_pageIndex]).Verify())
                return;
            if (SettingManager.GetInstance().SaveSettings())
            {
                DecoderSetupContext.Decoder.CloneProfile();
                CustomMessageBox.Show(
                     "The decoder has been successfully configured.",
                     "Configuration Result");
            }
            else
            {
                CustomMessageBox.Show(
                     "The decoder was not successfully configured.",
                     "Configuration Result");
            }
        }

        /// <summary>
        /// As a preview event it fires for every mouse press in the grid before child controls
        /// handle it, so an open camera pop-up closes on any click.
        /// </summary>
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ClosePopUpMenuInCameraSetting();
        }

        private void ClosePopUpMenuInCameraSetting()
        {
            try
            {
                // Only acts while the camera page is shown; on other pages nothing happens.
                if (_pageIndex == (int)PageIndex.CameraPage)
                {
                    var cameraSettingPage = _pages[(int)PageIndex.CameraPage] as CameraSettings;
                    if (cameraSettingPage != null)
                        cameraSettingPage.ClosePopUpMenu();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
