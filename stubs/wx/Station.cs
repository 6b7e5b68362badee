// Stand-in for WX\wx.exe, the software of the wireless ordering base station (点菜宝基站), a device host
// that is not here. It does only the station's part towards PDAPrint:
// - Register: it sends message 0x0500 to the window handle it was started with, its process id as LParam.
// - Relay: each file dropped into WX/IN (UTF-8 text, one handset command as the handset sends it) is
//   written to WX/TXT/T1.txt, message 0x0500 is sent, and the reply that PDAPrint writes to
//   WX/TXT/R1.txt is appended to WX/OUT.txt. The files are taken in name order.
// Under Mono a window message from another program is an X11 ClientMessage of type
// _SWF_PostMessageAtom with the handle, message, wParam and lParam in its data.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace WX
{
    static class Station
    {
        const int WM_H = 0x0500;

        [StructLayout(LayoutKind.Sequential, Size = 192)]
        struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr l0, l1, l2, l3, l4;
        }

        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11.so.6")]
        static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent e);

        [DllImport("libX11.so.6")]
        static extern int XFlush(IntPtr display);

        static readonly Encoding Gb2312 = Encoding.GetEncoding("GB2312");

        static void Main(string[] args)
        {
            IntPtr window = new IntPtr(long.Parse(args[0]));
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            string wx = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string inbox = Path.Combine(wx, "IN");
            string t1 = Path.Combine(wx, "TXT", "T1.txt");
            string r1 = Path.Combine(wx, "TXT", "R1.txt");
            Directory.CreateDirectory(inbox);

            Send(display, window, Process.GetCurrentProcess().Id);
            while (true)
            {
                string[] files = Directory.GetFiles(inbox);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    File.Delete(r1);
                    File.WriteAllText(t1, File.ReadAllText(file, Encoding.UTF8), Gb2312);
                    Send(display, window, Process.GetCurrentProcess().Id);
                    for (int i = 0; i < 300 && !File.Exists(r1); i++)
                        Thread.Sleep(100);
                    Thread.Sleep(200);
                    string reply = File.Exists(r1) ? File.ReadAllText(r1, Gb2312) : "(no reply)\r\n";
                    File.AppendAllText(Path.Combine(wx, "OUT.txt"), Path.GetFileName(file) + "\r\n" + reply, Encoding.UTF8);
                    File.Delete(file);
                }
                Thread.Sleep(300);
            }
        }

        static void Send(IntPtr display, IntPtr window, int lParam)
        {
            XClientMessageEvent e = new XClientMessageEvent();
            e.type = 33; // ClientMessage
            e.display = display;
            e.window = window;
            e.message_type = XInternAtom(display, "_SWF_PostMessageAtom", false);
            e.format = 32;
            e.l0 = window;
            e.l1 = new IntPtr(WM_H);
            e.l2 = IntPtr.Zero;
            e.l3 = new IntPtr(lParam);
            XSendEvent(display, window, false, IntPtr.Zero, ref e);
            XFlush(display);
        }
    }
}
