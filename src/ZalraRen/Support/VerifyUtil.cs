/*
 * Returns true only for a string with at least one non-whitespace character; null, empty and
 * whitespace-only input give false.
 */
using System;

namespace ZalraRen.Support
{
    public class VerifyUtil
    {

        public static Boolean strIsNotNull(string paraStr)
        {
            if (paraStr != null && !paraStr.Trim().Equals(""))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
