/*
 * Wraps MessageBox.Show with fixed captions, buttons and icons, so callers show a confirm, info,
 * error or delete prompt in one call.
 */
using System.Windows.Forms;

namespace River.Core
{
    public class MsgUtil
    {
        /// <summary>
        /// 显示确认对话框
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        public static DialogResult Confirm(string strString)
        {
            // Returns DialogResult.OK or Cancel; callers compare the result with OK to proceed.
            return MessageBox.Show(strString, "教师端", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }

        /// <summary>
        /// 弹出信息对话框
        /// </summary>
        /// <param name="strSting"></param>
        public static void Message(string strSting)
        {
            MessageBox.Show(strSting, "信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 错误对话框
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(string msg)
        {
            MessageBox.Show(msg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 删除对话框
        /// </summary>
        /// <returns></returns>
        public static DialogResult ConfirmDelete()
        {
            // A fixed delete prompt that takes no text from the caller; OK confirms.
            return MessageBox.Show("确定删除吗?", "系统提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
    }
}
