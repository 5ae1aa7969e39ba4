/*
 * Tests CommClass against a one-shot HttpListener on a free loopback port, plus a known SHA-256
 * digest. ServeOnce answers on a worker thread while the test thread makes the blocking request,
 * and the test then awaits what the server received to check the method and JSON body.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenreLia.Models;
using Xunit;

namespace RenreLia.Tests
{
    public class CommClassTests
    {
        private static string FreeUrl()
        {
            // Port 0 lets the OS pick a free port; stopping the socket at once frees it for
            // HttpListener.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        /// <summary>
        /// Answers one request with the given body and gives back its method and body.
        /// </summary>
        private static Task<string> ServeOnce(HttpListener listener, string reply)
        {
            // GetContext blocks until a request arrives, so it runs on a worker thread while the
            // test thread sends that request.
            return Task.Run(() =>
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                return context.Request.HttpMethod + " " + body;
            });
        }

        [Fact]
        public async Task RequestHttpsPostsTheRequestAsJsonAndReturnsTheReply()
        {
            var url = FreeUrl();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                var received = ServeOnce(listener, "{\"result\":{\"rtn\":1,\"token\":\"abc\",\"message\":\"\"}}");

                var response = new CommClass().RequestHttps(new Login("01012345678", "hash", "1001", "A"), url + "login");

                // Split with a count of 2 cuts only at the first space, the one between method and
                // body, so spaces inside the JSON body stay intact.
                var sent = (await received).Split(' ', 2);
                Assert.Equal("POST", sent[0]);
                Assert.Equal("01012345678", JObject.Parse(sent[1])["id"].ToString());
                Assert.Equal("A", JObject.Parse(sent[1])["login_status"].ToString());
                // The reply goes back through ToString and is deserialized into Response; rtn 1
                // and token abc come from the canned reply above.
                var result = JsonConvert.DeserializeObject<Response>(response.ToString()).result;
                Assert.Equal(1, result.rtn);
                Assert.Equal("abc", result.token);
            }
        }

        [Fact]
        public async Task RequestHttpsGivesNullWithoutAJsonReply()
        {
            var url = FreeUrl();
            // No listener holds the port yet, so the connection fails and RequestHttps catches it
            // and gives null.
            Assert.Null(new CommClass().RequestHttps(new OtpIssueReq("1001"), url));

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                var received = ServeOnce(listener, "<html>busy</html>");
                // The server answers with HTML, JObject.Parse throws, and RequestHttps gives null;
                // awaiting received then lets the server task finish and surfaces its errors.
                Assert.Null(new CommClass().RequestHttps(new OtpIssueReq("1001"), url));
                await received;
            }
        }

        [Fact]
        public void GetEncryptSHA256GivesLowercaseHex()
        {
            // This is the published SHA-256 digest of "abc"; the x2 format makes it lowercase hex.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", CommClass.GetEncryptSHA256("abc"));
        }
    }
}
