/*
 * A page that lets a VIP user pick an mp3, wav or wma file, shows its name, byte size and
 * duration, and sends it as base64 JSON to a speech-to-text service. The service replies with a
 * task id, which the click handler polls until the transcript is ready; it then writes the text
 * into the text box. All of this runs in the click handler on the UI thread, with the wait form
 * shown around the slow steps. The upload fields are set again on each pick.
 */
using Init.AI.Model;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WinformControlLibraryExtension;
using Sunny.UI;
namespace Init.AI
{
	public class Fsound : Sunny.UI.UIPage
	{
		private Sunny.UI.UIPanel uiPanel1;
		private Sunny.UI.UIRichTextBox txtcontent;
		private PictureBox pictureBox8;
		private OpenFileDialog openFileDialogSound;
		private Sunny.UI.UIPanel uiPanel2;
		private Label label8;
		private Label label7;
		private Label time;
		private Label size;
		private Label lbl5;
		private Label name;
		private Label lbltime;
		/// <summary>
		/// Set by the constructor and used for the VIP check before any file is chosen.
		/// </summary>
		public int UserId = 0;

		private bool isUpLoadSound = false;
		private string upLoadSoundRealPos = "";
		private string upLoadSoundFormat = "";
		private string api = "http://api.speechservice.example/";
		private System.ComponentModel.IContainer components = null;
		public Fsound(int userid)
		{
			InitializeComponent();
			UserId = userid;
		}

		private void pictureBox8_Click(object sender, EventArgs e)
		{
			// A non-VIP user gets a message and the method returns before the file dialog opens.
			bool IsVip = MainCLASS.userInfo.isVip(UserId);
			if (!IsVip)
			{
				WinformControlLibraryExtension.MessageBoxExt.Show(this, 
					"您还不是VIP，请购买VIP操作！", "错误信息", MessageBoxExtButtons.OK);
				return;
			}
			try
			{
				openFileDialogSound.Filter = "*.mp3|*.mp3|*.wav|*.wav|*.wma|*.wma";
				if (openFileDialogSound.ShowDialog() == DialogResult.OK)
				{

					isUpLoadSound = true;

					try
					{
						MainCLASS.UIForms.ShowWaitForm("系统正在处理中，请稍候...");
						upLoadSoundRealPos = openFileDialogSound.FileName; //获取绝对路径
						// Takes the piece after the first dot, e.g. "D:\a\clip.mp3" gives "mp3". A
						// path with no dot throws here and lands in the inner catch.
						string[] tempStr = upLoadSoundRealPos.Split('.');//将1.jpg拆分开。jpg赋值给格式    1赋值给姓名
						upLoadSoundFormat = tempStr[1];


						var fileFullName = upLoadSoundRealPos;
						var filePath = Path.GetDirectoryName(fileFullName);//路径
						var fileName = Path.GetFileName(fileFullName);//带拓展名
						FileInfo f = new FileInfo(fileFullName);
						fileName = f.Name;
						name.Text = fileName;
						//时长
						Shell32.ShellClass sh = new Shell32.ShellClass();
						Shell32.Folder dir = sh.NameSpace(filePath);
						Shell32.FolderItem item = dir.ParseName(fileName);
						// Searches the item's details text for the first h:mm:ss pattern, e.g.
						// 0:03:25. With no match the label is left empty.
						string r = System.Text.RegularExpressions.Regex.Match(dir.GetDetailsOf(item, -1), @"\d:\d{2}:\d{2}").Value;
						size.Text = f.Length.ToString(); //大小
						time.Text = r;//时长

						string ClientBase64 = MainCLASS.base64.FileToBase64String(fileFullName); //如果路径是空判断照片是否转换成了Base64  

						txtcontent.Text = string.Format("正在获取文件,请耐心等待.....");
						if (ClientBase64 != "")
						{
							// Concatenation is enough here because base64 holds only letters,
							// digits, '+', '/' and '=', none of which need JSON escaping.
							string postJson = "{\"base64\":\"" + ClientBase64 + "\"}";
							var responsestr = MainCLASS.HttpRequestHelper.HttpPostRequest(api + "pcsoundtotext/Index", postJson);
							if (!string.IsNullOrEmpty(responsestr))
							{
								// The reply body is the task id. A non-numeric reply throws
								// FormatException, which the inner catch handles. The query below
								// sends the raw reply text.
								var taskid = ulong.Parse(responsestr);
								string res = string.Empty;
								int progress = 10;
								// Polls once a second on the UI thread until the task reports
								// success; a failed task, or one not done after about ten minutes,
								// ends in the catch below.
								while (true)
								{
									// Progress starts at 20 on the first round and is shown as at
									// most 90% until the task is done.
									progress += 10;
									MainCLASS.UIForms.SetWaitFormDescription(Sunny.UI.UILocalize.SystemProcessing + Math.Min(progress, 90) + "%");
									//其他得话接续轮询文件处理 ，查看是否完成
									res = MainCLASS.HttpRequestHelper.HttpGetRequest(api + "pcsoundtotext/queryText?taskid=" + responsestr);
									var soundRoot = MainCLASS.JsonHelper.JSONToObject<SoundRoot>(res);
									//如果成功的话将转换文字填写到文本框中 和 结束等待窗口
									if (soundRoot.Data.StatusStr == "success")
									{
										// Each transcript line keeps only the text after its first
										// ']', e.g. "[0:01]hello" becomes "hello". Lines with no
										// ']', or with ']' as the first character, are dropped.
										string[] lstr = Regex.Split(soundRoot.Data.Result, "\n", RegexOptions.IgnoreCase);
										txtcontent.Text = "";
										for (int i = 0; i < lstr.Length; i++)
										{
											int index = lstr[i].IndexOf(']');
											if (index > 0)
											{
												txtcontent.Text += lstr[i].Substring(index + 1) + "\r\n";
											}
										}
										MainCLASS.UIForms.HideWaitForm();
										break;
									}
									if (soundRoot.Data.StatusStr == "failed" || progress > 6000)
									{
										// Carries the status as its message into the inner catch,
										// which closes the wait form.
										throw new InvalidOperationException(soundRoot.Data.StatusStr);
									}
									Thread.Sleep(1000);
								}
							}

						}
						// An empty file or an empty reply leaves nothing to wait for.
						MainCLASS.UIForms.HideWaitForm();
					}
					catch (Exception ex)
					{
						// Needed because the exception skipped the normal HideWaitForm call.
						MainCLASS.UIForms.HideWaitForm();
						//显示错误信息
						WinformControlLibraryExtension.MessageBoxExt.Show(this, 
							"您选择的图片不能被读取或文件类型不对！", "提示", MessageBoxExtButtons.OK);
					}


				}
			}
			catch (Exception ex)
			{

				// Reached for errors outside the inner try, such as the file dialog failing.
				WinformControlLibraryExtension.MessageBoxExt.Show(this, 
					"程序出现异常！", "提示", MessageBoxExtButtons.OK);
			}
		}
		/// <summary>
		/// Appends through FormUtils.InvokeDele so it can be called off the UI thread, then moves
		/// the caret to the end so the newest text stays in view.
		/// </summary>
		private void ShowStatusText(string msg, bool checkShow = false, bool skiptime = false)
		{
			FormUtils.InvokeDele(this, () =>
			{
				txtcontent.AppendText(msg);
				txtcontent.Select(txtcontent.Text.Length, 0);
				txtcontent.ScrollToCaret();
			});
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
		/// Places the file-info labels on the left, the transcript box on the right and the
		/// clickable picture below them, and wires its click to the upload handler.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Fsound));
			uiPanel1 = new Sunny.UI.UIPanel();
			txtcontent = new Sunny.UI.UIRichTextBox();
			pictureBox8 = new PictureBox();
			openFileDialogSound = new OpenFileDialog();
			uiPanel2 = new Sunny.UI.UIPanel();
			label8 = new Label();
			label7 = new Label();
			time = new Label();
			size = new Label();
			lbl5 = new Label();
			name = new Label();
			lbltime = new Label();
			uiPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox8).BeginInit();
			uiPanel2.SuspendLayout();
			SuspendLayout();
			// 
			// uiPanel1
			// 
			uiPanel1.Controls.Add(uiPanel2);
			uiPanel1.Controls.Add(txtcontent);
			uiPanel1.Controls.Add(pictureBox8);
			uiPanel1.Dock = DockStyle.Fill;
			uiPanel1.FillColor = Color.White;
			uiPanel1.Font = new Font("微软雅黑", 12F);
			uiPanel1.Location = new Point(0, 0);
			uiPanel1.Margin = new Padding(4, 5, 4, 5);
			uiPanel1.MinimumSize = new Size(1, 1);
			uiPanel1.Name = "uiPanel1";
			uiPanel1.RectColor = Color.FromArgb(192, 0, 0);
			uiPanel1.Size = new Size(1000, 650);
			uiPanel1.Style = Sunny.UI.UIStyle.Custom;
			uiPanel1.TabIndex = 0;
			uiPanel1.TextAlignment = ContentAlignment.MiddleCenter;
			// 
			// txtcontent
			// 
			txtcontent.AutoScroll = true;
			txtcontent.AutoWordSelection = true;
			txtcontent.FillColor = Color.White;
			txtcontent.Font = new Font("微软雅黑", 12F);
			txtcontent.Location = new Point(509, 77);
			txtcontent.Margin = new Padding(4, 5, 4, 5);
			txtcontent.MinimumSize = new Size(1, 1);
			txtcontent.Name = "txtcontent";
			txtcontent.Padding = new Padding(2);
			txtcontent.Radius = 10;
			txtcontent.RectColor = Color.LightGray;
			txtcontent.Size = new Size(436, 343);
			txtcontent.Style = Sunny.UI.UIStyle.Custom;
			txtcontent.TabIndex = 51;
			txtcontent.TextAlignment = ContentAlignment.MiddleCenter;
			txtcontent.WordWrap = true;
			// 
			// pictureBox8
			// 
			pictureBox8.Image = (Image)resources.GetObject("pictureBox8.Image");
			pictureBox8.Location = new Point(429, 479);
			pictureBox8.Name = "pictureBox8";
			pictureBox8.Size = new Size(121, 47);
			pictureBox8.SizeMode = PictureBoxSizeMode.StretchImage;
			pictureBox8.TabIndex = 43;
			pictureBox8.TabStop = false;
			pictureBox8.Click += new EventHandler(pictureBox8_Click);
			// 
			// openFileDialogSound
			// 
			openFileDialogSound.FileName = "openFileDialog1";
			// 
			// uiPanel2
			// 
			uiPanel2.Controls.Add(label8);
			uiPanel2.Controls.Add(label7);
			uiPanel2.Controls.Add(time);
			uiPanel2.Controls.Add(size);
			uiPanel2.Controls.Add(lbl5);
			uiPanel2.Controls.Add(name);
			uiPanel2.Controls.Add(lbltime);
			uiPanel2.Font = new Font("微软雅黑", 12F);
			uiPanel2.Location = new Point(51, 77);
			uiPanel2.Margin = new Padding(4, 5, 4, 5);
			uiPanel2.MinimumSize = new Size(1, 1);
			uiPanel2.Name = "uiPanel2";
			uiPanel2.RectColor = Color.WhiteSmoke;
			uiPanel2.Size = new Size(412, 343);
			uiPanel2.Style = Sunny.UI.UIStyle.Custom;
			uiPanel2.TabIndex = 58;
			uiPanel2.TextAlignment = ContentAlignment.MiddleCenter;
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			label8.Location = new Point(4, 54);
			label8.Name = "label8";
			label8.Size = new Size(70, 12);
			label8.TabIndex = 61;
			label8.Text = "文件名称：";
			// 
			// label7
			// 
			label7.AutoSize = true;
			label7.FlatStyle = FlatStyle.Flat;
			label7.Font = new Font("仿宋", 10.5F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			label7.ForeColor = SystemColors.ControlDarkDark;
			label7.Location = new Point(3, 12);
			label7.Name = "label7";
			label7.Size = new Size(67, 14);
			label7.TabIndex = 58;
			label7.Text = "文件信息";
			// 
			// time
			// 
			time.AutoSize = true;
			time.Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			time.ForeColor = Color.LightCoral;
			time.Location = new Point(72, 127);
			time.Name = "time";
			time.Size = new Size(31, 12);
			time.TabIndex = 64;
			time.Text = "未知";
			// 
			// size
			// 
			size.AutoSize = true;
			size.Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			size.ForeColor = Color.LightCoral;
			size.Location = new Point(72, 91);
			size.Name = "size";
			size.Size = new Size(31, 12);
			size.TabIndex = 63;
			size.Text = "未知";
			// 
			// lbl5
			// 
			lbl5.AutoSize = true;
			lbl5.Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			lbl5.Location = new Point(3, 91);
			lbl5.Name = "lbl5";
			lbl5.Size = new Size(70, 12);
			lbl5.TabIndex = 59;
			lbl5.Text = "文件大小：";
			// 
			// name
			// 
			name.AutoSize = true;
			name.Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			name.ForeColor = Color.LightCoral;
			name.Location = new Point(72, 54);
			name.Name = "name";
			name.Size = new Size(31, 12);
			name.TabIndex = 62;
			name.Text = "未知";
			// 
			// lbltime
			// 
			lbltime.AutoSize = true;
			lbltime.Font = new Font("宋体", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
			lbltime.Location = new Point(4, 127);
			lbltime.Name = "lbltime";
			lbltime.Size = new Size(70, 12);
			lbltime.TabIndex = 60;
			lbltime.Text = "文件时长：";
			// 
			// Fsound
			// 
			AutoScaleDimensions = new SizeF(10F, 21F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			ClientSize = new Size(1000, 650);
			Controls.Add(uiPanel1);
			Name = "Fsound";
			RectColor = Color.FromArgb(102, 58, 183);
			StartPosition = FormStartPosition.CenterScreen;
			Style = Sunny.UI.UIStyle.Custom;
			Text = "Fsound";
			uiPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)pictureBox8).EndInit();
			uiPanel2.ResumeLayout(false);
			uiPanel2.PerformLayout();
			ResumeLayout(false);
		}
	}
}
