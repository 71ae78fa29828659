// Stand-in for the Aliyun OSS SDK: PutObject is a plain HTTP PUT to {endpoint}/{bucket}/{key}.
using System;
using System.IO;
using System.Net.Http;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string endpoint;

        /// <summary>
        /// The keys and config are ignored, so requests go out unsigned; the Aliyun SDK signs each
        /// one with the key pair.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, ClientConfiguration config)
        {
            this.endpoint = endpoint.TrimEnd('/');
        }

        public PutObjectResult PutObject(PutObjectRequest request)
        {
            string url = $"{endpoint}/{request.BucketName}/{request.Key}";
            Stream content = request.Content;
            if (!content.CanSeek)
            {
                // A stream of unknown length would go out chunked; send it with a length, as OSS expects.
                MemoryStream buffer = new MemoryStream();
                content.CopyTo(buffer);
                buffer.Position = 0;
                content = buffer;
            }
            using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Put, url) { Content = new StreamContent(content) })
            using (HttpResponseMessage response = http.Send(message))
            {
                if (!response.IsSuccessStatusCode)
                {
                    string body = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    // ErrorCode here is the reason phrase; the SDK takes it from the Code element
                    // of the XML error body.
                    throw new OssException(response.ReasonPhrase ?? ((int)response.StatusCode).ToString(), $"PUT {url} failed: {(int)response.StatusCode} {body}".Trim());
                }
                return new PutObjectResult { ETag = response.Headers.ETag?.Tag };
            }
        }
    }

    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
        }

        public string BucketName { get; }
        public string Key { get; }
        public Stream Content { get; }
    }

    public class PutObjectResult
    {
        public string ETag { get; set; }
    }
}

namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
    }

    public class OssException : Exception
    {
        public OssException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}
