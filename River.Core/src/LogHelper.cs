/*
 * Queues log lines in memory and writes them to daily files from two background threads, one for
 * info messages and one for errors, but only when the Debug setting is true. LogInfo and LogError
 * add a timestamp to each message and enqueue it under a monitor on that message's queue. Every
 * second, each writer thread drains its queue into one block and appends it to a .log or .error
 * file named by the current date. Both writers share _loglock for the directory, write, size and
 * backup steps, and a file past 20 MB is moved to a numbered backup. Setting Runing to false ends
 * both loops after their current pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace River.Core
{
    /// <summary>
    /// 日志记录辅助类
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Info日志线程
        /// </summary>      
        private static readonly Thread _infoThread;

        /// <summary>
        /// Drains logErrorMsgs into the .error file; the static constructor starts it alongside
        /// _infoThread.
        /// </summary>
        private static readonly Thread _errorThread;

        /// <summary>
        /// Pending lines, already timestamped; each queue also serves as the monitor that guards
        /// it, and both stay null when Debug is off at type initialization.
        /// </summary>
        private static readonly Queue<string> logInfoMsgs;
        private static readonly Queue<string> logErrorMsgs;
        /// <summary>
        /// lock对象
        /// </summary>
        private static readonly object _loglock = new object();

        /// <summary>
        /// Read by both writer loops at the top of each pass; setting it to false stops them after
        /// the current pass and its one-second sleep.
        /// </summary>
        private static bool _Runing = true;

        public static bool Runing
        {
            get { return _Runing; }
            set { _Runing = value; }
        }
        /// <summary>
        /// 日志保存目录，程序目录下的log目录
        /// </summary>
        private static readonly string _logdir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"log\";

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static LogHelper()
        {
            // Threads and queues are created only when Debug is on at this point; when it is off,
            // nothing is started and this class writes no file.
            bool isDebug = ConfigUtil.GetBoolConfig(EnumConfigKey.Debug, false);
            if (!isDebug)
            {
                return;
            }

            if (_infoThread == null)
            {
                _infoThread = new Thread(_InfoMsgWriteToFile);
                logInfoMsgs = new Queue<string>();
                _infoThread.Start();
            }
            if (_errorThread == null)
            {
                _errorThread = new Thread(_ErrorMsgWriteToFile);
                logErrorMsgs = new Queue<string>();
                _errorThread.Start();
            }
        }

        /// <summary>
        /// args are applied with string.Format before LogInfo checks Debug, so formatting runs even
        /// when logging is off.
        /// </summary>
        public static void LogInfoFormat(string format, params object[] args)
        {
            LogInfo(string.Format(format, args));
        }

        /// <summary>
        /// 记录Info日志
        /// </summary>
        /// <param name="msg"></param>
        public static void LogInfo(string msg)
        {
            // Debug is read on every call, so a message is dropped rather than queued whenever the
            // setting is false.
            bool isDebug = ConfigUtil.GetBoolConfig(EnumConfigKey.Debug, false);
            if (!isDebug)
            {
                return;
            }
            Monitor.Enter(logInfoMsgs);
            // Info lines carry only the time of day, e.g. 09:05:03--started, because the file name
            // already holds the date.
            logInfoMsgs.Enqueue(string.Format("{0}--{1}", DateTime.Now.ToString("HH:mm:ss"),msg));
            Monitor.Exit(logInfoMsgs);
        }

        /// <summary>
        /// 记录Info日志
        /// </summary>
        /// <param name="data"></param>
        public static void LogInfo(byte[] data, string caption = "", bool decode = false)
        {
            StringBuilder infos = new StringBuilder();
            // caption is placed directly before the hex text with no separator; decode adds a
            // UTF-8 reading of the same bytes after it.
            infos.Append(caption + Utils.byteToHexStr(data, false));
            if (decode)
                infos.AppendFormat("解码：{0}", Encoding.UTF8.GetString(data, 0, data.Length));

            LogInfo(infos.ToString());
        }

        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="caption"></param>
        public static void LogError(Exception ex, string caption = "")
        {
            // Builds caption::message:stacktrace and passes it to the string overload.
            string errStr = FormatError(caption, ex);
            LogHelper.LogError(errStr);
        }



        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="error"></param>
        public static void LogError(string error)
        {
            bool isDebug = ConfigUtil.GetBoolConfig(EnumConfigKey.Debug, false);
            if (!isDebug)
            {
                return;
            }
            Monitor.Enter(logErrorMsgs);
            // Error lines carry the full date and time ahead of the text, joined by --.
            logErrorMsgs.Enqueue(string.Format("{0}--{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),error));
            Monitor.Exit(logErrorMsgs);
        }

        #region 线程执行方法

        /// <summary>
        /// Info日志记录
        /// </summary>
        private static void _InfoMsgWriteToFile()
        {
            while (Runing)
            {
                try
                {
                    // The path is rebuilt on each pass, so lines written after midnight go to the
                    // next day's file under the log folder of the application base.
                    string strPath = _logdir + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                    StringBuilder sbMsgs = new StringBuilder();
                    // Drains everything queued so far into one block, so a burst of calls costs
                    // one file open per second; empty strings are skipped.
                    while (logInfoMsgs.Count > 0)
                    {
                        Monitor.Enter(logInfoMsgs);
                        string msg = logInfoMsgs.Dequeue();
                        Monitor.Exit(logInfoMsgs);
                        if (!string.IsNullOrEmpty(msg))
                            sbMsgs.AppendLine(msg);
                    }

                    if (!string.IsNullOrEmpty(sbMsgs.ToString()))
                    {
                        // _loglock serializes this append with the error writer and with the size
                        // check and backup, which touch the same directory.
                        lock (_loglock)
                        {
                            if (!System.IO.Directory.Exists(_logdir))
                            {
                                System.IO.Directory.CreateDirectory(_logdir);
                            }
                            using (System.IO.StreamWriter logStream = new System.IO.StreamWriter(strPath, true))
                            {
                                logStream.WriteLine(sbMsgs.ToString());
                                logStream.Close();
                                logStream.Dispose();
                            }
                        }

                        //检测文件是否大于20M,是则备份
                        if (GetLogFileSize(strPath) > 20 * 1024)
                        {
                            // GetLogFileSize reports KB, so the limit 20 * 1024 = 20480 KB is 20
                            // MB; the file is moved to a backup, and the next pass starts a fresh
                            // file at the same path.
                            CopyToBackUp(strPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                // Any exception in the pass is swallowed; the thread sleeps one second and tries
                // again, so the loop ends only through Runing.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Error日志记录
        /// </summary>
        private static void _ErrorMsgWriteToFile()
        {
            // Same steps as the info writer, but for logErrorMsgs and a .error file.
            while (Runing)
            {
                try
                {
                    string strPath = _logdir + DateTime.Now.ToString("yyyy-MM-dd") + ".error";
                    StringBuilder sbMsgs = new StringBuilder();
                    while (logErrorMsgs.Count > 0)
                    {
                        Monitor.Enter(logErrorMsgs);
                        string msg = logErrorMsgs.Dequeue();
                        Monitor.Exit(logErrorMsgs);
                        if (!string.IsNullOrEmpty(msg))
                            sbMsgs.AppendLine(msg);
                    }

                    if (!string.IsNullOrEmpty(sbMsgs.ToString()))
                    {
                        lock (_loglock)
                        {
                            if (!System.IO.Directory.Exists(_logdir))
                            {
                                System.IO.Directory.CreateDirectory(_logdir);
                            }
                            using (System.IO.StreamWriter logStream = new System.IO.StreamWriter(strPath, true))
                            {
                                logStream.WriteLine(sbMsgs.ToString());
                                logStream.Close();
                                logStream.Dispose();
                            }
                        }

                        //检测文件是否大于20M,是则备份
                        if (GetLogFileSize(strPath) > 20 * 1024)
                        {
                            CopyToBackUp(strPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                System.Threading.Thread.Sleep(1000);
            }
        }


        #endregion

        #region 文件辅助方法

        /// <summary>
        /// 获取日志文件大小
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns>单位/KB</returns>
        private static long GetLogFileSize(string strFilePath)
        {
            // Size is in whole KB by integer division, so a 1500-byte file gives 1; a missing file
            // or any error gives 0, which never triggers a backup.
            long lSize = 0;
            try
            {
                if (System.IO.File.Exists(strFilePath))
                {
                    lock (_loglock)
                    {
                        // FileMode.Open requires an existing file, which the Exists check above
                        // ensures.
                        System.IO.FileStream logStream = new System.IO.FileStream(strFilePath, System.IO.FileMode.Open);
                        lSize = (logStream.Length / 1024);
                        logStream.Close();
                        logStream.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return lSize;
        }

        /// <summary>
        /// 拷贝至一个备份的文件
        /// </summary>
        /// <param name="strFilePath"></param>
        private static void CopyToBackUp(string strFilePath)
        {
            try
            {
                int ncount = 0;
                string FilePath = "";
                lock (_loglock)
                {
                    // Finds the first free number: for a.log it tries a.log.bak1.bak, then
                    // a.log.bak2.bak, and so on, so older backups are never overwritten.
                    do
                    {
                        ncount++;
                        FilePath = strFilePath + ".bak" + ncount + ".bak";
                    }
                    while (System.IO.File.Exists(FilePath));

                    // Copy and delete both run under the lock, so no writer can append between the
                    // two steps; if the copy throws, the delete is skipped and the original file
                    // stays in place.
                    System.IO.File.Copy(strFilePath, FilePath);
                    System.IO.File.Delete(strFilePath);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region 静态方法

        /// <summary>
        /// 格式化异常信息
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string FormatError(string caption, Exception ex)
        {
            // Result is caption::message:stacktrace, e.g. Load::File not found: followed by the
            // stack trace; ex must be non-null.
            return string.Format("{0}::{1}:{2}", caption, ex.Message, ex.StackTrace);
        }


        #endregion
    }
}
