using System;
using System.Configuration;
using System.Net;
using System.Windows;
using System.Windows.Media;

namespace nsAMap
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        // The screen's DPI, used by WindowPrint to render CV0; 96 until the window is loaded.
        public double dpiX = 96d;
        public double dpiY = 96d;
        // The licence ID, written by WindowLiid.
        public string liid = "";

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            dpiX = dpi.PixelsPerInchX;
            dpiY = dpi.PixelsPerInchY;
        }

        private void mi_Print_Click(object sender, RoutedEventArgs e)
        {
            WindowPrint wp = new WindowPrint(this);
            wp.Owner = this;
            wp.ShowDialog();
        }

        private void mi_Liid_Click(object sender, RoutedEventArgs e)
        {
            WindowLiid wl = new WindowLiid(this);
            wl.Owner = this;
            wl.ShowDialog();
        }

        /// <summary>
        /// Asks the licence server (the setting LiidServer) whether liid is valid; only the answer
        /// OK accepts. Mode 1 (the ID was just typed) tells the user of a refusal.
        /// </summary>
        public bool Liid_Check(int mode)
        {
            bool ok = false;
            try
            {
                using (WebClient wc = new WebClient())
                {
                    string answer = wc.DownloadString(ConfigurationManager.AppSettings["LiidServer"] + "?liid=" + Uri.EscapeDataString(liid));
                    ok = answer == "OK";
                }
            }
            catch (WebException)
            {
                ok = false;
            }
            if (ok == false && mode == 1)
            {
                MessageBox.Show("ライセンスIDが確認できません。", this.Title);
            }
            return ok;
        }
    }
}
