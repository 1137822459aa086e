using System;
using System.IO;
using River.Core;

namespace River.BusinessCenter.slbNetwork
{
    public class FFmpegBinariesHelper
    {
        /// <summary>
        /// The folder of the FFmpegPath setting (beside the program when relative), or with fullPath
        /// the ffmpeg program in it.
        /// </summary>
        public static string RegisterFFmpegBinaries(bool fullPath)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigUtil.GetConfigStr(EnumConfigKey.FFmpegPath) ?? "");
            if (!fullPath)
            {
                return folder;
            }
            string program = EnumFfmpeg.ffmpeg.ToString();
            return Path.Combine(folder, Environment.OSVersion.Platform == PlatformID.Win32NT ? program + ".exe" : program);
        }
    }
}
