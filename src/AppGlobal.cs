namespace Tools.Union
{
    /// <summary>
    /// 全局变量
    /// </summary>
    public class AppGlobal
    {
        /// <summary>
        /// 登录成功后服务端下发的token
        /// </summary>
        public static string userToken;
    }
}
