// Stand-in for the JoeBlogs package (not served by any registry here), written from its callers in
// Container (LogUploader, MessageSender): a small XML-RPC client that sends wp.uploadFile and
// wp.newPost as methodCalls over HTTP POST to the given url.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace JoeBlogs
{
    /// <summary>
    /// A file to upload.
    /// </summary>
    public class Data
    {
        public byte[] Bits { get; set; }
        public string Name { get; set; }
        public bool Overwrite { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// A post to create.
    /// </summary>
    public class Post
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// XML-RPC client of a blog endpoint; every call carries the login and throws on a fault or a
    /// failed request.
    /// </summary>
    public class WordPressWrapper : IDisposable
    {
        private readonly string url;
        private readonly string login;
        private readonly string password;

        public WordPressWrapper(string url, string login, string password)
        {
            this.url = url;
            this.login = login;
            this.password = password;
        }

        /// <summary>
        /// Uploads a file (wp.uploadFile).
        /// </summary>
        public void UploadFile(Data data)
        {
            this.Call("wp.uploadFile", Struct(
                Member("name", new XElement("string", data.Name)),
                Member("type", new XElement("string", data.Type)),
                Member("bits", new XElement("base64", Convert.ToBase64String(data.Bits))),
                Member("overwrite", new XElement("boolean", data.Overwrite ? "1" : "0"))));
        }

        /// <summary>
        /// Creates a post (wp.newPost) and returns the id the server gave it.
        /// </summary>
        public int NewPost(Post post)
        {
            XElement value = this.Call("wp.newPost", Struct(
                Member("post_title", new XElement("string", post.Title)),
                Member("post_content", new XElement("string", post.Body))));
            return int.Parse(value.Value.Trim(), CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
        }

        private static XElement Struct(params XElement[] members)
        {
            return new XElement("struct", members);
        }

        private static XElement Member(string name, XElement value)
        {
            return new XElement("member", new XElement("name", name), new XElement("value", value));
        }

        /// <summary>
        /// Sends methodName(blog id 0, login, password, content) and returns the answer's value.
        /// </summary>
        private XElement Call(string methodName, XElement content)
        {
            var call = new XElement("methodCall",
                new XElement("methodName", methodName),
                new XElement("params",
                    new XElement("param", new XElement("value", new XElement("int", "0"))),
                    new XElement("param", new XElement("value", new XElement("string", this.login))),
                    new XElement("param", new XElement("value", new XElement("string", this.password))),
                    new XElement("param", new XElement("value", content))));
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>" + call.ToString(SaveOptions.DisableFormatting));

            var request = (HttpWebRequest)WebRequest.Create(this.url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            XDocument answer;
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                answer = XDocument.Load(stream);
            }

            XElement fault = answer.Root.Element("fault");
            if (fault != null)
            {
                throw new InvalidOperationException(methodName + " failed: " + fault.Value);
            }
            return answer.Root.Element("params").Element("param").Element("value");
        }
    }
}
