/*
 * Stores, reads and removes values in the current request's session; Get gives null for a key
 * never added.
 */
using System.Web;

namespace ZalraRen.Utility
{
    public static class SessionHelper
    {
        public static void Add(string key, object value) { HttpContext.Current.Session[key] = value; }
        public static object Get(string key) { return HttpContext.Current.Session[key]; }
        public static void Remove(string key) { HttpContext.Current.Session.Remove(key); }
    }
}
