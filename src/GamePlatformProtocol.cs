/*
 * Describes platform results: a login platform kind, and a response that pairs a success flag with
 * an untyped payload, passed to a single-argument callback.
 */
using UnityEngine;

public class GamePlatformProtocol {
    public enum PLATFORM_TYPE
    {
        GUEST = 0,
        FACEBOOK,
        BOT,
    }

    public class ResponseData
    {
        public bool vSuccess;
        public object vData;

        public ResponseData(bool pSuccess, object pData)
        {
            this.vSuccess = pSuccess;
            this.vData = pData;
        }
    }

    //platform delegate
    public delegate void OnResponseDelegate(ResponseData pResponseData);
}
