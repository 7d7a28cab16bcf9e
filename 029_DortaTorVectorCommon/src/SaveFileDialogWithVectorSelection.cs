/*
 * Shows the native Win32 save dialog through GetSaveFileName and, through a hook procedure, adds a
 * "Vector:" label and a dropdown offering "I Vector" and "Q Vector" beneath the dialog's own
 * controls. ShowDialog copies the properties into an OPENFILENAME block, records the screen of the
 * active form and passes HookProc as the hook. During the modal call the hook centers and enlarges
 * the dialog on WM_INITDIALOG, creates the extra controls, reads the chosen entry into VectorType
 * when the user accepts a file, and destroys the controls on WM_DESTROY. After an OK result
 * FileName and FilterIndex hold the values the dialog returned.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.Vector.Common
{
    /// <summary>
    /// Deprectated due to a bug that causes Windows 7 to crash when it tries to clean up resources
    /// that ComboBoxes have created
    /// </summary>
    [Obsolete("Special file dialogs now crash in Windows 7", false)]
    public class SaveFileDialogWithVectorSelection
    {
        private string m_Title = "Save As";
        private string m_Filter = "";
        private string m_DefaultExt = "";
        private string m_FileName = "";
        /// <summary>
        /// The default -1 marks the index as unset; any value of 0 or less leaves nFilterIndex at 0
        /// in the native block.
        /// </summary>
        private int n_FilterIndex = -1;
        /// <summary>
        /// When false the dropdown is created disabled, so the preset VectorType cannot be changed
        /// and is read back as it was.
        /// </summary>
        private bool enableComplex = true;


        /// <summary>
        /// Mirrors the native open/save-file block field by field; sequential layout keeps the
        /// order the API expects, and CharSet.Auto matches the Auto import of GetSaveFileName so
        /// the strings use the same character width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct OPENFILENAME
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public int hInstance;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrFilter;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrCustomFilter;
            public int nMaxCustFilter;
            public int nFilterIndex;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrFile;
            public int nMaxFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrFileTitle;
            public int nMaxFileTitle;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrInitialDir;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrTitle;
            public int Flags;
            public short nFileOffset;
            public short nFileExtension;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpstrDefExt;
            public int lCustData;
            public OFNHookProcDelegate lpfnHook;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpTemplateName;
            public int pvReserved;
            public int dwReserved;
            public int FlagsEx;
        }

        // API methods
        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool GetSaveFileName(ref OPENFILENAME lpofn);
        [DllImport("Comdlg32.dll")]
        static extern Int32 CommDlgExtendedError();
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(Int32 hWnd, Int32 hWndInsertAfter, Int32 X, Int32 Y, Int32 cx, Int32 cy, UInt32 uFlags);
        [DllImport("user32.dll")]
        static extern bool GetWindowRect(Int32 hWnd, ref RECT lpRect);
        [DllImport("user32.dll")]
        static extern Int32 GetParent(Int32 hWnd);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool SetWindowText(Int32 hWnd, string lpString);
        [DllImport("user32.dll")]
        static extern Int32 SendMessage(Int32 hWnd, Int32 Msg, Int32 wParam, Int32 lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern Int32 SendMessage(Int32 hWnd, Int32 Msg, Int32 wParam, string lParam);
        [DllImport("user32.dll")]
        static extern bool DestroyWindow(Int32 hwnd);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern Int32 GetDlgItem(Int32 hDlg, Int32 nIDDlgItem);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern Int32 CreateWindowEx(Int32 dwExStyle, string lpClassName, string lpWindowName, UInt32 dwStyle, Int32 x, Int32 y, Int32 nWidth, Int32 nHeight, Int32 hWndParent, Int32 hMenu, Int32 hInstance, Int32 lpParam);
        [DllImport("user32.dll")]
        static extern bool ScreenToClient(Int32 hWnd, ref POINT lpPoint);

        // Constants
        private const Int32 OFN_ENABLEHOOK = 0x00000020;
        private const Int32 OFN_EXPLORER = 0x00080000;
        private const Int32 OFN_FILEMUSTEXIST = 0x00001000;
        private const Int32 OFN_HIDEREADONLY = 0x00000004;
        private const Int32 OFN_CREATEPROMPT = 0x00002000;
        private const Int32 OFN_NOTESTFILECREATE = 0x00010000;
        private const Int32 OFN_OVERWRITEPROMPT = 0x00000002;
        private const Int32 OFN_PATHMUSTEXIST = 0x00000800;
        private const Int32 SWP_NOSIZE = 0x0001;
        private const Int32 SWP_NOMOVE = 0x0002;
        private const Int32 SWP_NOZORDER = 0x0004;

        private const Int32 WM_INITDIALOG = 0x0110;
        private const Int32 WM_DESTROY = 0x0002;
        private const Int32 WM_SETFONT = 0x0030;
        private const Int32 WM_GETFONT = 0x0031;

        private const Int32 CBS_DROPDOWNLIST = 3;
        private const Int32 CBS_HASSTRINGS = 0x0200;

        private const Int32 CB_ADDSTRING = 0x0143;
        private const Int32 CB_SETCURSEL = 0x014E;
        private const Int32 CB_GETCURSEL = 0x0147;

        private const UInt32 WS_VISIBLE = 0x10000000;
        private const UInt32 WS_CHILD = 0x40000000;
        private const UInt32 WS_TABSTOP = 0x00010000;
        private const UInt32 WS_DISABLED = 0x08000000;

        private const Int32 CDN_FILEOK = -606;
        private const Int32 WM_NOTIFY = 0x004E;

        /// <summary>
        /// Handles of the controls created in WM_INITDIALOG; they stay 0 until then, which is what
        /// the WM_DESTROY checks rely on.
        /// </summary>
        private Int32 m_LabelHandle;
        private Int32 m_ComboHandle;
        private VectorType m_VectorType;
        /// <summary>
        /// Set by ShowDialog before the dialog opens, because the hook reads it to center the
        /// dialog.
        /// </summary>
        private Screen m_ActiveScreen;

        delegate Int32 OFNHookProcDelegate(Int32 hdlg, Int32 msg, Int32 wParam, Int32 lParam);

        private Int32 HookProc(Int32 hdlg, Int32 msg, Int32 wParam, Int32 lParam)
        {
            switch (msg)
            {
                case WM_INITDIALOG:
                    // Position dialog over the center of the current window
                    Rectangle r = m_ActiveScreen.Bounds;
                    RECT rChild = new RECT();
                    // With the Explorer style the hook receives a child dialog, so its parent is
                    // the actual dialog window that gets moved and resized.
                    Int32 hwndChild = GetParent(hdlg);
                    GetWindowRect(hwndChild, ref rChild);
                    // Centers the dialog on the screen bounds: for a screen from 0 to 1920 and a
                    // dialog 800 wide, x = (1920 + 0 - 800) / 2 = 560; y is worked out the same
                    // way from the heights.
                    Int32 x = (r.Right + r.Left - (rChild.Right - rChild.Left)) / 2;
                    Int32 y = (r.Bottom + r.Top - (rChild.Bottom - rChild.Top)) / 2;
                    // Keeps the width and adds 32 pixels of height to make room for the new row of
                    // controls.
                    SetWindowPos(hwndChild, 0, x, y, rChild.Right - rChild.Left, rChild.Bottom - rChild.Top + 32, SWP_NOZORDER);

                    // Get position of Cancel button
                    Int32 hCancel = GetDlgItem(hwndChild, 0x441);
                    RECT rCancel = new RECT();
                    GetWindowRect(hCancel, ref rCancel);
                    POINT ptCancel = new POINT();
                    ptCancel.X = rCancel.Left;
                    ptCancel.Y = rCancel.Bottom;
                    // GetWindowRect gives screen coordinates, but child windows are placed in the
                    // dialog's client coordinates, so the corner is converted.
                    ScreenToClient(hwndChild, ref ptCancel);


                    // Create label "Vector:"
                    m_LabelHandle = CreateWindowEx(0x0, "STATIC", "mylabel", WS_VISIBLE | WS_CHILD | WS_TABSTOP, ptCancel.X, ptCancel.Y + 12, 200, 100, hwndChild, 0, 0, 0);
                    SetWindowText(m_LabelHandle, "&Vector:");
                    // Copies the Cancel button's font to both new controls so they match the
                    // dialog's text.
                    Int32 nFont = SendMessage(hCancel, WM_GETFONT, 0, 0);
                    SendMessage(m_LabelHandle, WM_SETFONT, nFont, 0);

                    // Get position of filetype dropdown
                    Int32 hFiletype = GetDlgItem(hwndChild, 0x470);
                    RECT rFiletype = new RECT();
                    GetWindowRect(hFiletype, ref rFiletype);
                    POINT ptFiletypeTopLeft = new POINT();
                    ptFiletypeTopLeft.X = rFiletype.Left;
                    ptFiletypeTopLeft.Y = rFiletype.Bottom;
                    ScreenToClient(hwndChild, ref ptFiletypeTopLeft);
                    POINT ptFiletypeBottomRight = new POINT();
                    ptFiletypeBottomRight.X = rFiletype.Right;
                    ptFiletypeBottomRight.Y = rFiletype.Top;
                    ScreenToClient(hwndChild, ref ptFiletypeBottomRight);

                    // Create combobox
                    UInt32 uiStyles = WS_VISIBLE | WS_CHILD | CBS_DROPDOWNLIST | CBS_HASSTRINGS | WS_TABSTOP;
                    if (!enableComplex)
                    {
                        uiStyles = uiStyles | WS_DISABLED;
                    }
                    // The combo starts at the file-type box's left edge, 8 pixels below its
                    // bottom, and takes its width from the two converted points; the height of 100
                    // covers the dropped-down list.
                    m_ComboHandle = CreateWindowEx(0x0, "ComboBox", "mycombobox", uiStyles, ptFiletypeTopLeft.X, ptFiletypeTopLeft.Y + 8, ptFiletypeBottomRight.X - ptFiletypeTopLeft.X, 100, hwndChild, 0, 0, 0);
                    SendMessage(m_ComboHandle, WM_SETFONT, nFont, 0);
                    SendMessage(m_ComboHandle, CB_ADDSTRING, 0, "I Vector");
                    SendMessage(m_ComboHandle, CB_ADDSTRING, 0, "Q Vector");
                    // The VectorType value is used directly as the list index, so 0 selects "I
                    // Vector" and 1 "Q Vector", the order in which they were added.
                    SendMessage(m_ComboHandle, CB_SETCURSEL, (Int32)m_VectorType, 0);
                    break;
                case WM_NOTIFY:
                    {
                        NMHDR tNMHDR;
                        // lParam points to the notification header; CDN_FILEOK arrives when the
                        // user accepts a file name, while the combo still exists and can be read.
                        tNMHDR = (NMHDR)Marshal.PtrToStructure(new IntPtr(lParam), typeof(NMHDR));
                        if (tNMHDR.Code == CDN_FILEOK)
                        {
                            // CB_GETCURSEL returns the zero-based index, or -1 if nothing is
                            // selected, and that number is cast to VectorType as it stands.
                            m_VectorType = (VectorType)SendMessage(m_ComboHandle, CB_GETCURSEL, 0, 0);
                        }
                        break;
                    }
                case WM_DESTROY:
                    // Removes the extra controls when the dialog goes away; handles that were
                    // never created are still 0 and are skipped.
                    if (m_ComboHandle != 0)
                    {
                        DestroyWindow(m_ComboHandle);
                    }

                    if (m_LabelHandle != 0)
                    {
                        DestroyWindow(m_LabelHandle);
                    }
                    break;
            }
            // Returning 0 lets the dialog carry out its default handling for every message.
            return 0;
        }


        private struct POINT
        {
            public Int32 X;
            public Int32 Y;
        }
        private struct RECT
        {
            public Int32 Left;
            public Int32 Top;
            public Int32 Right;
            public Int32 Bottom;
        }
        private struct NMHDR
        {
            public Int32 HwndFrom;
            public Int32 IdFrom;
            public Int32 Code;
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        public int FilterIndex
        {
            get { return n_FilterIndex; }
            set { n_FilterIndex = value; }
        }
        public string DefaultExt
        {
            get { return m_DefaultExt; }
            set { m_DefaultExt = value; }
        }
        public string Filter
        {
            get { return m_Filter; }
            set { m_Filter = value; }
        }
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }
        public VectorType VectorType
        {
            get { return m_VectorType; }
            set { m_VectorType = value; }
        }

        public bool EnableComplex
        {
            get { return enableComplex; }
            set { enableComplex = value; }
        }

        public DialogResult ShowDialog()
        {
            OPENFILENAME OFN = new OPENFILENAME();
            // lStructSize must be set before the call so the API knows which layout of the block
            // it receives.
            OFN.lStructSize = Marshal.SizeOf(OFN);
            // Turns a WinForms-style filter into the native list of null-separated pairs, e.g.
            // "Text|*.txt|All|*.*" becomes "Text\0*.txt\0All\0*.*\0"; the marshalled string adds
            // the last terminator that ends the list.
            OFN.lpstrFilter = m_Filter.Replace('|', '\0') + '\0';
            if (n_FilterIndex > 0)
            {
                OFN.nFilterIndex = n_FilterIndex;
            }
            // The 512 trailing spaces give the dialog room to write a longer path, and nMaxFile
            // tells it the buffer length; the file title buffer below is sized the same way.
            OFN.lpstrFile = m_FileName + new string(' ', 512);
            OFN.nMaxFile = OFN.lpstrFile.Length;
            OFN.lpstrFileTitle = System.IO.Path.GetFileName(m_FileName) + new string(' ', 512);
            OFN.nMaxFileTitle = OFN.lpstrFileTitle.Length;
            OFN.lpstrTitle = m_Title;
            OFN.lpstrDefExt = m_DefaultExt;
            // Requires an active form in the application at call time; the dialog is owned by it
            // and is centered on that form's screen.
            OFN.hwndOwner = Form.ActiveForm.Handle;
            m_ActiveScreen = Screen.FromControl(Form.ActiveForm);
            // OFN_EXPLORER together with OFN_ENABLEHOOK makes the hook receive the Explorer-style
            // child dialog; OFN_OVERWRITEPROMPT asks before an existing file is replaced.
            OFN.Flags = OFN_EXPLORER | OFN_ENABLEHOOK | OFN_HIDEREADONLY | OFN_PATHMUSTEXIST | OFN_NOTESTFILECREATE | OFN_OVERWRITEPROMPT;
            OFN.lpfnHook = HookProc;

            // Check to see if OSVersion is NT
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // Windows 95/98 only works with a smaller size
                OFN.lStructSize = OFN.lStructSize - 12;
            }

            // A false result means either cancel or failure: CommDlgExtendedError returns 0 when
            // the user just closed the dialog, and any other code becomes an exception.
            if (!GetSaveFileName(ref OFN))
            {
                Int32 nCode = CommDlgExtendedError();
                if (nCode != 0)
                {
                    throw new ApplicationException("Couldn't show file open dialog - " + nCode.ToString());
                }
                else
                {
                    return DialogResult.Cancel;
                }
            }
            else
            {
                // Takes the path and the chosen filter index as the dialog returned them;
                // VectorType has already been updated by the hook on CDN_FILEOK.
                m_FileName = OFN.lpstrFile;
                n_FilterIndex = OFN.nFilterIndex;
                return DialogResult.OK;
            }
        }
    }
}
