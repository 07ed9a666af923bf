/*
 * Signs a table of request fields with HMAC-SHA1 and stores the Base64 result under the table's
 * "signature" key.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace SoltaVex.Mentor
{
    public class HMACAuthenticator
    {
        public static void SignData(Hashtable data, string secret)
        {
            data["signature"] = CreateSignature(data, secret);
        }

        private static string CreateSignature(Hashtable data, string secret)
        {
            var encoding = new ASCIIEncoding();

            // The message is the sorted query string with the secret appended, and the secret's
            // ASCII bytes are also the HMAC key; any non-ASCII character in either becomes '?'
            // before hashing.
            var paramsString = QueryWriter.WriteData(data);
            paramsString = paramsString + secret;

            var key = encoding.GetBytes(secret);
            var dataToHash = encoding.GetBytes(paramsString);

            using (HMACSHA1 sha1 = new HMACSHA1(key))
            {
                var hashed = sha1.ComputeHash(dataToHash);
                return Convert.ToBase64String(hashed);
            }
        }
    }
}
