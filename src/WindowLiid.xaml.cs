/*
 * Collects a single code typed by the user in a small, fixed-size dialog that stays above other
 * windows. The text is normalised and written into the owner's liid field, and owner.Liid_Check(1)
 * then decides whether the dialog closes. A second button opens a web page and closes the dialog.
 */
using System;
using System.Windows;

namespace nsAMap
{
    /// <summary>
    /// WindowLiid.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowLiid : Window
    {
        private MainWindow owner;

        public WindowLiid(MainWindow mw)
        {
            InitializeComponent();
            owner = mw;
            this.ResizeMode = ResizeMode.NoResize;
            this.Topmost = true;
        }

        /// <summary>
        /// Each activation puts the caret in the text box, so the user can type without clicking
        /// first.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            tx_Liid.Focus();
        }

        private void bu_Liid_Click(object sender, RoutedEventArgs e)
        {
            Liid_Input();
        }

        private void tx_Liid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return submits; any other key is left to the text box as normal input.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Liid_Input();
            }
        }

        private void Liid_Input()
        {
            // Every kind of whitespace is stripped, the full-width space included, so pasted codes
            // with stray spaces still match.
            tx_Liid.Text = tx_Liid.Text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "").Replace("　", "");
            // Full-width characters are narrowed and then uppercased, so "ａｂ１" becomes "AB1".
            owner.liid = Microsoft.VisualBasic.Strings.StrConv(Microsoft.VisualBasic.Strings.StrConv(tx_Liid.Text, Microsoft.VisualBasic.VbStrConv.Narrow), Microsoft.VisualBasic.VbStrConv.Uppercase);
            // When the check fails the dialog stays open, so the user can correct the entry.
            if (owner.Liid_Check(1) == true)
            {
                this.Close();
            }
        }

        private void bu_weldevo_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.weldevo.jp");
            this.Close();
        }
    }
}
