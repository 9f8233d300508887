// Stand-in for the licence server that MainWindow.Liid_Check asks (setting LiidServer in
// src/App.config). The real server is the maker's and can't be had here, so this one always
// refuses: every request is answered NG, whatever the liid.
using System;
using System.Net;
using System.Text;

string prefix = args.Length > 0 ? args[0] : "http://localhost:8765/";
HttpListener listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine("LiidServer stand-in on " + prefix + " (always NG)");
while (true)
{
    HttpListenerContext context = listener.GetContext();
    byte[] body = Encoding.UTF8.GetBytes("NG");
    context.Response.ContentType = "text/plain";
    context.Response.ContentLength64 = body.Length;
    context.Response.OutputStream.Write(body, 0, body.Length);
    context.Response.Close();
}
