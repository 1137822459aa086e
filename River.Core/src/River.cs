/*
 * Declares plain enums that name encryption keys, configuration keys, ffmpeg tools, and ini
 * sections and keys; they hold no logic.
 */
namespace River.Core
{
    /// <summary>
    /// No values are assigned, so KeyA is 0 and KeyB is 1.
    /// </summary>
    public enum EncryptionKeyEnum
    {
        KeyA,
        KeyB
    }


    public enum EnumConfigKey
    {
        Debug,
        SpeechAPP_ID,
        SpeechAPI_Key,
        SpeechSECRET_KEY,
        ClientTimeOut,
        FFmpegPath,
        VideoRecordParams,
        OcrAPP_ID,
        OcrAPI_Key,
        OcrSECRET_KEY
    }


    /// <summary>
    /// The member names are lowercase, so ToString() returns lowercase text such as "ffprobe".
    /// </summary>
    public enum EnumFfmpeg { ffmpeg, ffprobe, ffplay }

    public enum IniKey { FFmpegCmd, DefaultRate, ShowFileInfo, AudioFormat, SeperateLength, SpeechSpeed, SpeechPitch, SpeechVolume, SpeechVoice, txt, Date, Ocr, Speech, Synthesis }

    public enum IniSection { SpeechOptions, BaiduAuth, Other, Synthesis }

}
