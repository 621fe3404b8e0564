/*
 * Holds process-wide session state in static fields: LoginWindow fills them after a successful
 * login and later screens read them. App adds no code beyond its markup, which opens LoginWindow
 * at startup.
 */
using System.Windows;


namespace WarBet
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }

    public static class GlobalVariables
    {
        public static readonly string ServerUrl =
            System.Environment.GetEnvironmentVariable("SERVER_URL") ?? "ws://203.0.113.10:9111";
        public static readonly string LoginUrl =
            System.Environment.GetEnvironmentVariable("LOGIN_URL") ?? "https://login.example/evo/member.php";
        public static string userid = "";
        public static string usertoken = "";
        public static string usesite1 = "";
        public static string usesite2 = "";
        public static string roominfo = "";
        public static string istester = "";
    }
}
