/*
 * Reads the cookies stored for a URL in the WinINet cookie store through InternetGetCookieEx,
 * returning them as one string or null when the call fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Client.Authentication
{
    internal static class CookieReader
    {
        /// <summary>
        /// Asks the API to include HttpOnly cookies, which it leaves out by default.
        /// </summary>
        const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        public static string GetCookie(string url)
        {
            // First call uses a 512-character buffer; on failure the API writes the needed size
            // into datasize, and the buffer is rebuilt at that size for one retry.
            int datasize = 512;
            StringBuilder cookieData = new StringBuilder(datasize);
            if (!NativeMethods.InternetGetCookieEx(url, null, cookieData,
              ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                // A negative size gives no usable buffer length, so the lookup is abandoned.
                if (datasize < 0)
                    return null;

                cookieData = new StringBuilder(datasize);
                if (!NativeMethods.InternetGetCookieEx(url, null, cookieData,
                  ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                    return null;
            }
            return cookieData.ToString();
        }

        static class NativeMethods
        {
            [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool InternetGetCookieEx(
              string url, string cookieName, StringBuilder cookieData,
              ref int size, int flags, IntPtr pReserved);
        }
    }
}
