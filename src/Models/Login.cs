/*
 * Plain data classes carry login, OTP and token-check data to and from a server as JSON through
 * Newtonsoft.Json. The request classes take camelCase constructor arguments and store them in
 * snake_case properties. The response classes map each JSON key to a property with JsonProperty,
 * so results can be read by name once deserialized.
 */
using Newtonsoft.Json;

namespace RenreLia.Models
{
    /// <summary>
    /// The constructor copies all four arguments as given. There are no attributes, so Newtonsoft
    /// uses the property names, such as pos_sno, as the JSON keys.
    /// </summary>
    class Login
    {
        public Login(string id, string password, string posSno, string loginStatus)
        {
            this.id = id;
            this.password = password;
            this.pos_sno = posSno;
            this.login_status = loginStatus;
        }

        public string id { get; set; }
        public string password { get; set; }
        public string pos_sno { get; set; }
        public string login_status { get; set; }
    }

    class OTPLogin
    {
        public OTPLogin(string posSno, string otp)
        {
            this.pos_sno = posSno;
            this.otp = otp;
        }

        public string pos_sno { get; set; }
        public string otp { get; set; }
    }

    class OtpIssueReq
    {
        public OtpIssueReq(string posSno)
        {
            this.pos_sno = posSno;
        }

        public string pos_sno { get; set; }
    }

    class OtpIssueRes
    {
        /// <summary>
        /// Each JsonProperty name equals its property name, so the JSON keys stay fixed even if a
        /// property is renamed.
        /// </summary>
        [JsonProperty("rtn")]
        public int rtn { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("otp")]
        public string otp { get; set; }

        [JsonProperty("inserted_idx")]
        public int inserted_idx { get; set; }
    }

    class OtpMappingRequest
    {
        public OtpMappingRequest(int insertedIdx)
        {
            this.inserted_idx = insertedIdx;
        }

        public int inserted_idx { get; set; }
    }

    class OtpInputCheckRes
    {
        [JsonProperty("rtn")]
        public int rtn { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("user_sno")]
        public int user_sno { get; set; }

        [JsonProperty("expire_date")]
        public int expire_date { get; set; }
    }

    /// <summary>
    /// Response is the outer JSON object. Its nested "result" object holds the token; if the key is
    /// absent, deserialization leaves result null.
    /// </summary>
    class Response
    {
        [JsonProperty("result")]
        public Result result { get; set; }
    }

    class Result
    {
        [JsonProperty("token")]
        public string token { get; set; }

        [JsonProperty("rtn")]
        public int rtn { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }
    }

    public class TokenCheck
    {
        public TokenCheck(string id, string posSno, string token)
        {
            this.id = id;
            this.pos_sno = posSno;
            this.token = token;
        }

        public string pos_sno { get; set; }
        public string id { get; set; }
        public string token { get; set; }
    }
}
