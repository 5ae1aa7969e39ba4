/*
 * A topmost wait window shows a looping spinner GIF. A one-second timer polls the config for
 * pos_sno and closes the window as soon as the value exists or after about thirty ticks. The timer
 * fires on a thread-pool thread, so closing is marshalled through the Dispatcher, and closing
 * stops the timer.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace RenreLia.Views.Components
{
    /// <summary>
    /// FirstOpenWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FirstOpenWindow : Window
    {
        public string[] Files { get; set; }

        private System.Timers.Timer timer;
        /// <summary>
        /// This counts timer ticks at one per second; the tickCount &gt; 30 check is first true on
        /// the 31st tick.
        /// </summary>
        private int tickCount = 0;

        public FirstOpenWindow()
        {
            InitializeComponent();
            InitOpenWindow();

            this.Topmost = true;
            var playerUri = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                "Resources\\spinning_arrows.gif"), UriKind.RelativeOrAbsolute);
            GifPlayer.Source = playerUri;

            timer = new System.Timers.Timer(1000);
            timer.Elapsed += OnFirstOpenTimerElapsed;
            timer.Start();
            // Stopping the timer on close keeps it from polling the config and calling Close on a
            // window that is already closed.
            this.Closed += (sender, e) => timer.Stop();
        }

        private void InitOpenWindow()
        {
            try
            {
                if (Environment.OSVersion.Version.Major > 5)
                {
                    this.AllowsTransparency = true;
                }
                else
                {
                    Background = Define.COLOR_BLUEGENIE;
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error($"[InitOpenWindow EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[InitOpenWindow EXCEPTION]");
            }
        }

        private void OnFirstOpenTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            tickCount += 1;

            if (!string.IsNullOrEmpty(AppConfiguration.GetAppConfig("pos_sno", Define.CONFIG_PATH)) || tickCount > 30)
            {
                // The Invoke is needed because Close must run on the UI thread, but Elapsed is
                // raised on a thread-pool thread.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.Close();
                }));
            }
        }

        private void GifPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Seeking to one second before replaying loops the GIF; replays skip its first second.
            GifPlayer.Position = new TimeSpan(0, 0, 1);
            GifPlayer.Play();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            timer.Stop();
        }
    }
}
