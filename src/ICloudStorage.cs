/*
 * Abstract base for cloud storage components, with a response-code error test, a sign-in result
 * holder and abstract credential setup.
 */
using UnityEngine;

public abstract class ICloudStorage : MonoBehaviour
{
    public class ResponseCode
    {
        private const int None					= 0;
        private const int Error					= 0x40000000;
        private const int UserNameAlreadyTaken  = Error + 1;

        /// <summary>
        /// Error is bit 30, so UserNameAlreadyTaken (0x40000001) counts as an error and None (0)
        /// does not.
        /// </summary>
        public bool IsError(int nResponseCode)
        {
            return ((nResponseCode & Error) != 0);
        }
    };

    public class SignInResult
    {
        public string strSessionToken = string.Empty;
    }

    public abstract void InitAppAuth(string strAppId, string strApiKey);
    public abstract void SetUserLoginCredentials(string strUsername, string strPassword);
};
