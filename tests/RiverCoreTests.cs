/*
 * Tests the River.Core helpers against real files in the base directory. These are the counts
 * RiverAuth keeps in config.ini, the recordings RecordHelper makes with ffmpeg, the dated files
 * LogHelper writes and the MsgUtil dialogs. The tests share config.ini, record.mp4, clip.mp4 and
 * the log folder. They depend on xUnit running the tests of one class one after another.
 */
using River.Core;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class RiverCoreTests
{
    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string Output = Dir + "record.mp4";

    [Fact]
    public void RiverAuth_FreeKeysAllowTenCallsOfEachKindADay()
    {
        // Removing the file makes every count start from zero.
        File.Delete(Dir + "config.ini");
        RiverAuth auth = new RiverAuth();
        string appId, apiKey, secretKey;
        Func<bool>[] calls =
        {
            () => auth.GetOcrApiConfig(out appId, out apiKey, out secretKey),
            () => auth.GetSpeechApiConfig(false, out appId, out apiKey, out secretKey),
            () => auth.GetSpeechApiConfig(true, out appId, out apiKey, out secretKey),
        };
        foreach (Func<bool> call in calls)
        {
            for (int i = 0; i < RiverAuth.CALL_NUM; i++)
            {
                // Each of the first CALL_NUM calls must succeed without showing any message.
                Assert.Empty(Dialogs.Answer(() => Assert.True(call())));
            }
            bool allowed = true;
            // The next call must show exactly one message containing "（10）" and return false.
            Assert.Contains("（10）", Dialogs.Answer(() => allowed = call()).Single());
            Assert.False(allowed);
        }
        RiverAuth stored = new RiverAuth();
        // The refused call is counted too: ten allowed plus one refused gives 11 for each kind. A
        // fresh RiverAuth must read these counts back from the file.
        Assert.Equal(new[] { 11, 11, 11 }, new[] { stored.Ocr, stored.Speech, stored.Synthesis });
    }

    [Fact]
    public void RiverAuth_OtherKeysAreNeverCounted()
    {
        File.Delete(Dir + "config.ini");
        RiverAuth auth = new RiverAuth();
        // Runs CALL_NUM + 1 calls, one past the free limit. With a secret key other than the free
        // one, all must pass, nothing is counted and no file is written.
        for (int i = 0; i <= RiverAuth.CALL_NUM; i++)
        {
            Assert.True(auth.CheckSpeech(RiverConst.APP_ID, RiverConst.API_KEY, "paid secret key"));
        }
        Assert.Equal(0, auth.Speech);
        Assert.False(File.Exists(Dir + "config.ini"));
    }

    [Fact]
    public void RiverAuth_CountsStartAgainOnceTheDateIsADayOld()
    {
        IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Ocr, "10");
        // With today's date, a stored count of 10 is kept. Once the date is written as yesterday,
        // a new RiverAuth reads 0.
        IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Date, DateTime.Now.ToString("yyyy-MM-dd"));
        Assert.Equal(10, new RiverAuth().Ocr);
        IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Date, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Assert.Equal(0, new RiverAuth().Ocr);
    }

    /// <summary>
    /// A ten-second clip, made once.
    /// </summary>
    static string Clip()
    {
        string clip = Dir + "clip.mp4";
        if (!File.Exists(clip))
            Dialogs.Run("ffmpeg", "-loglevel error -y -f lavfi -i testsrc=duration=10:size=160x120:rate=10 " + clip);
        return clip;
    }

    static double Duration(string file)
    {
        // csv=p=0 prints only the number. InvariantCulture parses ffprobe's '.' decimal point
        // whatever the machine's culture.
        return double.Parse(Dialogs.Run("ffprobe", "-v error -show_entries format=duration -of csv=p=0 " + file), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Whether an ffmpeg is still running after the given time.
    /// </summary>
    static bool FfmpegAfter(int milliseconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Polls every 100 ms until no process named ffmpeg remains or the time runs out. With 0 it
        // checks once. Every ffmpeg on the machine counts, not only the one RecordHelper started.
        while (Process.GetProcessesByName("ffmpeg").Length > 0 && watch.ElapsedMilliseconds < milliseconds)
            Thread.Sleep(100);
        return Process.GetProcessesByName("ffmpeg").Length > 0;
    }

    [Fact]
    public void RecordHelper_StartThenStopLeavesAPlayableFile()
    {
        RecordHelper.Start(Clip(), Output);
        Thread.Sleep(2000);
        RecordHelper.Stop();
        Assert.False(FfmpegAfter(0));
        // About two seconds of recording is expected, with room for start-up and stopping delay.
        Assert.InRange(Duration(Output), 1, 4);
    }

    [Fact]
    public void RecordHelper_StopsByItselfOnceDecodingStops()
    {
        RecordHelper.Start(Clip(), Output);
        // Calls DecodingContine every 100 ms for about 2.5 s (25 × 100 ms), then stops calling it.
        for (int i = 0; i < 25; i++)
        {
            RecordHelper.DecodingContine();
            Thread.Sleep(100);
        }
        // ffmpeg must still run one second after the last call but be gone within five. The file
        // then holds about three to six seconds.
        Assert.True(FfmpegAfter(1000));
        Assert.False(FfmpegAfter(5000));
        Assert.InRange(Duration(Output), 3, 6);
    }

    [Fact]
    public void RecordHelper_CloseAllRecodingInterruptsFfmpeg()
    {
        RecordHelper.Start(Clip(), Output);
        Thread.Sleep(2000);
        RecordHelper.CloseAllRecoding();
        Assert.False(FfmpegAfter(5000));
        Assert.InRange(Duration(Output), 1, 4);
    }

    /// <summary>
    /// Logs in a domain of its own whose settings turn Debug off.
    /// </summary>
    static void LogWithDebugOff(string message)
    {
        File.WriteAllText(Dir + "debug-off.config", "<configuration><appSettings><add key=\"Debug\" value=\"false\" /></appSettings></configuration>");
        // A separate AppDomain reads its own configuration file, so ConfigurationManager there
        // sees Debug=false without changing this domain's settings.
        AppDomain domain = AppDomain.CreateDomain("debug-off", null, new AppDomainSetup { ApplicationBase = Dir, ConfigurationFile = Dir + "debug-off.config" });
        // DoCallBack takes no arguments, so the message travels through the domain's data slot.
        // LogMessage reads it from there.
        domain.SetData("message", message);
        domain.DoCallBack(LogMessage);
        AppDomain.Unload(domain);
    }

    static void LogMessage()
    {
        LogHelper.LogInfo((string)AppDomain.CurrentDomain.GetData("message"));
        LogHelper.LogError((string)AppDomain.CurrentDomain.GetData("message"));
    }

    [Fact]
    public void LogHelper_WritesDatedFilesOnlyWithDebugOn()
    {
        string day = Dir + "log/" + DateTime.Now.ToString("yyyy-MM-dd");
        string mark = Guid.NewGuid().ToString();
        LogHelper.LogInfoFormat("info {0}", mark);
        LogHelper.LogInfo(new byte[] { 0x0A, 0xFF }, mark);
        LogHelper.LogError(new InvalidOperationException("error " + mark), "caption");
        LogWithDebugOff("off " + mark);
        // Gives the log writes 2.5 seconds to reach the files before they are read.
        Thread.Sleep(2500);

        string log = File.ReadAllText(day + ".log"), error = File.ReadAllText(day + ".error");
        Assert.Contains("--info " + mark, log);
        // The byte overload must add the bytes as upper-case hex with no separator: 0x0A and 0xFF
        // become "0AFF" after the text.
        Assert.Contains("--" + mark + "0AFF", log);
        // Error lines must take the form "--caption::message".
        Assert.Contains("--caption::error " + mark, error);
        // Nothing logged in the domain with Debug off may appear in either file.
        Assert.DoesNotContain("off " + mark, log + error);
    }

    /// <summary>
    /// Logs the first message while the given file is held by another writer, then the second.
    /// </summary>
    static void LogWhileHeld(string file, Action first, Action second)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // FileShare.None keeps every other writer out of this file for both messages. The test
        // then checks that the other file still received its message.
        using (new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.None))
        {
            first();
            Thread.Sleep(2500);
            second();
            Thread.Sleep(2500);
        }
    }

    [Fact]
    public void LogHelper_AFileThatCannotBeWrittenStopsNeitherLog()
    {
        string day = Dir + "log/" + DateTime.Now.ToString("yyyy-MM-dd");
        string mark = Guid.NewGuid().ToString();
        LogWhileHeld(day + ".log", () => LogHelper.LogInfo("held"), () => LogHelper.LogError(mark));
        Assert.Contains(mark, File.ReadAllText(day + ".error"));
        LogWhileHeld(day + ".error", () => LogHelper.LogError("held"), () => LogHelper.LogInfo(mark));
        Assert.Contains(mark, File.ReadAllText(day + ".log"));
    }

    [Fact]
    public void MsgUtil_ShowsTheTextAndAnswersWithTheButtonPressed()
    {
        DialogResult result = DialogResult.None;
        // The button argument picks the button pressed, and Confirm must return it as its result.
        Assert.Equal(new[] { "继续?" }, Dialogs.Answer(() => result = MsgUtil.Confirm("继续?"), button: DialogResult.OK));
        Assert.Equal(DialogResult.OK, result);
        Dialogs.Answer(() => result = MsgUtil.Confirm("继续?"), button: DialogResult.Cancel);
        Assert.Equal(DialogResult.Cancel, result);
        Assert.Equal(new[] { "确定删除吗?" }, Dialogs.Answer(() => result = MsgUtil.ConfirmDelete(), button: DialogResult.Cancel));
        Assert.Equal(DialogResult.Cancel, result);
        // Message and Error must each show one dialog holding just the given text.
        Assert.Equal(new[] { "信息", "错误" }, Dialogs.Answer(() => { MsgUtil.Message("信息"); MsgUtil.Error("错误"); }));
    }
}
