/*
 * Prints the owner's CV0 canvas as one page. The constructor fills the printer, paper-size,
 * orientation and copy-count lists, preselecting the system default printer when it is among the
 * installed ones. The print button resolves the chosen printer to a queue, on its own server for a
 * shared printer. PaperSize_Set and the copy count shape the print ticket. The canvas is then
 * rendered to a bitmap at the owner's DPI, scaled into the printable area and sent to the queue,
 * after which the queue and servers are disposed and the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Printing;

namespace nsAMap
{
    /// <summary>
    /// WindowPrint.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowPrint : Window
    {
        private MainWindow owner;

        public WindowPrint(MainWindow mw)
        {
            InitializeComponent();
            owner = mw;
            this.ResizeMode = ResizeMode.NoResize;
            this.Topmost = true;

            // The server is used only to read the default printer's name, and it is disposed
            // before the installed list is read.
            LocalPrintServer lpServer = new LocalPrintServer();
            // FullName is \\server\printer for a shared network printer, as InstalledPrinters lists it;
            // there is no default queue when no printer is installed.
            PrintQueue defaultQueue = lpServer.DefaultPrintQueue;
            string defaultPrinter = defaultQueue?.FullName;
            defaultQueue?.Dispose();
            lpServer.Dispose();
            foreach (string pName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                cb_Printer.Items.Add(pName);
                if (pName == defaultPrinter)
                    cb_Printer.SelectedItem = pName;
            }
            // When the default printer isn't in the list, the first installed printer is selected
            // instead.
            if (cb_Printer.SelectedIndex == -1) cb_Printer.SelectedIndex = 0;
            cb_Size.Items.Add("A3");
            cb_Size.Items.Add("A4");
            cb_Size.Items.Add("A5");
            cb_Size.Items.Add("A6");
            cb_Size.Items.Add("B4");
            cb_Size.Items.Add("B5");
            cb_Size.Items.Add("はがき");
            cb_Size.Items.Add("L2判");
            cb_Size.Items.Add("L判");
            cb_Size.Items.Add("名刺");
            // Index 1 is A4, the default size.
            cb_Size.SelectedIndex = 1;
            cb_Direction.Items.Add("縦長");
            cb_Direction.Items.Add("横長");
            cb_Direction.SelectedIndex = 0;
            // Copies run from 1 to 100, and the first entry (1) is the default.
            for (int i = 1; i < 101; i++) cb_Copy.Items.Add(i.ToString());
            cb_Copy.SelectedIndex = 0;
        }

        private void bu_Print_Click(object sender, RoutedEventArgs e)
        {
            // With no printer installed there is none selected to print to.
            if (cb_Printer.SelectedItem == null) return;
            PrintDialog pd = new PrintDialog();
            LocalPrintServer lpServer = new LocalPrintServer();

            // A shared network printer is listed as \\server\printer; its queue is on that server.
            string pName = cb_Printer.SelectedItem.ToString();
            // For "\\srv\p", sep is 5, so the server is "\\srv" and the queue is "p". For a local
            // "MyPrinter", sep is -1 and Substring(0) keeps the whole name, so the local server is
            // used.
            int sep = pName.LastIndexOf('\\');
            PrintServer pServer = pName.StartsWith(@"\\") ? new PrintServer(pName.Substring(0, sep)) : lpServer;
            pd.PrintQueue = pServer.GetPrintQueue(pName.Substring(sep + 1));

            PrintTicket ticket = pd.PrintTicket;
            PaperSize_Set(ticket);
            // The list holds only the numbers 1 to 100, so the parse always succeeds.
            ticket.CopyCount = int.Parse(cb_Copy.SelectedItem.ToString());

            // print
            // This uses the owner's canvas itself, not a copy, so its own clip is put back after
            // rendering.
            Canvas canvas = owner.CV0;
            Geometry viewClip = canvas.Clip;
            // The clip is in canvas units; the bitmap's size is scaled from 96 DIPs to device pixels,
            // so at dpiX 144 a 1000-wide canvas becomes 1500 pixels.
            canvas.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, canvas.Width, canvas.Height) };

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(canvas.Width * owner.dpiX / 96d), (int)(canvas.Height * owner.dpiY / 96d), owner.dpiX, owner.dpiY, PixelFormats.Pbgra32);
            rtb.Render(canvas);
            // The view's own clip is put back straight after rendering, so the on-screen canvas is
            // unchanged.
            canvas.Clip = viewClip;

            Image viewImage = new Image();
            viewImage.HorizontalAlignment = HorizontalAlignment.Stretch;
            viewImage.VerticalAlignment = VerticalAlignment.Stretch;
            viewImage.Stretch = Stretch.Uniform;
            // The margin is 5% of the canvas width, so a 1000-wide canvas gets 50 units on each
            // side. Uniform stretch keeps the aspect ratio within the page.
            viewImage.Margin = new Thickness(canvas.Width * 0.05);
            viewImage.Source = rtb;

            Size pageSize = new Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight);
            // The image is never shown in a window, so its layout is run by hand against the
            // printable area before it is printed.
            viewImage.Measure(pageSize);
            viewImage.Arrange(new Rect(pageSize));
            pd.PrintVisual(viewImage, owner.Title);
            pd.PrintQueue.Dispose();
            // A server created for a shared printer is disposed here, but the local server is
            // disposed on the next line, not here.
            if (pServer != lpServer) pServer.Dispose();
            lpServer.Dispose();
            this.Close();
        }

        /// <summary>
        /// Maps the displayed size name to a media size, falling back to A4 for any unmatched text.
        /// The first orientation entry gives portrait; any other gives landscape.
        /// </summary>
        private void PaperSize_Set(PrintTicket ticket)
        {
            PageMediaSizeName pSize = PageMediaSizeName.ISOA4;
            switch (cb_Size.SelectedItem.ToString())
            {
                case "A3":
                    pSize = PageMediaSizeName.ISOA3;
                    break;
                case "A4":
                    pSize = PageMediaSizeName.ISOA4;
                    break;
                case "A5":
                    pSize = PageMediaSizeName.ISOA5;
                    break;
                case "A6":
                    pSize = PageMediaSizeName.ISOA6;
                    break;
                case "B4":
                    pSize = PageMediaSizeName.JISB4;
                    break;
                case "B5":
                    pSize = PageMediaSizeName.JISB5;
                    break;
                case "はがき":
                    pSize = PageMediaSizeName.JapanHagakiPostcard;
                    break;
                case "L2判":
                    pSize = PageMediaSizeName.Japan2LPhoto;
                    break;
                case "L判":
                    pSize = PageMediaSizeName.JapanLPhoto;
                    break;
                case "名刺":
                    pSize = PageMediaSizeName.BusinessCard;
                    break;
                default:
                    pSize = PageMediaSizeName.ISOA4;
                    break;
            }
            ticket.PageMediaSize = new PageMediaSize(pSize);
            if (cb_Direction.SelectedIndex == 0) ticket.PageOrientation = PageOrientation.Portrait;
            else ticket.PageOrientation = PageOrientation.Landscape;
        }
    }
}
