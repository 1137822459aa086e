namespace River.Core
{
    /// <summary>
    /// 公测免费账号: the shared free test account, whose calls RiverAuth limits each day.
    /// </summary>
    public class RiverConst
    {
        public const string APP_ID = "10000001";
        public const string API_KEY = "RiverFreeTestApiKey";
        public const string SECRET_KEY = "RiverFreeTestSecretKey";
        public const string TTS_KEY = "RiverFreeTestTtsKey";
    }
}
