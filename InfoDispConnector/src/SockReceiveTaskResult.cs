/*
 * Carries a success flag, true by default, and a message string.
 */
namespace InfoDispConnector
{
    class SockReceiveTaskResult
    {
        public bool bResult=true;
        public string strMsg;
    }
}
