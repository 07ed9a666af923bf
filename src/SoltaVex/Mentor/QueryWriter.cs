/*
 * Builds the string that HMACAuthenticator hashes: each field as key=value, joined with '&' in
 * case-insensitive key order, with values percent-encoded. Sorting yields the same string for the
 * same fields, whatever order the Hashtable enumerates them in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;

namespace SoltaVex.Mentor
{
    public class QueryWriter
    {
        public static string WriteData(Hashtable data)
        {
            var qs = "";

            // Keys that differ only in case collide under OrdinalIgnoreCase, and the one
            // enumerated last replaces the other.
            var sortedParams = new SortedDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            foreach (string key in data.Keys)
            {
                if (data[key] is IList || data[key] is IDictionary)
                {
                    sortedParams[key] = EncodeForPHP(JsonMapper.ToJson(data[key]));
                }
                else if (data[key] is bool)
                {
                    // Bools become 1 or 0 and skip encoding. Lists and dictionaries are
                    // JSON-encoded first and then escaped like any other value.
                    sortedParams[key] = ((bool)data[key]) ? 1 : 0;
                }
                else
                {
                    sortedParams[key] = EncodeForPHP(data[key].ToString());
                }
            }

            var started = true;

            foreach (string key in sortedParams.Keys)
            {
                // The first pair gets no '&', so {b: "x", A: true} yields "A=1&b=x".
                if (started)
                {
                    started = false;
                }
                else
                {
                    qs += "&";
                }

                qs += key + "=" + sortedParams[key];
            }

            if (Mentor.Instance.config.showInternalLogs)
            {
                Debug.Log("[MentorInternal] Final query: " + JsonMapper.ToJson(sortedParams));
            }

            return qs;
        }

        private static string EncodeForPHP(string paramsString)
        {
            paramsString = WWW.EscapeURL(paramsString);

            var substitutions = new Hashtable();
            substitutions["~"] = "%7E";
            substitutions["*"] = "%2A";
            substitutions["("] = "%28";
            substitutions[")"] = "%29";

            // The characters ~, *, ( and ) are rewritten after EscapeURL, so they end up
            // percent-encoded even where EscapeURL leaves them unchanged.
            foreach (string key in substitutions.Keys)
            {
                paramsString = paramsString.Replace(key, substitutions[key].ToString());
            }

            // Replace lowercase units in Hex with uppercase.
            var r = new Regex("%[a-f0-9]{2}");
            // For example, "%2f" becomes "%2F"; escapes that are already uppercase do not match
            // and stay as they are.
            paramsString = r.Replace(paramsString, m => m.Value.ToUpperInvariant());

            return paramsString;
        }
    }
}
