using System;
using System.IO;
using System.Windows.Media;

namespace RenreLia
{
    /// <summary>
    /// Settings path, colours, run-time sign-in state and the server's addresses.
    /// </summary>
    public static class Define
    {
        // 설정 파일 (프로그램 폴더)
        public static readonly string CONFIG_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.config");

        public static readonly Brush COLOR_FOREGROUND_RED = Brushes.Red;
        public static readonly Brush COLOR_FOREGROUND_DEFAULT = Brushes.Black;
        public static readonly Brush COLOR_BLUEGENIE = new SolidColorBrush(Color.FromRgb(77, 82, 255));
        public static readonly Brush COLOR_LIGHTGRAY = Brushes.LightGray;

        public static string USER_ID = string.Empty;
        public static string LOGIN_STATUS = string.Empty;
        public static string TOKEN = string.Empty;

        // 게스트 OTP 확인 주기 (초)
        public const int SET_ISSUE_OTP_INTERVAL = 3;

        // The setting api_url points the program at another server, such as the stand-in in stubs/.
        private static readonly string API_URL = AppConfiguration.GetAppConfig("api_url", CONFIG_PATH) ?? "https://api.pos-client.example";
        public static readonly string LOGIN_URL = API_URL + "/login";
        public static readonly string OTP_LOGIN_URL = API_URL + "/otp/login";
        public static readonly string ISSUE_GUEST_OTP_URL = API_URL + "/otp/guest/issue";
        public static readonly string CHECK_GUEST_OTP_URL = API_URL + "/otp/guest/check";
    }
}
