/*
 * Defines the per-table view model that the WPF screen binds to. Each setter raises
 * PropertyChanged for its own property and for every computed display property that reads its
 * field: WL, PickText, DanText, BadgeColor and CountdownText. Bindings to those texts therefore
 * refresh without setters of their own. Computed values are rebuilt from the backing fields on
 * every get, and nothing here validates ranges.
 *
 * MainWindow shows one card for each table of GlobalVariables.roominfo and keeps them live from
 * the table server: every message is one table's fields, populated into the RoomViewModel with
 * the same id on the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Newtonsoft.Json;

namespace WarBet
{
    public partial class MainWindow : Window
    {
        private readonly ObservableCollection<RoomViewModel> _rooms =
            JsonConvert.DeserializeObject<ObservableCollection<RoomViewModel>>(GlobalVariables.roominfo);
        private readonly WebSocket _ws = new WebSocket(GlobalVariables.ServerUrl);

        public MainWindow()
        {
            InitializeComponent();
            roomList.ItemsSource = _rooms;

            _ws.OnOpen += (s, e) => _ws.Send(new JObject
            {
                ["act"] = "join",
                ["id"] = GlobalVariables.userid,
                ["token"] = GlobalVariables.usertoken
            }.ToString(Formatting.None));
            _ws.OnMessage += (s, e) => Dispatcher.BeginInvoke(new Action(() => OnTableMessage(e.Data)));
            _ws.ConnectAsync();
        }

        private void OnTableMessage(string data)
        {
            string id = JObject.Parse(data)["id"]?.ToString();
            RoomViewModel room = _rooms.FirstOrDefault(r => r.Id == id);
            if (room != null) JsonConvert.PopulateObject(data, room);
        }

        private void Window_Closed(object s, EventArgs e)
        {
            _ws.Close();
            Application.Current.Shutdown();
        }
    }

    public class RoomViewModel : INotifyPropertyChanged
    {
        // ── 테이블 정보
        public string Id { get; set; }
        private string _name; public string Name { get { return _name; } set { _name = value; OnProp(); } }

        private int _gamecount; public int GameCount { get { return _gamecount; } set { _gamecount = value; OnProp(); } }

        private int _win; public int WinCount { get { return _win; } set { _win = value; OnProp(); OnProp("WL"); } }

        /// <summary>
        /// LoseCount also notifies DanText because DanText falls back to the loss count when NowDan
        /// is 0. WinCount doesn't need to, since DanText never reads it.
        /// </summary>
        private int _lose; public int LoseCount { get { return _lose; } set { _lose = value; OnProp(); OnProp("WL"); OnProp("DanText"); } }

        private int _nowdan; public int NowDan { get { return _nowdan; } set { _nowdan = value; OnProp(); OnProp("DanText"); } }

        private int _nowwin; public int NowWin { get { return _nowwin; } set { _nowwin = value; OnProp(); OnProp("DanText"); } }

        private int _martin; public int Martin { get { return _martin; } set { _martin = value; OnProp(); OnProp("DanText"); } }

        // ── 배팅 상태
        private string _canbet; public string CanBet { get { return _canbet; } set { _canbet = value; OnProp(); OnProp("PickText"); OnProp("BadgeColor"); } }

        private string _betside; public string BetSide { get { return _betside; } set { _betside = value; OnProp(); OnProp("PickText"); OnProp("BadgeColor"); } }

        private int _realbet; public int RealBet { get { return _realbet; } set { _realbet = value; OnProp(); OnProp("PickText"); } }

        private int _playerc; public int Playerc { get { return _playerc; } set { _playerc = value; OnProp(); OnProp("PickText"); } }

        private int _bankerc; public int Bankerc { get { return _bankerc; } set { _bankerc = value; OnProp(); OnProp("PickText"); } }

        // ── 타이머
        public string Sig { get; set; }
        private int _frameIdx = -1;
        /// <summary>
        /// Starts at -1. The property name is passed explicitly, which gives the same value
        /// CallerMemberName would.
        /// </summary>
        public int FrameIndex { get { return _frameIdx; } set { _frameIdx = value; OnProp("FrameIndex"); } }

        private int _countdown = -1;
        /// <summary>
        /// -1, the initial value, makes CountdownText empty. For example, 12 shows as "12" followed
        /// by the seconds suffix.
        /// </summary>
        public int Countdown { get { return _countdown; } set { _countdown = value; OnProp("Countdown"); OnProp("CountdownText"); } }

        public string CountdownText { get { return _countdown < 0 ? "" : _countdown + "초"; } }

        // ── 마틴 트리거 상태
        public bool TriggeredAt7 { get; set; }
        public double Accu1 { get; set; }
        public double Accu3 { get; set; }
        public double Accu4 { get; set; }

        // ── 표시용 계산 프로퍼티
        public string WL { get { return _win + "승/" + _lose + "패"; } }

        public string PickText
        {
            get
            {
                // A chosen side with a positive bet takes precedence over the open state. For
                // example, BetSide "Banker" with RealBet 15000 gives "Banker", a line break, then
                // "15,000". Otherwise "open" shows the bettable label and any other value shows
                // the waiting label.
                if (!string.IsNullOrEmpty(_betside) && _realbet > 0)
                    return _betside + "\n" + _realbet.ToString("#,0");
                if (_canbet == "open") return "배팅가능";
                return "대기";
            }
        }

        public string DanText
        {
            get
            {
                // Both counters are shown one-based. NowDan 2 with NowWin 0 gives step 3 and
                // martin 1. With NowDan 0 and LoseCount 1 the text shows martin 2, and with both
                // at 0 it is "-".
                if (_nowdan > 0) return (_nowdan + 1) + "단계/" + (_nowwin + 1) + "마틴";
                if (_lose > 0) return (_lose + 1) + "마틴";
                return "-";
            }
        }

        public SolidColorBrush BadgeColor
        {
            get
            {
                // Unlike PickText, the colour depends on BetSide alone and does not require
                // RealBet > 0. Any BetSide other than "Player" or "Banker" falls through to the
                // open and default colours, and a new brush is created on every read.
                if (_betside == "Player") return new SolidColorBrush(Color.FromRgb(29, 78, 216));
                if (_betside == "Banker") return new SolidColorBrush(Color.FromRgb(185, 28, 28));
                if (_canbet == "open") return new SolidColorBrush(Color.FromRgb(21, 128, 61));
                return new SolidColorBrush(Color.FromRgb(51, 65, 85));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName fills n with the calling property's name. Setters
        /// therefore call OnProp() for themselves and pass a name for each dependent display
        /// property.
        /// </summary>
        private void OnProp([CallerMemberName] string n = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));
    }

}
