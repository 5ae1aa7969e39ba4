/*
 * A popup window opens over the main window. On creation it chooses between transparency and a
 * solid background by OS version. If the main window is showing ViewLogin with a positive
 * otpIndex, it swaps in the OTP header label. The OK button opens the install page in the shell's
 * default handler and closes the popup, and it shuts the application down if the launch throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenreLia.Views.Components
{
    /// <summary>
    /// FirstLoginWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FirstLoginWindow : Window
    {
        /// <summary>
        /// The field initializer runs before the constructor body. If the main window is not a
        /// MainWindow, this is null and the later MainContent access throws into the catch.
        /// </summary>
        private MainWindow main = Application.Current.MainWindow as MainWindow;

        public FirstLoginWindow()
        {
            InitializeComponent();
            InitFirstLoginWindow();

            Activate();
        }

        private void InitFirstLoginWindow()
        {
            try
            {
                // Major version 5 is Windows XP and Server 2003, so only later systems get
                // transparency; older ones get a solid colour.
                if(Environment.OSVersion.Version.Major > 5)
                {
                    this.AllowsTransparency = true;
                }
                else
                {
                    Background = Define.COLOR_BLUEGENIE;
                }

                if (main.MainContent.Content is ViewLogin viewLogin && viewLogin.otpIndex > 0)
                {
                    LblHeadText.Visibility = Visibility.Hidden;
                    LblOtpHeadText.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error($"[InitFirstLoginWindow EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[InitFirstLoginWindow EXCEPTION]");
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string url = "https://www.pos-client.example/install/#install_setup_L";
                // UseShellExecute makes the shell open the URL with its registered handler instead
                // of treating it as a program to run.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
                this.Close();
            }
            catch(Exception ex)
            {
                MainWindow.systemLog.Error($"[BtnOk_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnOk_Click EXCEPTION]");
                Application.Current.Shutdown();
            }
        }
    }
}
