/*
 * Records a stream to a file by running ffmpeg as a child process, one recording at a time, held
 * in static state. Start stops any running recording, deletes the output file, builds the ffmpeg
 * command line from configured parameters and the quoted input and output paths, and keeps the
 * process's standard input. Stop asks ffmpeg to quit through that input, then sends a console
 * control event and kills the process if it is still alive. DecodingContine and RecordWatingTime
 * form a countdown that calls Stop once calls to DecodingContine cease.
 */
using System;

using System.Diagnostics;
using System.Threading;
using System.IO;
using River.BusinessCenter.slbNetwork;

namespace River.Core
{
    /// <summary>
    /// 屏幕录制辅助类
    /// </summary>
    public class RecordHelper
    {
        /// <summary>
        /// FFMPEG 进程
        /// </summary>
        private static Process _ffmpegProccess = new Process();
        /// <summary>
        /// 推流等待计数
        /// </summary>
        private static int _pushingWatingTime = 0;
        /// <summary>
        /// 录制中
        /// </summary>
        private static bool _isRecording = false;
        /// <summary>
        /// ffmpeg进程StandardInput StreamWriter
        /// </summary>
        private static StreamWriter sw = null;
        /// <summary>
        /// Kept for the log message that Stop writes.
        /// </summary>
        private static string _outFilePath;
        /// <summary>
        /// 开始录制
        /// </summary>
        /// <param name="strUrl"></param>
        /// <param name="outFilePath"></param>
        public static void Start(string strUrl, string outFilePath)
        {
            // A running recording is ended first and given one second to release the output file
            // before it is deleted.
            if (_isRecording)
            {
                Stop();
                Thread.Sleep(1000);
            }
            // An old file at the output path is then removed, so the recording always starts from
            // an empty file.
            if (File.Exists(outFilePath))
            {
                File.Delete(outFilePath);
            }
            _isRecording = true;
            _outFilePath = outFilePath;
            // 取得ffmpeg.exe执行文件所在
            var ffmpegBit = FFmpegBinariesHelper.RegisterFFmpegBinaries(true);

            ProcessStartInfo startInfo = new ProcessStartInfo(ffmpegBit);
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            // Configured options go before -i, and the default is a single space; params P, url U
            // and path O give: P -i "U" "O".
            var recordParams = (string)ConfigUtil.GetConfig(EnumConfigKey.VideoRecordParams, " ");
            startInfo.Arguments = recordParams + " -i " + QuoteArg(strUrl) + " " + QuoteArg(outFilePath);
            LogHelper.LogInfoFormat("ffmpeg:{0} {1}", ffmpegBit, startInfo.Arguments);

            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = true;
            _ffmpegProccess.StartInfo = startInfo;
            _ffmpegProccess.Start();
            // Stop sends its quit command through this writer, so Start must run before Stop can
            // act.
            sw = _ffmpegProccess.StandardInput;
        }

        /// <summary>
        /// 为命令行参数加引号
        /// </summary>
        private static string QuoteArg(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }
            // Embedded quotes are escaped with a backslash, so a"b becomes "a\"b"; null gives an
            // empty quoted argument.
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// 关闭录制
        /// </summary>
        public static void Stop()
        {
            try
            {
                if (!_isRecording)
                {
                    return;
                }

                // q is ffmpeg's interactive quit command; the one-second wait gives ffmpeg time to
                // finish writing the file.
                sw.WriteLine("q");
                Thread.Sleep(1000);

                #region 结束ffmepg进程
                WindowsAPI.AttachConsole(_ffmpegProccess.Id);
                WindowsAPI.SetConsoleCtrlHandler(IntPtr.Zero, true);
                WindowsAPI.GenerateConsoleCtrlEvent(0, 0);
                // Kill is used only if the process is still alive, and WaitForExit blocks until it
                // has gone.
                if (!_ffmpegProccess.HasExited)
                {
                    _ffmpegProccess.Kill();
                    _ffmpegProccess.WaitForExit();
                }

                WindowsAPI.FreeConsole();
                #endregion

                // Reached only when no step throws; on an exception the error is logged and
                // _isRecording stays true, so the next Start calls Stop again.
                _isRecording = false;
                LogHelper.LogInfo("推流已停止 path:" + _outFilePath);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex,"Stop推流异常");
            }
        }

        /// <summary>
        /// 推流等待时间
        /// </summary>
        private static void RecordWatingTime()
        {
            // Counts down in 30 ms steps from the value set by DecodingContine, then stops the
            // recording once the count reaches zero.
            while (_pushingWatingTime > 0)
            {
                //Interlocked减少1.
                Interlocked.Decrement(ref _pushingWatingTime);
                _pushingWatingTime--;
                Thread.Sleep(30);
            }

            Stop();
        }

        /// <summary>
        /// 推流继续
        /// </summary>
        public static void DecodingContine()
        {
            //Interlocked重置为100; a countdown that has run out is started again.
            if (Interlocked.Exchange(ref _pushingWatingTime, 100) <= 0)
            {
                // Exchange returns the old count; a value at or below zero means no countdown
                // thread is running, so a background one is started; otherwise the running thread
                // just sees the refreshed count.
                new Thread(RecordWatingTime) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// 关闭所有推流进程
        /// </summary>
        public static void CloseAllRecoding()
        {
            // Matches every process named ffmpeg regardless of case, including ones this class did
            // not start, and sends each a console control event without waiting or killing.
            Process[] ARRprocess = Process.GetProcesses();
            for (int i = 0; i < ARRprocess.Length; i++)
            {
                if (ARRprocess[i].ProcessName.ToLower() == "ffmpeg")//获得进程名
                {
                    WindowsAPI.AttachConsole(ARRprocess[i].Id);
                    WindowsAPI.SetConsoleCtrlHandler(IntPtr.Zero, true);
                    WindowsAPI.GenerateConsoleCtrlEvent(0, 0);
                    WindowsAPI.FreeConsole();
                    // Cleared only when a match is found, so the flag is unchanged if no ffmpeg
                    // process runs.
                    _isRecording = false;
                }
            }
        }
    }
}
