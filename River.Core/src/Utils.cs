using System.Text;

namespace River.Core
{
    public class Utils
    {
        /// <summary>
        /// 字节数组转16进制字符串, with a space after each byte when withSpace is set.
        /// </summary>
        public static string byteToHexStr(byte[] bytes, bool withSpace)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in bytes)
            {
                hex.Append(b.ToString("X2"));
                if (withSpace)
                    hex.Append(' ');
            }
            return hex.ToString();
        }
    }
}
