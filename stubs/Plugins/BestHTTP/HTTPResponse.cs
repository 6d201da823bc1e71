// Stand-in for BestHTTP/2's HTTPResponse: status, headers (lower-case keys) and body of one reply.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        string dataAsText;

        internal HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            Message = message;
            Headers = headers;
        }

        public int StatusCode { get; private set; }
        /// <summary>The reason phrase of the status line.</summary>
        public string Message { get; private set; }
        /// <summary>2xx, or 304 Not Modified.</summary>
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        /// <summary>Header values by lower-case name, in arrival order.</summary>
        public Dictionary<string, List<string>> Headers { get; private set; }
        /// <summary>The body; null when it was handed over through OnStreamingData.</summary>
        public byte[] Data { get; internal set; }
        public string DataAsText
        {
            get
            {
                if (Data == null) return null;
                return dataAsText ?? (dataAsText = Encoding.UTF8.GetString(Data));
            }
        }
    }
}
