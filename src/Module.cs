using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// The window calls the form makes. LockWindowUpdate only hides redrawing, so it reaches
    /// user32 on Windows alone; SendMessage answers the three edit messages the form sends from
    /// the text box itself.
    /// </summary>
    public class Module
    {
        private const int EM_SETSEL = 0x00B1;
        private const int EM_GETLINECOUNT = 0x00BA;
        private const int EM_GETFIRSTVISIBLELINE = 0x00CE;

        [DllImport("user32.dll", EntryPoint = "LockWindowUpdate")]
        private static extern bool LockWindowUpdateUser32(IntPtr hWndLock);

        public static void LockWindowUpdate(IntPtr hWndLock)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                LockWindowUpdateUser32(hWndLock);
            }
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            TextBoxBase textBox = (TextBoxBase)Control.FromHandle(hWnd);
            switch (msg)
            {
                case EM_SETSEL:
                    textBox.Select(wParam, lParam - wParam);
                    return 0;
                case EM_GETLINECOUNT:
                    return textBox.GetLineFromCharIndex(textBox.TextLength) + 1;
                case EM_GETFIRSTVISIBLELINE:
                    return textBox.GetLineFromCharIndex(textBox.GetCharIndexFromPosition(new Point(0, 0)));
            }
            return 0;
        }
    }
}
