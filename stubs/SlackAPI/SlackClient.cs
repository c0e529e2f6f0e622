// Stand-in for the SlackAPI package's SlackClient, written from TalraRex's calls (SlackBackupEngine).
// Each call is one HTTP request to the Slack Web API method it stands for, "<base>/api/<method>?token=...",
// where <base> comes from the environment variable SLACK_URL (default https://slack.com). The JSON answer
// is parsed with Newtonsoft.Json and handed to the callback on a pool thread.
namespace SlackAPI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    public class SlackClient
    {
        private readonly string token;

        public SlackClient(string token)
        {
            this.token = token;
        }

        public void TestAuth(Action<AuthTestResponse> callback)
        {
            this.Call("auth.test", callback);
        }

        public void GetUserList(Action<UserListResponse> callback)
        {
            this.Call("users.list", callback);
        }

        public void GetChannelList(Action<ChannelListResponse> callback, bool excludeArchived)
        {
            this.Call("channels.list", callback, "exclude_archived", excludeArchived ? "1" : "0");
        }

        public void GetGroupsList(Action<GroupListResponse> callback, bool excludeArchived)
        {
            this.Call("groups.list", callback, "exclude_archived", excludeArchived ? "1" : "0");
        }

        public void GetChannelHistory(Action<MessageHistory> callback, Channel channelInfo, DateTime? latest)
        {
            this.CallHistory("channels.history", callback, channelInfo.id, latest);
        }

        public void GetGroupHistory(Action<MessageHistory> callback, Channel groupInfo, DateTime? latest)
        {
            this.CallHistory("groups.history", callback, groupInfo.id, latest);
        }

        public void GetDirectMessageHistory(Action<MessageHistory> callback, DirectMessageConversation conversationInfo, DateTime? latest)
        {
            this.CallHistory("im.history", callback, conversationInfo.id, latest);
        }

        public void GetDirectMessageList(Action<DirectMessageConversationListResponse> callback)
        {
            this.Call("im.list", callback);
        }

        /// <summary>
        /// Exchanges the code the sign-in page gave for an access token (oauth.access).
        /// </summary>
        public static void GetAccessToken(Action<AccessTokenResponse> callback, string clientId, string clientSecret, string redirectUri, string code)
        {
            Request(
                "oauth.access",
                callback,
                "client_id", clientId,
                "client_secret", clientSecret,
                "redirect_uri", redirectUri,
                "code", code);
        }

        /// <summary>
        /// The sign-in page address the user is sent to; team is left out when empty.
        /// </summary>
        public static Uri GetAuthorizeUri2(string clientId, string scopes, string redirectUri, string state, string team)
        {
            var query = new List<string>
            {
                "client_id=" + Uri.EscapeDataString(clientId),
                "scope=" + Uri.EscapeDataString(scopes),
                "redirect_uri=" + Uri.EscapeDataString(redirectUri),
                "state=" + Uri.EscapeDataString(state),
            };
            if (!string.IsNullOrEmpty(team))
            {
                query.Add("team=" + Uri.EscapeDataString(team));
            }

            return new Uri(BaseUrl() + "/oauth/authorize?" + string.Join("&", query));
        }

        private void CallHistory(string method, Action<MessageHistory> callback, string channelId, DateTime? latest)
        {
            if (latest.HasValue)
            {
                this.Call(method, callback, "channel", channelId, "latest", SlackTimestamp.ToText(latest.Value));
            }
            else
            {
                this.Call(method, callback, "channel", channelId);
            }
        }

        private void Call<T>(string method, Action<T> callback, params string[] parameters) where T : Response, new()
        {
            Request(method, callback, new[] { "token", this.token }.Concat(parameters).ToArray());
        }

        private static string BaseUrl()
        {
            string url = Environment.GetEnvironmentVariable("SLACK_URL");
            return (string.IsNullOrEmpty(url) ? "https://slack.com" : url).TrimEnd('/');
        }

        /// <summary>
        /// Runs the request on a pool thread and calls back with the parsed answer; when no answer
        /// can be had the callback gets ok = false and the failure as error.
        /// </summary>
        private static void Request<T>(string method, Action<T> callback, params string[] parameters) where T : Response, new()
        {
            var query = new List<string>();
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                query.Add(parameters[i] + "=" + Uri.EscapeDataString(parameters[i + 1] ?? string.Empty));
            }

            string url = BaseUrl() + "/api/" + method + "?" + string.Join("&", query);

            Task.Run(() =>
            {
                T response;
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    using (var webResponse = request.GetResponse())
                    using (var reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        response = JsonConvert.DeserializeObject<T>(
                            reader.ReadToEnd(),
                            new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    }
                }
                catch (Exception e)
                {
                    response = new T { ok = false, error = e.Message };
                }

                callback(response);
            });
        }
    }
}
