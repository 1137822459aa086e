// Stand-in for the Sunny.UI control library, which no registry serves: only the members that the
// program calls, built on plain Windows Forms.
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle { Custom }

    public static class UILocalize
    {
        public static string SystemProcessing = "系统正在处理中，请稍候... ";
    }

    /// <summary>
    /// A page: a form without a frame, shown inside the main window.
    /// </summary>
    public class UIPage : Form
    {
        public UIPage()
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
        }

        public UIStyle Style { get; set; }
        public Color RectColor { get; set; }
    }

    /// <summary>
    /// A panel filled with FillColor and framed in RectColor.
    /// </summary>
    public class UIPanel : Panel
    {
        public UIStyle Style { get; set; }
        public Color RectColor { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public Color FillColor { get { return BackColor; } set { BackColor = value; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(RectColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }

    public class UIRichTextBox : RichTextBox
    {
        public UIStyle Style { get; set; }
        public Color RectColor { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public Color FillColor { get { return BackColor; } set { BackColor = value; } }
        public bool AutoScroll { get; set; }
        public int Radius { get; set; }
    }

    /// <summary>
    /// The main window, with a small wait window that a page shows while it is busy.
    /// </summary>
    public class UIForm : Form
    {
        private Form waitForm;
        private Label waitLabel;

        public void ShowWaitForm(string description)
        {
            HideWaitForm();
            waitLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = description };
            waitForm = new Form { Text = Text, Size = new Size(360, 120), ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen, FormBorderStyle = FormBorderStyle.FixedToolWindow };
            waitForm.Controls.Add(waitLabel);
            waitForm.Show(this);
            Application.DoEvents();
        }

        public void SetWaitFormDescription(string description)
        {
            if (waitForm != null)
            {
                waitLabel.Text = description;
                Application.DoEvents();
            }
        }

        public void HideWaitForm()
        {
            if (waitForm != null)
            {
                waitForm.Close();
                waitForm = null;
            }
        }
    }
}
