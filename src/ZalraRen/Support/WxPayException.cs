/*
 * Exception for WeChat Pay errors that carries only a message.
 */
using System;

namespace ZalraRen.Support
{
    using System;


    public class WxPayException : Exception
    {
        public WxPayException(String msg) :
            base(msg)
        {

        }
    }
}
