/*
 * Login opcodes in request/response pairs covering 101 through 110: each request is odd and its
 * response is the request plus one.
 */
namespace ETModel
{
    public static class OuterOpcode
    {
        //验证码
        public const ushort Login_GetEmailCode_Request_1 = 101;
        /// <summary>
        /// Each response stays exactly one above its request, as all five pairs here do.
        /// </summary>
        public const ushort Login_GetEmailCode_Response_1 = 102;
        //邮箱注册
        public const ushort Login_RegisterEmail_Request_11 = 103;
        public const ushort Login_RegisterEmail_Response_11 = 104;
        //Id登录
        public const ushort Login_UserIdLogin_Request_21 = 105;
        public const ushort Login_UserIdLogin_Response_21 = 106;
        //邮箱登录
        public const ushort Login_EmailLogin_Request_22 = 107;
        public const ushort Login_EmailLogin_Response_22 = 108;
        //KeyLogin
        public const ushort Login_keyLogin_Request_25 = 109;
        public const ushort Login_keyLogin_Response_25 = 110;
    }
}
