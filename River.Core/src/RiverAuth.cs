/*
 * Counts daily uses of the built-in free test credentials for OCR, speech recognition and speech
 * synthesis, and returns false once a counter passes CALL_NUM. A single shared instance loads the
 * counters from an INI section and keeps them only when the stored date is less than a day old.
 * Each check compares the configured keys with the test constants: other keys pass without
 * counting, while a match increments the counter, writes all counters and today's date back to the
 * INI file, and shows an error dialog when the limit is exceeded.
 */
using System;

namespace River.Core
{
    /// <summary>
    /// 百度接口调用授权
    /// 每天重置一次
    /// </summary>
    public class RiverAuth
    {
        private static RiverAuth _auth;
        private static object _thisLock = new object();

        /// <summary>
        /// 调用次数
        /// </summary>
        public const int CALL_NUM = 10;

        public RiverAuth()
        {
            Date = IniUtil.INIGetDateValue(IniSection.BaiduAuth, IniKey.Date, DateTime.Now);
            // Date is stored as yyyy-MM-dd, so it reads back as midnight of the day of the last
            // write; for a write at 15:00 on one day, the gap reaches one full day at 00:00 of the
            // next. When this check fails, the counters stay 0.
            bool timeLessThan24Hour = (DateTime.Now - this.Date).TotalDays < 1;
            if (timeLessThan24Hour)
            {
                this.Ocr = IniUtil.INIGetIntValue(IniSection.BaiduAuth, IniKey.Ocr, 0);
                this.Speech = IniUtil.INIGetIntValue(IniSection.BaiduAuth, IniKey.Speech, 0);
                this.Synthesis = IniUtil.INIGetIntValue(IniSection.BaiduAuth, IniKey.Synthesis, 0);
            }
        }

        /// <summary>
        /// 单例实例化
        /// </summary>
        public static RiverAuth Instant
        {
            get
            {
                lock (_thisLock)
                {
                    // Built lazily under _thisLock, so the INI file is read once per process and
                    // the daily reset check happens only then.
                    if (_auth == null)
                    {
                        _auth = new RiverAuth();
                    }

                    return _auth;
                }
            }
        }

        /// <summary>
        /// 授权OCR调用
        /// </summary>
        /// <returns></returns>
        public bool GetOcrApiConfig(out string appId, out string apiKey, out string secretKey)
        {
            appId = ConfigUtil.GetConfigStr(EnumConfigKey.OcrAPP_ID);
            apiKey = ConfigUtil.GetConfigStr(EnumConfigKey.OcrAPI_Key);
            secretKey = ConfigUtil.GetConfigStr(EnumConfigKey.OcrSECRET_KEY);

            // appId, apiKey and secretKey are filled from config even when false is returned.
            return this.CheckAuthPassOrThrow(appId, apiKey, secretKey);
        }

        /// <summary>
        /// 授权未通过时提示错误
        /// </summary>
        /// <param name="result"></param>
        private void CheckAuthPassOrThrow(bool result)
        {
            // Throws nothing: it shows an error dialog, and the caller returns the same flag
            // itself.
            if (!result)
            {
                string errMsg = string.Format("OCR今日识别次数已达到限制值（{0}）,您可在百度AI开发平台申请账号，获得商业账号后使用", CALL_NUM);
                MsgUtil.Error(errMsg);
            }
        }

        /// <summary>
        /// 授权语音识别调用
        /// </summary>
        /// <returns></returns>
        public bool CheckSpeech(string appId, string apiKey, string secretKey)
        {
            //公测免费授权
            bool isFreeTest = (secretKey == RiverConst.TTS_KEY);
            // Only secretKey is compared here; a key other than the test key passes without
            // counting.
            if (!isFreeTest)
            {
                return true;
            }

            // The counter grows and is saved even past the limit: with Speech at 10, this call
            // makes it 11 and returns false.
            bool isTest = ++this.Speech <= CALL_NUM;

            this.WriteintoIni();
            this.CheckAuthPassOrThrow(isTest);
            return isTest;
        }

        /// <summary>
        /// 授权语音合成调用
        /// </summary>
        /// <returns></returns>
        public bool GetSpeechApiConfig(bool isSynthesis, out string appId, out string apiKey, out string secretKey)
        {
            appId = ConfigUtil.GetConfigStr(EnumConfigKey.SpeechAPP_ID);
            apiKey = ConfigUtil.GetConfigStr(EnumConfigKey.SpeechAPI_Key);
            secretKey = ConfigUtil.GetConfigStr(EnumConfigKey.SpeechSECRET_KEY);

            //语音合成
            if (isSynthesis)
            {
                //公测免费授权
                bool isFreeTest = (secretKey == RiverConst.TTS_KEY);
                if (!isFreeTest)
                {
                    return true;
                }

                // Synthesis has its own counter; with 9 used, this call makes 10 and still passes,
                // and the next one returns false.
                bool isTest = ++this.Synthesis <= CALL_NUM;

                this.WriteintoIni();
                this.CheckAuthPassOrThrow(isTest);
                return isTest;
            }
            else
            {
                // Recognition is counted through CheckSpeech on the Speech counter.
                return this.CheckSpeech(appId, apiKey, secretKey);
            }
        }

        /// <summary>
        /// 调用授权
        /// </summary>
        private bool CheckAuthPassOrThrow(string appId,string apiKey,string secretKey)
        {
            //公测版本
            bool isFreeTest = (appId == RiverConst.APP_ID && apiKey == RiverConst.API_KEY && secretKey == RiverConst.SECRET_KEY);
            // The free test requires all three values to match the built-in constants; any
            // difference counts as a paid account with no limit.
            if(!isFreeTest)
            {
                //收费版不限制调用次数，直接返回
                return true;
            }

            // Incremented and saved before the comparison, so refused calls are counted too.
            this.Ocr++;
            this.WriteintoIni();
            bool isTest = this.Ocr <= CALL_NUM;
            this.CheckAuthPassOrThrow(isTest);
            return isTest;
        }

        /// <summary>
        /// 写入Ini
        /// </summary>
        private void WriteintoIni()
        {
            // Each write moves Date to now, so the reset at the next load depends on the day of
            // the last counted call.
            this.Date = DateTime.Now;
            IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Date, this.Date.ToString("yyyy-MM-dd"));
            IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Ocr, this.Ocr.ToString());
            IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Speech, this.Speech.ToString());
            IniUtil.INIWriteValue(IniSection.BaiduAuth, IniKey.Synthesis, this.Synthesis.ToString());

        }

        /// <summary>
        ///  授权日期
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// OCR已调用次数
        /// </summary>
        public int Ocr { get; set; }
        /// <summary>
        /// Speech已调用次数
        /// </summary>
        public int Speech { get; set; }

        /// <summary>
        /// Synthesis已调用次数
        /// </summary>
        public int Synthesis { get; set; }

    }
}
