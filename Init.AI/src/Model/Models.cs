using System.Collections.Generic;
namespace Init.AI.Model
{
	/// <summary>
	/// Reply of the handwriting recognition.
	/// </summary>
	public class TenModel
	{
		public class Root
		{
			public List<TextDetectionsItem> TextDetections { get; set; }
		}

		public class TextDetectionsItem
		{
			public string DetectedText { get; set; }
		}
	}

	/// <summary>
	/// Reply of the query for a sound-to-text task.
	/// </summary>
	public class SoundRoot
	{
		public SoundData Data { get; set; }
	}

	public class SoundData
	{
		public string StatusStr { get; set; }
		public string Result { get; set; }
	}
}
