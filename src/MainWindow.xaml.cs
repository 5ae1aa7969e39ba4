/*
 * Hosts the app's views in MainContent, starting with a login view, and keeps two named log4net
 * loggers that other classes reuse. On load it shows a first-run dialog over a dimming overlay
 * when the settings file has no pos_sno. It then listens to the MainModel in DataContext and, when
 * SwitchView becomes 0, replaces the current view with a fresh login view and resets the title
 * bar.
 */
using System;
using System.ComponentModel;
using System.Windows;

using log4net;

using RenreLia.ViewModels;
using RenreLia.Views;
using RenreLia.Views.Components;

// log4net reads its configuration from App.config.
[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace RenreLia
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// log4net gives the same logger for the same name, so CommClass's own lookups of these
        /// names write to the same logs; catch blocks send the exception to systemLog and only a
        /// short marker to signalLog.
        /// </summary>
        public static readonly ILog systemLog = LogManager.GetLogger("systemLog");
        public static readonly ILog signalLog = LogManager.GetLogger("signalLog");

        /// <summary>
        /// The cast needs DataContext to hold a MainModel once InitializeComponent has run; if it
        /// is null, the subscription throws NullReferenceException.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // ViewLogin reads this window through Application.Current.MainWindow, set by now.
            MainContent.Content = new ViewLogin();
            ((MainModel)DataContext).PropertyChanged += MainModel_PropertyChanged;
        }

        /// <summary>
        /// A missing settings file, a missing key and an empty value all read as empty here, so
        /// each of them opens the first-run dialog.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 최초 실행: pos_sno가 저장될 때까지 대기
                if (string.IsNullOrEmpty(AppConfiguration.GetAppConfig("pos_sno", Define.CONFIG_PATH)))
                {
                    // ShowDialog blocks until the dialog closes, so the overlay covers the window
                    // for exactly that time.
                    GrdModalBackground.Visibility = Visibility.Visible;
                    new FirstOpenWindow().ShowDialog();
                    GrdModalBackground.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                systemLog.Error("[Window_Loaded EXCEPTION] ", ex);
                signalLog.Error("[Window_Loaded EXCEPTION]");
            }
        }

        /// <summary>
        /// Only a SwitchView change to 0 is handled; other values and other property names do
        /// nothing here.
        /// </summary>
        private void MainModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // 0: 로그인 화면으로 돌아가기
                if (e.PropertyName == "SwitchView" && ((MainModel)DataContext).SwitchView == 0)
                {
                    (MainContent.Content as ViewLogin)?.StopTimer();
                    // A new ViewLogin is built each time instead of reusing the old one; the line
                    // above calls StopTimer only when the outgoing content is a ViewLogin, since
                    // the as cast gives null otherwise.
                    MainContent.Content = new ViewLogin();

                    // Puts the title bar back to its login state: no back button, icon and text
                    // shown.
                    BtnBackLogin.Visibility = Visibility.Hidden;
                    ImgTitleBarAtkIcon.Visibility = Visibility.Visible;
                    ImgTitleBarAtkText.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                systemLog.Error("[MainModel_PropertyChanged EXCEPTION] ", ex);
                signalLog.Error("[MainModel_PropertyChanged EXCEPTION]");
            }
        }
    }
}
