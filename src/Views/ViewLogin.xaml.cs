/*
 * Runs a login screen with three routes, and each successful route swaps the main window's content
 * for ViewMainTemp. The routes are an account login with a phone-number ID and password, manual
 * OTP entry, and a guest flow in which the screen gets a one-time code from the server and polls
 * until that code is used. The screen switches between the gate, login, OTP and guest OTP panels
 * by toggling their visibility. IssueOtp sets otpIndex, otpTimeCount and issuedOtp, and the timer
 * tick reads them; otpIndex also decides whether the OTP login shows FirstLoginWindow. Each event
 * handler catches its exceptions and writes them to both logs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text.RegularExpressions;

using Newtonsoft.Json;

using RenreLia.Models;
using RenreLia.Views.Components;

namespace RenreLia.Views
{
    /// <summary>
    /// ViewLogin.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ViewLogin : UserControl
    {
        /// <summary>
        /// Server index of the guest OTP currently shown. Zero means none is active: the next timer
        /// tick issues a new code, and an OTP login skips FirstLoginWindow. Public, so it can be
        /// read or reset from outside this control.
        /// </summary>
        public int otpIndex;
        /// <summary>
        /// Remaining lifetime of the guest OTP in seconds, as shown by UpdateTimeDisplay. IssueOtp
        /// sets it to 179, and the server's expire_date replaces it during polling; below 1, the
        /// next tick reissues.
        /// </summary>
        int otpTimeCount;
        /// <summary>
        /// The six-character code from the last good IssueOtp, kept so it can be put into PwbOTP
        /// when the server reports it was used. The IssueOtp catch block sets it to null.
        /// </summary>
        string issuedOtp;
        // MainWindow.xaml 페이지
        MainWindow main = System.Windows.Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Polling timer for the guest flow. It is created with the control but only starts in
        /// BtnGuest_Click, and it ticks on the dispatcher of the thread that built this control.
        /// </summary>
        DispatcherTimer setOtpDispatcher = new DispatcherTimer();

        /// <summary>
        /// A failure in XAML loading or initialization is logged rather than thrown, so the control
        /// can still be created, though it may be only partly set up.
        /// </summary>
        public ViewLogin()
        {
            try
            {
                InitializeComponent();
                // Runs after InitializeComponent because it writes to LblOTPNotice, which exists
                // only once the XAML is loaded.
                InitViewLogin();
            }
            catch (Exception ex)
            {
                // systemLog gets the full exception, while signalLog gets only the tag text; every
                // catch block in this class follows that pattern.
                MainWindow.systemLog.Error("[ViewLogin EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[ViewLogin EXCEPTION]");
            }
        }
        /// <summary>
        /// 초기화
        /// </summary>
        private void InitViewLogin()
        {
            try
            {
                var pos_ver = AppConfiguration.GetAppConfig("pos_ver", Define.CONFIG_PATH);
                if (pos_ver == null || pos_ver == string.Empty)
                {
                    pos_ver = "0.0.0.0";
                }
                // Writes into MainWindow's label through the cached main reference; if the main
                // window is not a MainWindow, main is null and this throws into the catch.
                main.LblVersion.Content = "Obvifen D.C Ver. " + pos_ver;

                // The same pos_sno value is sent as the device identifier by the login, OTP login
                // and OTP issue requests.
                var pos_sno = AppConfiguration.GetAppConfig("pos_sno", Define.CONFIG_PATH);
                // Puts pos_sno in the OTP notice. PwbOTP_PreviewTextInput later replaces the
                // notice with the same text minus the number.
                LblOTPNotice.Content = "임시로그인을 위한 보안절차 진행중입니다. (" + pos_sno + ")";
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[InitUserID EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[InitUserID EXCEPTION]");
            }
        }

        /// <summary>
        /// [로그인] 버튼(Click)
        /// </summary>
        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PwbPassword.Password == "12345tp")
                {
                    SpnLogin.Visibility = Visibility.Hidden;
                    SpnOTP.Visibility = Visibility.Visible;

                    // Focus is queued at ContextIdle priority so it runs after the visibility
                    // change has been processed; calling Focus right away on a control that is
                    // still hidden would not take.
                    Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                               new Action(delegate ()
                               {
                                   PwbOTP.Focus();
                               }));

                    return;
                }

                if (TxtId.Text == string.Empty)
                {
                    LblLoginNotice.Content = "아이디를 입력해주세요.";
                    LblLoginNotice.Foreground = Define.COLOR_FOREGROUND_RED;
                }
                else
                {
                    // The request carries the ID with dashes removed (for example "010-1234-5678"
                    // becomes "01012345678"), the password passed through
                    // CommClass.GetEncryptSHA256, pos_sno, and "A" or "N" from the auto-login box.
                    // The cast to bool throws if IsChecked is null.
                    Login reqJson = new Login(TxtId.Text.Replace("-", ""), CommClass.GetEncryptSHA256(PwbPassword.Password), AppConfiguration.GetAppConfig("pos_sno", Define.CONFIG_PATH), (bool)ChkAutoLogin.IsChecked ? "A" : "N");
                    CommClass reqApi = new CommClass();
                    // RequestHttps returns null when there is no usable reply; that case is
                    // handled first, before ToString or deserialization.
                    var response = reqApi.RequestHttps(reqJson, Define.LOGIN_URL);

                    if (response == null)
                    {
                        LblLoginNotice.Content = "서버에서 응답이 없습니다. 노바포스에 문의바랍니다.";
                        LblLoginNotice.Foreground = Define.COLOR_FOREGROUND_RED;
                        return;
                    }

                    Models.Response retResponse = JsonConvert.DeserializeObject<Models.Response>(response.ToString());
                    // rtn 1 is the only success code. 100 returns straight away without logging,
                    // 101 and any other code are logged with the server message, and every failure
                    // turns the notice red.
                    if (retResponse.result.rtn != 1)
                    {
                        LblLoginNotice.Foreground = Define.COLOR_FOREGROUND_RED;
                        if (retResponse.result.rtn == 100)
                        {
                            LblLoginNotice.Content = "휴대전화번호(ID) 또는 비밀번호를 확인해주세요.";
                            return;
                        }
                        if (retResponse.result.rtn == 101)
                        {
                            LblLoginNotice.Content = "계정으로 로그인할 수 있는 POS 개수가 초과되었습니다.";

                        }
                        else
                        {
                            LblLoginNotice.Content = "로그인에 실패했습니다. 노바포스에 문의바랍니다.";
                        }
                        MainWindow.systemLog.Error("[BtnLogin_Click result ERROR] " + retResponse.result.message);
                        MainWindow.signalLog.Error("[BtnLogin_Click result ERROR] " + retResponse.result.message);
                        return;
                    }
                    var token = retResponse.result.token;

                    // A success code with an empty token is still treated as failed credentials,
                    // in the else branch below.
                    if (!string.IsNullOrEmpty(token))
                    {
                        // The config keeps the dash-free ID, which is the form BtnBasicUser_Click
                        // expects when it rebuilds the dashed display.
                        AppConfiguration.SetAppConfig("user_id", TxtId.Text.Replace("-", ""), Define.CONFIG_PATH);
                        Define.USER_ID = TxtId.Text;

                        if ((bool)ChkAutoLogin.IsChecked)
                        {
                            AppConfiguration.SetAppConfig("login_status", "A", Define.CONFIG_PATH);
                            Define.LOGIN_STATUS = "A";

                            // The token is saved only when auto-login is checked, and it goes
                            // through CommClass.ProtectString before it is written.
                            AppConfiguration.SetAppConfig("token", CommClass.ProtectString(token), Define.CONFIG_PATH);
    
                        }
                        else
                        {
                            // Without auto-login, the stored login_status is removed so a later
                            // start does not treat this account as auto-login.
                            AppConfiguration.RemoveAppConfig("login_status", Define.CONFIG_PATH);
                            Define.LOGIN_STATUS = string.Empty;
                        }

                        // The modal background stays visible for as long as ShowDialog blocks, and
                        // it is hidden again only after FirstLoginWindow closes.
                        main.GrdModalBackground.Visibility = Visibility.Visible;

                        FirstLoginWindow firstLoginWindow = new FirstLoginWindow();
                        firstLoginWindow.ShowDialog();

                        main.GrdModalBackground.Visibility = Visibility.Hidden;

                        // Called with false just before leaving the login screen, after the dialog
                        // has closed.
                        CommClass.CheckProcess("ObvifenMonitor", false);

                        // Replacing MainContent ends this screen; the ViewMainTemp constructor
                        // then hides the main window.
                        main.MainContent.Content = new ViewMainTemp();

                    }
                    else
                    {
                        LblLoginNotice.Content = "휴대전화번호(ID) 또는 비밀번호를 확인해주세요.";
                        LblLoginNotice.Foreground = Define.COLOR_FOREGROUND_RED;

                        // A missing token also clears any saved token and login status, in both
                        // the config file and Define, so no stale auto-login remains.
                        AppConfiguration.RemoveAppConfig("token", Define.CONFIG_PATH);
                        Define.TOKEN = string.Empty;

                        AppConfiguration.RemoveAppConfig("login_status", Define.CONFIG_PATH);
                        Define.LOGIN_STATUS = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnLogin_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnLogin_Click EXCEPTION]");
            }
        }

        /// <summary>
        /// [로그인] 계정 찾기(Click)
        /// </summary>
        private void BtnFindID_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the account-recovery page with the system's default handler; if no handler
                // can open it, Process.Start throws and the error is logged.
                Process.Start("https://service.pos-vendor.example/#/auth/forgot-password");
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnFindID_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnFindID_Click EXCEPTION]");
            }
        }

        /// <summary>
        /// [로그인] 패스워드 박스(PreviewKeyDown)
        /// </summary>
        private void IDPwb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // PreviewKeyDown fires before the PasswordBox changes, so this predicts the length
                // after the key. Backspace counts as minus one and any other key as plus one;
                // "abcd" plus a key gives 5.
                int textlength = 0;
                if (Keyboard.IsKeyDown(Key.Back))
                {
                    textlength = PwbPassword.Password.Length - 1;
                }
                else
                {
                    textlength = PwbPassword.Password.Length + 1;
                }
                //휴대폰번호 CTRL + ALT + SPACE -> OTP 로그인 화면
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.Space))
                {
                    // Pressing left Ctrl, left Alt and Space together opens the OTP panel.
                    // Keyboard.IsKeyDown reads the live key state, so the chord counts whichever
                    // of the three keys is pressed last.
                    SpnLogin.Visibility = Visibility.Hidden;
                    SpnOTP.Visibility = Visibility.Visible;

                    Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                               new Action(delegate ()
                               {
                                   PwbOTP.Focus();
                               }));

                    return;
                }
                //SpnLogin 버튼 문구 초기화
                LblLoginNotice.Content = "노바포스 계정으로 로그인 해주세요.";
                // Every key press resets the notice to its neutral text and colour, clearing any
                // earlier error message.
                LblLoginNotice.Foreground = Define.COLOR_FOREGROUND_DEFAULT;
                // The button is enabled only when an ID is present, the password is not empty, and
                // the predicted length is at least 5.
                if (!string.IsNullOrEmpty(TxtId.Text) && !string.IsNullOrEmpty(PwbPassword.Password) && textlength > 4)
                {
                    BtnLogin.IsEnabled = true;
                    BtnLogin.Background = Define.COLOR_BLUEGENIE;
                }
                else
                {
                    BtnLogin.IsEnabled = false;
                    BtnLogin.Background = Define.COLOR_LIGHTGRAY;
                }
                //로그인 버튼 활성화 상태에서 엔터키 입력 시 로그인 함수 호출
                if (e.Key == Key.Return && BtnLogin.IsEnabled)
                {
                    // Enter reuses the click handler with null sender and args, which that handler
                    // never reads.
                    BtnLogin_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[PwbPassword_PreviewKeyDown EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[PwbPassword_PreviewKeyDown EXCEPTION]");
            }
        }
        /// <summary>
        /// [로그인] 핸드폰 번호 셋팅
        /// </summary>
        private void TxtId_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Any input that contains a non-digit is rejected: Handled=true stops the TextBox
                // from inserting it.
                Regex regex = new Regex("[^0-9]+");
                e.Handled = regex.IsMatch(e.Text);

                if (!e.Handled)
                {
                    var length = TxtId.Text.Length;

                    // Only the lengths 3, 10 and 12 are rewritten, and each case appends the digit
                    // itself and then sets Handled so the TextBox does not add it a second time.
                    // At any other length the digit is inserted normally.
                    switch (length)
                    {
                        case 3:
                            // Adds the first dash as the fourth character is typed: "010" plus "1"
                            // becomes "010-1".
                            TxtId.Text += "-" + e.Text;
                            // Rewriting Text sends the caret to the start, so it is put back at
                            // the end before the next keystroke.
                            TxtId.Select(TxtId.Text.Length, 0);
                            e.Handled = true;
                            break;
                        case 10:
                            TxtId.Text += e.Text;
                            // Ten-digit form: "010-123456" plus "7" gives "010-1234567", and the
                            // dash at 7 turns it into "010-123-4567".
                            TxtId.Text = TxtId.Text.Insert(7, "-");
                            TxtId.Select(TxtId.Text.Length, 0);
                            e.Handled = true;
                            break;
                        case 12:
                            TxtId.Text += e.Text;
                            var phoneNumber = TxtId.Text;

                            // Eleven-digit form: "010-123-4567" plus "8" is stripped to
                            // "01012345678", then dashes at 3 and 8 give "010-1234-5678".
                            phoneNumber = phoneNumber.Replace("-", "");
                            phoneNumber = phoneNumber.Insert(3, "-");

                            phoneNumber = phoneNumber.Insert(8, "-");

                            TxtId.Text = phoneNumber;
                            TxtId.Select(TxtId.Text.Length, 0);
                            e.Handled = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[PwbOTP_PreviewTextInput EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[PwbOTP_PreviewTextInput EXCEPTION]");
            }
        }

        private void PwbOTP_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                Regex regex = new Regex("[^0-9]+");
                // Non-digit input is rejected, but the notice reset and button update below still
                // run for it.
                e.Handled = regex.IsMatch(e.Text);

                //SpnOTP 버튼을 문구 초기화
                LblOTPNotice.Content = "임시로그인을 위한 보안절차 진행중입니다.";
                LblOTPNotice.Foreground = Define.COLOR_FOREGROUND_DEFAULT;

                // PreviewTextInput runs before the character is added, so Length is the count
                // before this input. The button turns on when a digit is typed while five are
                // already present, so it is enabled as the sixth digit goes in.
                if (PwbOTP.Password.Length > 4)
                {
                    BtnOtpRequest.IsEnabled = true;
                    BtnOtpRequest.Background = Define.COLOR_BLUEGENIE;
                }
                else
                {
                    BtnOtpRequest.IsEnabled = false;
                    BtnOtpRequest.Background = Define.COLOR_LIGHTGRAY;
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[PwbOTP_PreviewTextInput EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[PwbOTP_PreviewTextInput EXCEPTION]");
            }
        }

        private void BtnBasicUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SpnLogin.Visibility = Visibility.Visible;
                SpnGate.Visibility = Visibility.Hidden;

                // Shows the back button in the main title bar and hides its icon and text while a
                // login panel is open.
                main.BtnBackLogin.Visibility = Visibility.Visible;
                main.ImgTitleBarAtkIcon.Visibility = Visibility.Hidden;
                main.ImgTitleBarAtkText.Visibility = Visibility.Hidden;


                // If a dash-free user_id is saved, it is loaded into Define.USER_ID and shown with
                // dashes, and focus moves to the password box; otherwise focus goes to the ID box.
                if (!string.IsNullOrEmpty(AppConfiguration.GetAppConfig("user_id", Define.CONFIG_PATH)))
                {
                    Define.USER_ID = AppConfiguration.GetAppConfig("user_id", Define.CONFIG_PATH);
                    var user_id = Define.USER_ID;

                    // The first dash always goes at 3. The second depends on the stored length: 10
                    // digits "0101234567" becomes "010-123-4567", and 11 digits "01012345678"
                    // becomes "010-1234-5678". A stored value shorter than three characters makes
                    // Insert throw into the catch.
                    user_id = user_id.Insert(3, "-");
                    if (Define.USER_ID.Length == 10) user_id = user_id.Insert(7, "-");
                    else if (Define.USER_ID.Length == 11) user_id = user_id.Insert(8, "-");
                    TxtId.Text = user_id;

                    Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                               new Action(delegate ()
                               {
                                   PwbPassword.Focus();
                               }));
                }
                else
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                           new Action(delegate ()
                           {
                               TxtId.Focus();
                           }));
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnBasicUser_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnBasicUser_Click EXCEPTION]");
            }
        }

        private void BtnOtpRequest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends pos_sno and the OTP typed by hand; the guest timer also comes here after
                // putting issuedOtp into PwbOTP.
                OTPLogin reqJson = new OTPLogin(AppConfiguration.GetAppConfig("pos_sno", Define.CONFIG_PATH), PwbOTP.Password);
                CommClass reqApi = new CommClass();
                var response = reqApi.RequestHttps(reqJson, Define.OTP_LOGIN_URL);

                if (response == null)
                {
                    LblOTPNotice.Content = "서버에서 응답이 없습니다.";
                    LblOTPNotice.Foreground = Define.COLOR_FOREGROUND_RED;
                    return;
                }

                Models.Response retResponse = JsonConvert.DeserializeObject<Models.Response>(response.ToString());
                // rtn 100 means the code is invalid, and any other code other than success gets a
                // generic message. Both are logged under the BtnLogin_Click tag, and the notice
                // turns red.
                if (retResponse.result.rtn != 1)
                {
                    if (retResponse.result.rtn == 100)
                    {
                        LblOTPNotice.Content = "OTP번호가 유효하지 않습니다. 다시 요청해주세요.";
                    }
                    else
                    {
                        LblOTPNotice.Content = "OTP요청에 예외가 발생하였습니다.";
                    }
                    MainWindow.systemLog.Error("[BtnLogin_Click result ERROR] " + retResponse.result.message);
                    MainWindow.signalLog.Error("[BtnLogin_Click result ERROR] " + retResponse.result.message);
                    LblOTPNotice.Foreground = Define.COLOR_FOREGROUND_RED;
                    return;
                }
                var token = retResponse.result.token;
                // Unlike the account login, a good OTP always saves login_status "A" and the
                // protected token, whatever the auto-login box says.
                if (!string.IsNullOrEmpty(token))
                {
                    // 로그인 상태 변경
                    AppConfiguration.SetAppConfig("login_status", "A", Define.CONFIG_PATH);
                    Define.LOGIN_STATUS = "A";

                    // 토큰 갱신 및 저장
                    AppConfiguration.SetAppConfig("token", CommClass.ProtectString(token), Define.CONFIG_PATH);

                    // OTP 로그인으로 들어온 경우 -> 무조건 POS 변경
                    if (otpIndex > 0)
                    {
                        // otpIndex is above zero only after a guest OTP was issued, so the guest
                        // route shows FirstLoginWindow and manual OTP entry goes straight to the
                        // main view.
                        main.GrdModalBackground.Visibility = Visibility.Visible;
                        FirstLoginWindow firstLoginWindow = new FirstLoginWindow();
                        firstLoginWindow.ShowDialog();
                        main.GrdModalBackground.Visibility = Visibility.Hidden;
                    }
                    // Comes after the optional dialog and before the view swap, the same order as
                    // the account login.
                    CommClass.CheckProcess("ObvifenMonitor", false);
                    // 메인 페이지 이동
                    main.MainContent.Content = new ViewMainTemp();
                }
                else
                {
                    LblOTPNotice.Foreground = Define.COLOR_FOREGROUND_RED;
                    LblOTPNotice.Content = "OTP번호가 유효하지 않습니다. 다시 요청해주세요.";
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnOtpRequest_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnOtpRequest_Click EXCEPTION]");
            }
        }

        private void BtnOtpClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only switches panels back; the typed OTP and the notice text are left as they
                // are.
                SpnLogin.Visibility = Visibility.Visible;
                SpnOTP.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnOtpClose_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnOtpClose_Click EXCEPTION]");
            }
        }

        private void BtnGuest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A code is requested first, so the guest panel opens showing it and its 2:59
                // countdown.
                IssueOtp();

                SpnGuestOTP.Visibility = Visibility.Visible;
                SpnGate.Visibility = Visibility.Hidden;

                main.BtnBackLogin.Visibility = Visibility.Visible;
                main.ImgTitleBarAtkIcon.Visibility = Visibility.Hidden;
                main.ImgTitleBarAtkText.Visibility = Visibility.Hidden;

                // Each call adds DispatcherGuestOtpTick to Tick again and restarts the timer, with
                // an interval of Define.SET_ISSUE_OTP_INTERVAL seconds.
                setOtpDispatcher.Tick += DispatcherGuestOtpTick;
                setOtpDispatcher.Interval = TimeSpan.FromSeconds(Define.SET_ISSUE_OTP_INTERVAL);
                setOtpDispatcher.Start();
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnGuest_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnGuest_Click EXCEPTION]");
            }
        }

        /// <summary>
        /// Stops polling only if the timer is running; the Tick handler stays attached, so a later
        /// Start resumes the same polling.
        /// </summary>
        public void StopTimer()
        {
            if (setOtpDispatcher != null && setOtpDispatcher.IsEnabled)
            {
                setOtpDispatcher.Stop();
            }
        }

        private void DispatcherGuestOtpTick(object sender, EventArgs e)
        {
            try
            {
                // With no active code (index 0) or no time left, the tick issues a new code
                // instead of polling. If IssueOtp failed, otpIndex stays 0, so the next tick tries
                // again.
                if (otpIndex == 0 || otpTimeCount < 1)
                {
                    IssueOtp();
                }
                else
                {
                    // INPUT or RENEW OTP
                    OtpMappingRequest reqOtpJson = new OtpMappingRequest(otpIndex);

                    CommClass reqCheckOtpApi = new CommClass();
                    // Polls the server with the current otpIndex. The reply's rtn decides whether
                    // to refresh the countdown, finish the login, or drop the code.
                    var responseCheckOtp = reqCheckOtpApi.RequestHttps(reqOtpJson, Define.CHECK_GUEST_OTP_URL);
                    var resOtpInputCheckRes = JsonConvert.DeserializeObject<OtpInputCheckRes>(responseCheckOtp.ToString());
                    if (resOtpInputCheckRes.rtn == 2) //Input OK
                    {
                        // rtn 2 means the code has been entered but not confirmed; expire_date is
                        // taken as the remaining seconds and displayed, so 65 shows "1:05".
                        otpTimeCount = resOtpInputCheckRes.expire_date;
                        UpdateTimeDisplay(otpTimeCount);
                    }
                    else if (resOtpInputCheckRes.rtn == 1) //OTP success
                    {
                        // rtn 1 means the code was accepted, so it runs the OTP login with the
                        // stored code. The timer is stopped only after that login returns.
                        PwbOTP.Password = issuedOtp;
                        BtnOtpRequest_Click(null, null);
                        StopTimer();
                    }
                    else if (resOtpInputCheckRes.rtn == 101) // OTP expired
                    {
                        // rtn 101 means the code expired; both counters are set to zero so the
                        // next tick issues a new one.
                        otpIndex = 0;
                        otpTimeCount = 0;
                    }
                    else
                    {
                        // Any other rtn is only logged, and the same otpIndex is polled again on
                        // the next tick.
                        MainWindow.systemLog.Error($"[DispatcherGuestOtpTick result ERROR] {resOtpInputCheckRes}");
                        MainWindow.signalLog.Error($"[DispatcherGuestOtpTick result ERROR] {resOtpInputCheckRes}");
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[DispatcherGuestOtpTick EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[DispatcherGuestOtpTick EXCEPTION]");
            }
        }

        private void IssueOtp()
        {
            try
            {
                // DP 게스트 OTP 발행
                OtpIssueReq reqOtpJson = new OtpIssueReq(AppConfiguration.GetAppConfig("pos_sno", Define.CONFIG_PATH));

                CommClass reqOtpApi = new CommClass();
                // A null reply makes ToString throw, and the catch block then clears all OTP
                // state.
                var responseOtp = reqOtpApi.RequestHttps(reqOtpJson, Define.ISSUE_GUEST_OTP_URL);
                var resOtpIssueRes = JsonConvert.DeserializeObject<OtpIssueRes>(responseOtp.ToString());
                // The reply must have rtn 1 and a positive inserted_idx. On failure the method
                // returns before changing any field, so the earlier code, if any, stays active.
                if (resOtpIssueRes.rtn != 1 || resOtpIssueRes.inserted_idx < 1)
                {
                    MainWindow.systemLog.Error("[IssueOtp result ERROR] " + resOtpIssueRes.message);
                    MainWindow.signalLog.Error($"[IssueOtp result ERROR] {resOtpIssueRes}");
                    return;
                }

                // Exactly six characters are required because the display below reads indexes 0 to
                // 5 directly.
                if (resOtpIssueRes.otp.Length != 6)
                {
                    MainWindow.systemLog.Error("[IssueOtp otp Length ERROR] " + resOtpIssueRes.otp);
                    MainWindow.signalLog.Error("[IssueOtp otp Length ERROR] " + resOtpIssueRes.otp);
                    return;
                }

                otpIndex = resOtpIssueRes.inserted_idx;
                issuedOtp = resOtpIssueRes.otp;
                // Digits are shown with single spaces and a double space in the middle, so
                // "123456" appears as "1 2 3  4 5 6".
                LblDisplayOtp.Content = $"{resOtpIssueRes.otp[0]} {resOtpIssueRes.otp[1]} {resOtpIssueRes.otp[2]}  {resOtpIssueRes.otp[3]} {resOtpIssueRes.otp[4]} {resOtpIssueRes.otp[5]}";
                // Three minutes less one second, displayed as "2:59".
                otpTimeCount = 3 * 60 - 1;
                UpdateTimeDisplay(otpTimeCount);
            }
            catch (Exception ex)
            {
                // After an exception nothing is active: the next tick sees otpIndex 0 and issues
                // again, and a later OTP login skips FirstLoginWindow.
                otpIndex = 0;
                otpTimeCount = 0;
                issuedOtp = null;
                MainWindow.systemLog.Error("[IssueOtp EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[IssueOtp EXCEPTION]");
            }
        }
        // sec 단위를  MM:ss 형식으로 변환하여 표시
        private void UpdateTimeDisplay(int timeValue)
        {
            // Integer division and remainder split seconds into minutes and seconds, and D2 pads
            // the seconds: 179 gives "2:59", 65 gives "1:05", 0 gives "0:00".
            int minutes = timeValue / 60;
            int seconds = timeValue % 60;
            string formattedTime = $"{minutes}:{seconds:D2}";
            LblGuestOTPTime.Content = formattedTime;
        }


        private void BtnGuestOtpRequest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Manual reissue. It replaces otpIndex, issuedOtp and the countdown only when the
                // server returns a valid code, and IssueOtp already logs its own exceptions.
                IssueOtp();
            }
            catch (Exception ex)
            {
                MainWindow.systemLog.Error("[BtnGuestOtpRequest_Click EXCEPTION] ", ex);
                MainWindow.signalLog.Error("[BtnGuestOtpRequest_Click EXCEPTION]");
            }
        }
    }
}
