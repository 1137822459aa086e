/*
 * Drives the main form's pages as a user would, one fresh form per test. The local Service starts
 * once on a background thread and becomes the default web proxy, so the pages' requests reach it.
 * Each test invokes a page's private pictureBox8_Click by reflection, with the chosen file handed
 * to Dialogs.Answer. What Dialogs.Answer returns is compared with the message texts expected.
 */
using Init.AI;
using SpeechService;
using Sunny.UI;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The pages as the start joins them in the main window, clicked through their own handler, with
/// the recognition service's stand-in reached through the default proxy.
/// </summary>
public class ProgramTests : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which Port then reads. The field is static, so all
    /// tests share one listener.
    /// </summary>
    static readonly Service service = new Service(0);
    readonly FMain main = new FMain();

    static ProgramTests()
    {
        new Thread(service.Run) { IsBackground = true }.Start();
        // Requests made through WebRequest now go to the loopback listener with absolute URLs.
        // Serve resolves those against its base address.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + service.Port);
    }

    public ProgramTests()
    {
        // Vip is static and xUnit builds a new instance per test, so each test starts as a non-VIP
        // user. Tests that need VIP set it afterwards.
        Service.Vip = false;
        main.Show();
    }

    public void Dispose()
    {
        main.Dispose();
    }

    UIPage Page(int index)
    {
        // Relies on the form's first control being a TabControl whose pages each hold the UIPage
        // as their first control.
        return (UIPage)((TabControl)main.Controls[0]).TabPages[index].Controls[0];
    }

    static System.Collections.Generic.List<string> Click(UIPage page, string file)
    {
        // The handler is private, hence Instance|NonPublic; it gets a null sender and
        // EventArgs.Empty. An exception thrown inside reaches the test wrapped in
        // TargetInvocationException.
        return Dialogs.Answer(() => page.GetType().GetMethod("pictureBox8_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, new object[] { null, EventArgs.Empty }), file);
    }

    static string TempFile(string extension)
    {
        // The "N" format gives 32 hex digits without hyphens, so every call names a new file.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
    }

    [Fact]
    public void MainWindowHoldsBothPages()
    {
        Assert.Same(main, MainCLASS.UIForms);
        Assert.IsType<FText>(Page(0));
        Assert.IsType<Fsound>(Page(1));
    }

    [Fact]
    public void NotVip_EitherPageAsksToBuyAndStops()
    {
        Assert.Equal(new[] { "您你还不是VIP，请购买VIP操作！" }, Click(Page(0), null));
        Assert.Equal(new[] { "您还不是VIP，请购买VIP操作！" }, Click(Page(1), null));
    }

    [Fact]
    public void Handwriting_ShowsEachRecognisedLine()
    {
        Service.Vip = true;
        string image = TempFile(".png");
        using (Bitmap bitmap = new Bitmap(800, 240))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (Font font = new Font(FontFamily.GenericSansSerif, 36))
        {
            graphics.Clear(Color.White);
            graphics.DrawString("Hello there", font, Brushes.Black, 20, 30);
            graphics.DrawString("Second line", font, Brushes.Black, 20, 130);
            bitmap.Save(image, ImageFormat.Png);
        }

        // An empty list means the page showed no message at all.
        Assert.Empty(Click(Page(0), image));
        string text = ((Control)Dialogs.Field(Page(0), "textBox1")).Text;
        // Splitting on both '\r' and '\n' and dropping empty entries accepts any line ending in
        // the text box.
        Assert.Equal(new[] { "Hello there", "Second line" }, text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void Sound_ShowsFileDetailsAndTranscriptWithoutTimes()
    {
        Service.Vip = true;
        string wav = TempFile(".wav");
        // apad pads with silence and -t 3 cuts at three seconds, so the length shown must be
        // exactly "0:00:03".
        Dialogs.Run("sh", "-c \"espeak-ng --stdout 'hello world, this is a test' | ffmpeg -loglevel error -i - -af apad -t 3 " + wav + "\"");

        Assert.Empty(Click(Page(1), wav));
        Func<string, string> text = name => ((Control)Dialogs.Field(Page(1), name)).Text;
        Assert.Equal(Path.GetFileName(wav), text("name"));
        Assert.Equal(new FileInfo(wav).Length.ToString(), text("size"));
        Assert.Equal("0:00:03", text("time"));
        Assert.NotEmpty(text("txtcontent").Trim());
        // The service answers with "[start,end]text" lines, so a missing '[' shows the page
        // removed the times.
        Assert.DoesNotContain("[", text("txtcontent"));
        Assert.DoesNotContain("正在获取文件", text("txtcontent"));
    }

    [Fact]
    public void UnreadableFile_ShowsTheFileTypeMessage()
    {
        Service.Vip = true;
        foreach (string extension in new[] { ".png", ".wav" })
        {
            string file = TempFile(extension);
            File.WriteAllText(file, "not a picture or a sound");
            // Both pages must give the same message, whichever kind of unreadable file they
            // receive.
            Assert.Equal(new[] { "您选择的图片不能被读取或文件类型不对！" }, Click(Page(extension == ".png" ? 0 : 1), file));
        }
    }

    [Fact]
    public void EmptySoundFile_ClosesTheWaitForm()
    {
        Service.Vip = true;
        string file = TempFile(".wav");
        File.WriteAllText(file, "");
        Assert.Empty(Click(Page(1), file));
        // After an empty sound file the main form's waitForm must be back to null.
        Assert.Null(Dialogs.Field(main, "waitForm"));
    }
}
