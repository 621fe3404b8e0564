/*
 * Signs the user in. Pressing Enter in either input box or clicking the button runs one async
 * routine. It checks both fields, looks up a public IP, posts the credentials as JSON and, on an
 * "ok" reply, copies the session values into GlobalVariables and replaces this window with
 * MainWindow. The button is disabled while the request runs and restored whatever the outcome.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;

namespace WarBet
{
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// A single static client serves both the IP lookup and the login post, so the 30-second
        /// timeout applies to each request separately.
        /// </summary>
        private static readonly HttpClient _http =
            new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public LoginWindow()
        {


            InitializeComponent();
        }

        private void TitleBar_MouseDown(object s, MouseButtonEventArgs e)
        { if (e.LeftButton == MouseButtonState.Pressed) DragMove(); }

        private void CloseBtn_Click(object s, RoutedEventArgs e) => Application.Current.Shutdown();

        /// <summary>
        /// The returned Task is discarded. DoLoginAsync catches its own exceptions, so failures
        /// appear in lblStatus instead of escaping the handler.
        /// </summary>
        private void Input_KeyDown(object s, KeyEventArgs e)
        { if (e.Key == Key.Enter) DoLoginAsync(); }

        private void PwBox_KeyDown(object s, KeyEventArgs e)
        { if (e.Key == Key.Enter) DoLoginAsync(); }

        private void btnLogin_Click(object s, RoutedEventArgs e) => DoLoginAsync();

        private async Task DoLoginAsync()
        {
            if (!btnLogin.IsEnabled) return;
            lblStatus.Text = "";
            if (string.IsNullOrWhiteSpace(txtId.Text)) { lblStatus.Text = "아이디를 입력하세요."; return; }
            if (string.IsNullOrWhiteSpace(txtPw.Password)) { lblStatus.Text = "비밀번호를 입력하세요."; return; }

            // Disabling the button blocks further clicks and Enter presses until the finally block
            // re-enables it.
            btnLogin.IsEnabled = false;
            btnLogin.Content = "연결 중...";

            try
            {
                // 공인 IP
                string ip = await GetPublicIPAsync();

                string body = new JObject
                {
                    ["id"] = txtId.Text,
                    ["passwd"] = txtPw.Password,
                    ["act"] = "login",
                    ["ip"] = ip
                }.ToString(Newtonsoft.Json.Formatting.None);

                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (var resp = await _http.PostAsync(
                    GlobalVariables.LoginUrl, content))
                {
                    string text = await resp.Content.ReadAsStringAsync();
                    // Parse throws on a reply that isn't JSON, and the catch below shows that
                    // message. The HTTP status code is never checked, so only the "res" field
                    // decides success.
                    JObject obj = JObject.Parse(text);
                    if (obj["res"]?.ToString() == "ok")
                    {
                        GlobalVariables.userid = txtId.Text;
                        GlobalVariables.usertoken = obj["token"]?.ToString() ?? "";
                        GlobalVariables.usesite1 = obj["usesite1"]?.ToString() ?? "";
                        GlobalVariables.usesite2 = obj["usesite2"]?.ToString() ?? "";
                        // roominfo falls back to the text "[]" rather than an empty string like
                        // the other fields, so it always holds JSON array text.
                        GlobalVariables.roominfo = obj["roominfo"]?.ToString() ?? "[]";
                        GlobalVariables.istester = obj["istester"]?.ToString() ?? "";

                        var main = new MainWindow();
                        main.Show();
                        // The login window is hidden, not closed, so it stays alive behind
                        // MainWindow.
                        Hide();
                    }
                    else
                    {
                        lblStatus.Text = obj["resmsg"]?.ToString() ?? "로그인 실패";
                    }
                }
            }
            catch (Exception ex) { lblStatus.Text = "오류: " + ex.Message; }
            finally
            {
                // This also runs after a successful login, so the hidden window's button is reset
                // as well.
                btnLogin.IsEnabled = true;
                btnLogin.Content = "로그인";
            }
        }

        private static async Task<string> GetPublicIPAsync()
        {
            // Trim removes surrounding whitespace, such as a trailing newline, from the response
            // body.
            try { return (await _http.GetStringAsync("http://ipinfo.io/ip")).Trim(); }
            catch
            {
                foreach (var addr in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
                    if (addr.AddressFamily == AddressFamily.InterNetwork) return addr.ToString();
                return "0.0.0.0";
            }
        }

    }
}
