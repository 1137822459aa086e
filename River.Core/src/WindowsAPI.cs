/*
 * Declares kernel32 console functions for P/Invoke. Each returns false on failure, and
 * SetLastError lets the caller read the reason through Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace River.Core
{
    /// <summary>
    /// kernel32 console calls, used to send Ctrl+C to ffmpeg.
    /// </summary>
    public class WindowsAPI
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetConsoleCtrlHandler(IntPtr handlerRoutine, bool add);

        /// <summary>
        /// A process group of zero sends the event to every process sharing the calling console.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GenerateConsoleCtrlEvent(uint dwCtrlEvent, uint dwProcessGroupId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeConsole();
    }
}
