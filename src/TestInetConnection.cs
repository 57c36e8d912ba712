using System;
using System.Net;

namespace VetisApiGetter
{
    class TestInetConnection
    {
        /// <summary>
        /// True when a request to the address gets an answer, false when it fails.
        /// </summary>
        public static bool ConnectionAvailable(string url)
        {
            try
            {
                using (WebResponse response = WebRequest.Create(url).GetResponse())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
