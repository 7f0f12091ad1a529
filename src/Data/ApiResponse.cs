/*
 * Wraps a BestHTTP HTTPResponse together with a parser that turns its body bytes into a typed
 * payload. It also offers helpers for the status code, headers, bearer errors and redirects. The
 * ApiData subclasses are the payload shapes: entry holds one item or a list, and the bad-request
 * and maintenance types carry the server's error fields.
 */
namespace Selririx.Moefan.Data
{
    using BestHTTP;
    using Selririx.Moefan.Utils;
    using JsonFx.Json;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;

    public class ApiDataEmpty : ApiData {}

    public class ApiDataBytes : ApiData {
        public byte[] Raws { get; set; }
    }

    public class ApiDataBadRequest : ApiData {
        public string error;
        public string error_title;
        public string error_description;
    }

    public class ApiDataMaintenace : ApiData {
        public string error;
        public string message;
    }

    public class ApiDataSimple<T> : ApiData {
        public T entry;
    }

    public class ApiDataList<T> : ApiData {
        public List<T> entry;
    }

    public sealed class NotJson : ApiData {}

    public class ApiResponse<T> {
        private HTTPResponse res;
        private ApiResponseParser<T> parser;
        private T data;

        public ApiResponse (HTTPResponse res, ApiResponseParser<T> parser) {
            this.res = res;
            this.parser = parser;
        }

        /// <summary>
        /// The payload is parsed from the raw body on first read and then cached. If the parser
        /// returns null, the next read parses again.
        /// </summary>
        public T Data {
			get {
				if (data == null) {
					data = parser.Parse(ContentAsBinary);
                }
                return data;
			}
		}

        public string Error { get; set; }
        public Option<string> ErrorTitle { get; set; }
        public Option<string> ErrorDescription { get; set; }

        public int StatusCode {
            get { return res.StatusCode; }
        }

		public string ContentAsText {
			get { return res.DataAsText; }
		}

		public byte[] ContentAsBinary {
			get { return res.Data; }
		}

        /// <summary>
        /// Only the first value of a repeated header is returned.
        /// </summary>
        public Option<string> GetHeader (string name) {
            if (res.HasHeader(name)) {
                List<string> values = res.GetHeaderValues(name);
                return new Some<string>(values[0]);
            }
            return new None<string>();
        }

        // ベアラー認証時のエラーを取得
        public string BearerError {
            // The whole header must be Bearer error="..."; for example, Bearer
            // error="invalid_token" gives invalid_token. A missing header or one of any other
            // shape gives null.
            get {
                var authenticate = res.GetFirstHeaderValue("WWW-Authenticate");
                if (authenticate != null) {
                    var regex = new Regex(@"^Bearer error=""(?<error>.+?)""$");
                    Match match = regex.Match(authenticate);
                    if (match.Success) {
                        return match.Groups["error"].Value;
                    }
                }
                return null;
            }
        }

        public bool IsRedirect () {
            int status = StatusCode;
            return status == 301 || status == 302 || status == 303;
        }

        /// <summary>
        /// A missing Location gives null. A Location that is not an absolute URI makes the Uri
        /// constructor throw.
        /// </summary>
        public Uri GetLocation () {
            var location = GetHeader("Location");
            if (location.IsDefined()) {
                return new Uri(location.Get());
            }
            return null;
        }
    }

    public class BytesParser : ApiResponseParser<byte[]> {
        public byte[] Parse (byte[] bytes) {
			return bytes;
		}
    }

    public class JsonParser<T> : ApiResponseParser<T> {
        /// <summary>
        /// The body is decoded as UTF-8 before JsonReader reads it.
        /// </summary>
        public T Parse (byte[] bytes) {
			Encoding encod = Encoding.UTF8;
			String str = encod.GetString(bytes);
			return JsonReader.Deserialize<T>(str);
		}
    }
}
