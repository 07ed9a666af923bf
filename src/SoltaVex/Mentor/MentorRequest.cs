/*
 * Posts one table of fields to a URL as a signed form through Unity's WWW and reports the
 * response. Send flattens each value to a string, re-signs the result, waits for the response and
 * optionally logs it. It then calls onResponseCallback with the request and the original table,
 * and only after that sets isDone.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Mentor
{
    public class MentorRequest
    {
        private string _url;

        private Hashtable _eventData;

        // Constructors

        public MentorRequest(string url, Hashtable eventData)
        {
            _url = url;
            _eventData = eventData;
            // A new request counts as done until Send starts, so a placeholder request does not
            // block callers that wait on isDone.
            isDone = true;
        }

        // Public properties

        public Action<WWW, Hashtable> onResponseCallback { private get; set; }

        public bool isDone { get; private set; }

        public IEnumerator Send()
        {
            isDone = false;
            var formattedData = new Hashtable();

            foreach (string key in _eventData.Keys)
            {
                // A List<Hashtable>, such as a batch's events, is copied into an array before JSON
                // encoding. Bools become "1" or "0", and other values go through ToString.
                if (_eventData[key] is List<Hashtable>)
                {
                    var list = _eventData[key] as List<Hashtable>;
                    var array = new Hashtable[list.Count];
                    for (var i = 0; i < list.Count; i++)
                    {
                        array[i] = list[i];
                    }

                    formattedData[key] = JsonMapper.ToJson(array);
                }
                else if (_eventData[key] is Hashtable)
                {
                    formattedData[key] = JsonMapper.ToJson(_eventData[key]);
                }
                else if (_eventData[key] is bool)
                {
                    formattedData[key] = (bool) _eventData[key] ? "1" : "0";
                }
                else
                {
                    formattedData[key] = _eventData[key].ToString();
                }
            }

            // Any incoming signature is dropped so the new one is computed over the other fields
            // only; SignData then adds it back under the same key.
            if (formattedData.ContainsKey("signature"))
            {
                formattedData.Remove("signature");
            }

            HMACAuthenticator.SignData(formattedData, Mentor.Instance.config.appSecret);

            var form = new WWWForm();

            foreach (string key in formattedData.Keys)
            {
                // All form values are strings at this point, so ToString leaves them unchanged.
                form.AddField(key, formattedData[key].ToString());
            }

            var request = new WWW(_url, form);

            yield return request;

            if (Mentor.Instance.config.showEventResponse)
            {
                if (request.error != null)
                {
                    Debug.Log("MentorRequest error: " + request.error);
                }
                else
                {
                    try
                    {
                        var responseData = JsonMapper.ToObject<Hashtable>(request.text);
                        // When the table has no "event" key, as with a batch, the Hashtable
                        // indexer yields null and the name falls back to "BatchEvent".
                        var eventName = _eventData["event"] != null ? _eventData["event"].ToString() : "BatchEvent";

                        Debug.Log("Event: " + eventName + ", auth: " + responseData["authentication"] + ", success: " + responseData["success"]);
                    }
                    catch (JsonException e)
                    {
                        Debug.Log("Exception caught while parsing Mentor response: " + e.Message);
                    }
                }
            }

            if (onResponseCallback != null)
            {
                onResponseCallback(request, _eventData);
            }

            // isDone is set only after the callback, so a caller polling it sees the callback's
            // changes first.
            isDone = true;
        }
    }
}
