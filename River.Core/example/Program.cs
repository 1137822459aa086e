using System;
using System.IO;
using System.Threading;

namespace River.Core.Example
{
    /// <summary>
    /// Records the input named on the command line into record.mp4 beside the program for five
    /// seconds, then asks for an OCR call under the daily quota of the free test account.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string outFile = AppDomain.CurrentDomain.BaseDirectory + "record.mp4";
            LogHelper.LogInfo("录制开始 " + args[0]);
            RecordHelper.Start(args[0], outFile);
            Thread.Sleep(5000);
            RecordHelper.Stop();

            string appId, apiKey, secretKey;
            bool allowed = RiverAuth.Instant.GetOcrApiConfig(out appId, out apiKey, out secretKey);
            LogHelper.LogInfoFormat("OCR {0}: 今日第{1}次", allowed ? "允许" : "拒绝", RiverAuth.Instant.Ocr);
            MsgUtil.Message(string.Format("录制完成: {0} ({1} bytes)\nOCR {2}: 今日第{3}次", outFile, new FileInfo(outFile).Length, allowed ? "允许" : "拒绝", RiverAuth.Instant.Ocr));
            // The log threads end after their next pass.
            LogHelper.Runing = false;
        }
    }
}
