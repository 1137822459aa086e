// Stand-in for the remote recognition service at http://api.speechservice.example/, a server that
// can't be had here: the routes that the program calls, reached through http_proxy. Handwriting goes
// to tesseract, audio to ffmpeg and pocketsphinx. Billing is not rebuilt: nobody is VIP unless a
// test's own call sets Vip.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace SpeechService
{
    public class Service
    {
        public static bool Vip;
        private static readonly ConcurrentDictionary<string, Task<string>> tasks = new ConcurrentDictionary<string, Task<string>>();
        private static int lastTaskId;
        private readonly TcpListener listener;

        public static void Main(string[] args)
        {
            new Service(int.Parse(args[0])).Run();
        }

        public Service(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Run()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string[] request = reader.ReadLine().Split(' ');
                int length = 0;
                for (string header = reader.ReadLine(); header != ""; header = reader.ReadLine())
                {
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(header.Substring(15).Trim());
                    else if (header.Equals("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                }
                char[] body = new char[length];
                reader.ReadBlock(body, 0, length);

                // Through a proxy the request names the whole URL; asked directly, only its path.
                Uri url = new Uri(new Uri("http://api.speechservice.example/"), request[1]);
                string status = "200 OK", reply;
                try
                {
                    reply = Answer(url, new string(body));
                    if (reply == null)
                        status = "404 Not Found";
                }
                catch (Exception ex)
                {
                    status = "500 Internal Server Error";
                    reply = ex.Message;
                }
                byte[] content = Encoding.UTF8.GetBytes(reply ?? "");
                Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(content, 0, content.Length);
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Answer(Uri url, string body)
        {
            switch (url.AbsolutePath)
            {
                case "/user/isVip":
                    return Vip ? "true" : "false";
                case "/yuanli/GeneralHandwritingOCR":
                    string text = Run("tesseract", Quote(Upload(body)) + " stdout");
                    var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l != "");
                    return JsonConvert.SerializeObject(new { TextDetections = lines.Select(l => new { DetectedText = l }) });
                case "/pcsoundtotext/Index":
                    string audio = Upload(body);
                    string id = Interlocked.Increment(ref lastTaskId).ToString();
                    tasks[id] = Task.Run(() => Transcribe(audio));
                    return id;
                case "/pcsoundtotext/queryText":
                    Task<string> task = tasks[Regex.Match(url.Query, @"taskid=(\d+)").Groups[1].Value];
                    string result = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
                    return JsonConvert.SerializeObject(new { Data = new { StatusStr = !task.IsCompleted ? "running" : task.IsFaulted ? "failed" : "success", Result = result } });
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes the file of a {"base64":…} body to a temporary file and gives its path.
        /// </summary>
        private static string Upload(string body)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Convert.FromBase64String((string)JObject.Parse(body)["base64"]));
            return path;
        }

        /// <summary>
        /// One line for each utterance: [start,end]text, times in seconds.
        /// </summary>
        private static string Transcribe(string audio)
        {
            string wav = audio + ".wav";
            Run("ffmpeg", "-loglevel error -y -i " + Quote(audio) + " -ar 16000 -ac 1 " + Quote(wav));
            string output = Run("pocketsphinx_continuous", "-logfn /dev/null -time yes -infile " + Quote(wav));
            StringBuilder result = new StringBuilder();
            foreach (Match m in Regex.Matches(output, @"^(.*)\n<s> ([\d.]+) .*\n(?:.*\n)*?</s> [\d.]+ ([\d.]+) ", RegexOptions.Multiline))
            {
                result.AppendFormat("[{0},{1}]{2}\n", m.Groups[2].Value, m.Groups[3].Value, m.Groups[1].Value);
            }
            return result.ToString();
        }

        private static string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " failed with exit code " + process.ExitCode);
                return output;
            }
        }

        private static string Quote(string path)
        {
            return "\"" + path + "\"";
        }
    }
}
