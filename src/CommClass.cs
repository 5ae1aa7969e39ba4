using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenreLia
{
    /// <summary>
    /// Server requests, hashing, token protection and the monitor process.
    /// </summary>
    public class CommClass
    {
        // MainWindow's loggers, fetched by name so that this class needs no WPF types.
        private static readonly ILog systemLog = LogManager.GetLogger("systemLog");
        private static readonly ILog signalLog = LogManager.GetLogger("signalLog");

        /// <summary>
        /// POSTs the request as JSON; the reply's ToString is its JSON, and it is null when no JSON
        /// reply comes.
        /// </summary>
        public JObject RequestHttps(object request, string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return JObject.Parse(client.UploadString(url, JsonConvert.SerializeObject(request)));
                }
            }
            catch (Exception ex)
            {
                systemLog.Error("[RequestHttps EXCEPTION] " + url, ex);
                signalLog.Error("[RequestHttps EXCEPTION] " + url);
                return null;
            }
        }

        public static string GetEncryptSHA256(string text)
        {
            using (var sha256 = SHA256.Create())
            {
                return string.Concat(sha256.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// DPAPI for the current user, as Base64 for the settings file.
        /// </summary>
        public static string ProtectString(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// kill ends the running processes of that name; otherwise the program folder's
        /// processName.exe is started unless one runs.
        /// </summary>
        public static void CheckProcess(string processName, bool kill)
        {
            try
            {
                var running = Process.GetProcessesByName(processName);
                if (kill)
                {
                    foreach (var process in running)
                    {
                        process.Kill();
                    }
                }
                else if (running.Length == 0)
                {
                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, processName + ".exe"));
                }
            }
            catch (Exception ex)
            {
                systemLog.Error("[CheckProcess EXCEPTION] " + processName, ex);
                signalLog.Error("[CheckProcess EXCEPTION] " + processName);
            }
        }
    }
}
