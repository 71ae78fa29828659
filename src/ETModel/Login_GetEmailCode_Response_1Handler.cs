/*
 * Handles Login_GetEmailCode_Response_1 messages on the model side by writing one error-level log
 * line, without reading the message.
 */
using UnityEngine;

namespace ETModel
{
    [MessageHandler]
    public class Login_GetEmailCode_Response_1Handler : AMHandler<Login_GetEmailCode_Response_1>
    {
        protected override void Run(Session session,Login_GetEmailCode_Response_1 message)
        {
            Log.Error("Login_GetEmailCode_Response_1   Model Logic Processing");
        }
    }
}
