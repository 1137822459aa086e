using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
namespace Init.AI
{
	/// <summary>
	/// What the pages share: the main window, the user's membership and the helpers that talk to
	/// the recognition service.
	/// </summary>
	public static class MainCLASS
	{
		/// <summary>
		/// The main window, whose wait form the pages show.
		/// </summary>
		public static Sunny.UI.UIForm UIForms;

		public static class userInfo
		{
			/// <summary>
			/// Asks the service whether the user has paid for VIP.
			/// </summary>
			public static bool isVip(int userId)
			{
				return HttpRequestHelper.HttpGetRequest("http://api.speechservice.example/user/isVip?userid=" + userId).Trim() == "true";
			}
		}

		public static class base64
		{
			public static string ImageToBase64(string path)
			{
				using (Image image = Image.FromFile(path))
				using (MemoryStream stream = new MemoryStream())
				{
					image.Save(stream, image.RawFormat);
					return Convert.ToBase64String(stream.ToArray());
				}
			}

			public static string FileToBase64String(string path)
			{
				return Convert.ToBase64String(File.ReadAllBytes(path));
			}
		}

		/// <summary>
		/// Requests go through the framework's default proxy, which honours http_proxy.
		/// </summary>
		public static class HttpRequestHelper
		{
			public static string HttpPostRequest(string url, string json)
			{
				using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
				{
					client.Headers[HttpRequestHeader.ContentType] = "application/json";
					return client.UploadString(url, json);
				}
			}

			public static string HttpGetRequest(string url)
			{
				using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
				{
					return client.DownloadString(url);
				}
			}
		}

		public static class JsonHelper
		{
			public static T JSONToObject<T>(string json)
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
		}
	}
}
