/*
 * Clicking the pictureBox8 image runs the whole recognition on the UI thread. It checks VIP status
 * for the stored UserId, asks for an image file, previews it and sends it as base64 to a
 * handwriting OCR endpoint. It then writes the returned text lines into textBox1, with a wait form
 * shown for the duration. The user sees one error message whether reading, posting or parsing
 * fails.
 */
using Init.AI.Model;
using System;
using System.Drawing;
using System.Windows.Forms;
using WinformControlLibraryExtension;
using Sunny.UI;
namespace Init.AI
{
	/// <summary>
	/// Page that uploads a handwriting image, previews it, posts it as base64 JSON and lists each
	/// detected text line.
	/// </summary>
	public class FText : Sunny.UI.UIPage
	{
		private Sunny.UI.UIPanel uiPanel1;
		private Sunny.UI.UIRichTextBox textBox1;
		private PictureBox PictureBoxYuanGongXiangPian;
		private PictureBox pictureBox8;
		private OpenFileDialog openFileDialogImage;
		/// <summary>
		/// Set once by the constructor and passed to the VIP check on every click.
		/// </summary>
		public int UserId = 0;

		private bool isUpLoadPicture = false;
		private string upLoadPictureRealPos = "";
		private string upLoadPictureFormat = "";
		private System.ComponentModel.IContainer components = null;
		public FText(int userid)
		{
			InitializeComponent();
			UserId = userid;
		}

		private void pictureBox8_Click(object sender, EventArgs e)
		{
			//AI:识别
			bool IsVip = MainCLASS.userInfo.isVip(UserId);
			// A non-VIP user is stopped before the dialog opens, so no field or control changes.
			if (!IsVip)
			{
				WinformControlLibraryExtension.MessageBoxExt.Show(this,
					"您你还不是VIP，请购买VIP操作！", "错误信息", MessageBoxExtButtons.OK);
				return;
			}
			try
			{
				// Each description|pattern pair is one dialog entry, so the user filters by one
				// type at a time.
				openFileDialogImage.Filter = "*.jpg|*.jpg|*.png|*.png|*.bmp|*.bmp|*.tiff|*.tiff";
				if (openFileDialogImage.ShowDialog() == DialogResult.OK)
				{
					MainCLASS.UIForms.ShowWaitForm("系统正在处理中，请稍候...");
					// The wait form shows a fixed 50% and is not updated while the request runs.
					MainCLASS.UIForms.SetWaitFormDescription(Sunny.UI.UILocalize.SystemProcessing + 50 + "%");
					isUpLoadPicture = true;
					try
					{
						upLoadPictureRealPos = openFileDialogImage.FileName; //获取绝对路径
						string[] tempStr = upLoadPictureRealPos.Split('.');//将1.jpg拆分开。jpg赋值给格式    1赋值给姓名
						// Text after the first dot of the full path; a dot in a folder name gives
						// the wrong value and no dot throws.
						upLoadPictureFormat = tempStr[1];

						// Image.FromFile keeps the file open while the image is in use by the
						// preview; the image shown before is released once it is replaced.
						Image previous = PictureBoxYuanGongXiangPian.Image;
						PictureBoxYuanGongXiangPian.Image = Image.FromFile(upLoadPictureRealPos);
						previous?.Dispose();

						string ClientBase64 = MainCLASS.base64.ImageToBase64(upLoadPictureRealPos); //如果路径是空判断照片是否转换成了Base64  
						if (ClientBase64 != "")
						{
							// Base64 text holds no quote or backslash, so plain concatenation
							// yields valid JSON.
							string postJson = "{\"base64\":\"" + ClientBase64 + "\"}";
							var responsestr = MainCLASS.HttpRequestHelper.HttpPostRequest("http://api.speechservice.example/yuanli/GeneralHandwritingOCR", postJson);
							// Any failure parsing the reply or reading TextDetections lands in the
							// catch below and shows the file-type message.
							var Result =MainCLASS.JsonHelper.JSONToObject<Init.AI.Model.TenModel.Root>(responsestr);

							var tables = Result.TextDetections;
							// The box is cleared first. With detections "a" and "b" it ends as
							// "a\r\nb\r\n", and with none it stays empty.
							textBox1.Text = "";
							for (int i = 0; i < tables.Count; i++)
							{
								textBox1.Text += tables[i].DetectedText+"\r\n";
							}

							MainCLASS.UIForms.HideWaitForm();
						}
						// An empty base64 string leaves nothing to wait for.
						MainCLASS.UIForms.HideWaitForm();
					}
					catch
					{
						MainCLASS.UIForms.HideWaitForm();
						WinformControlLibraryExtension.MessageBoxExt.Show(this, 
							"您选择的图片不能被读取或文件类型不对！", "错误信息", MessageBoxExtButtons.OK);
					}


				}
			}
			catch (Exception)
			{
				WinformControlLibraryExtension.MessageBoxExt.Show(this, 
					"您选择的图片不能被读取或文件类型不对！", "错误信息", MessageBoxExtButtons.OK);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// pictureBox8's Click is the only event wired here, so it is the sole entry to
		/// recognition.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FText));
			uiPanel1 = new Sunny.UI.UIPanel();
			textBox1 = new Sunny.UI.UIRichTextBox();
			openFileDialogImage = new OpenFileDialog();
			PictureBoxYuanGongXiangPian = new PictureBox();
			pictureBox8 = new PictureBox();
			uiPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)PictureBoxYuanGongXiangPian).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureBox8).BeginInit();
			SuspendLayout();
			// 
			// uiPanel1
			// 
			uiPanel1.Controls.Add(textBox1);
			uiPanel1.Controls.Add(PictureBoxYuanGongXiangPian);
			uiPanel1.Controls.Add(pictureBox8);
			uiPanel1.Dock = DockStyle.Fill;
			uiPanel1.FillColor = Color.White;
			uiPanel1.Font = new Font("微软雅黑", 12F);
			uiPanel1.Location = new Point(0, 0);
			uiPanel1.Margin = new Padding(4, 5, 4, 5);
			uiPanel1.MinimumSize = new Size(1, 1);
			uiPanel1.Name = "uiPanel1";
			uiPanel1.RectColor = Color.Red;
			uiPanel1.Size = new Size(1000, 650);
			uiPanel1.Style = Sunny.UI.UIStyle.Custom;
			uiPanel1.TabIndex = 0;
			uiPanel1.TextAlignment = ContentAlignment.MiddleCenter;
			// 
			// textBox1
			// 
			textBox1.AutoScroll = true;
			textBox1.AutoWordSelection = true;
			textBox1.FillColor = Color.White;
			textBox1.Font = new Font("微软雅黑", 12F);
			textBox1.Location = new Point(549, 61);
			textBox1.Margin = new Padding(4, 5, 4, 5);
			textBox1.MinimumSize = new Size(1, 1);
			textBox1.Name = "textBox1";
			textBox1.Padding = new Padding(2);
			textBox1.Radius = 10;
			textBox1.RectColor = Color.WhiteSmoke;
			textBox1.Size = new Size(392, 357);
			textBox1.Style = Sunny.UI.UIStyle.Custom;
			textBox1.TabIndex = 36;
			textBox1.TextAlignment = ContentAlignment.MiddleCenter;
			textBox1.WordWrap = true;
			// 
			// openFileDialogImage
			// 
			openFileDialogImage.FileName = "openFileDialog1";
			// 
			// PictureBoxYuanGongXiangPian
			// 
			PictureBoxYuanGongXiangPian.Image = (Image)resources.GetObject("PictureBoxYuanGongXiangPian.Image");
			PictureBoxYuanGongXiangPian.Location = new Point(99, 61);
			PictureBoxYuanGongXiangPian.Name = "PictureBoxYuanGongXiangPian";
			PictureBoxYuanGongXiangPian.Size = new Size(341, 357);
			PictureBoxYuanGongXiangPian.SizeMode = PictureBoxSizeMode.StretchImage;
			PictureBoxYuanGongXiangPian.TabIndex = 35;
			PictureBoxYuanGongXiangPian.TabStop = false;
			// 
			// pictureBox8
			// 
			pictureBox8.Image = (Image)resources.GetObject("pictureBox8.Image");
			pictureBox8.Location = new Point(380, 500);
			pictureBox8.Name = "pictureBox8";
			pictureBox8.Size = new Size(161, 58);
			pictureBox8.SizeMode = PictureBoxSizeMode.StretchImage;
			pictureBox8.TabIndex = 34;
			pictureBox8.TabStop = false;
			pictureBox8.Click += new EventHandler(pictureBox8_Click);
			// 
			// FText
			// 
			AutoScaleDimensions = new SizeF(10F, 21F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			ClientSize = new Size(1000, 650);
			Controls.Add(uiPanel1);
			Name = "FText";
			Style = Sunny.UI.UIStyle.Custom;
			Text = "文字识别";
			uiPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)PictureBoxYuanGongXiangPian).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox8).EndInit();
			ResumeLayout(false);
		}
	}
}
