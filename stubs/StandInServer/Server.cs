// Stands in for the program's own servers: the account service (sign-in, plan, free quota, the
// uploader_account_details rows, log and nurture lines) that StatsConst calls, the update server's version
// file, and the upgrade and password-reset pages. SmugMug.Handle answers the SmugMug API first.
// Data: <dataDir>/account.json (users, quota, rows, version); log.txt and nurture.txt get appended lines.
// Every user is on the free plan; only a test's in-process SetPlan changes that, in memory.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string dataDir, dataFile;
        readonly object gate = new object();
        JsonObject data;
        readonly Dictionary<string, string> plans = new Dictionary<string, string>();

        public Server(int port, string dataDir)
        {
            this.dataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            dataFile = Path.Combine(dataDir, "account.json");
            data = File.Exists(dataFile) ? JsonNode.Parse(File.ReadAllText(dataFile)).AsObject() : new JsonObject();
            data.TryAdd("free_quota", 500);
            data.TryAdd("version", "1.0.0.1");
            data.TryAdd("users", new JsonObject());
            data.TryAdd("uploader_account_details", new JsonArray());
            Save();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        /// <summary>Test-only: sets a user's plan ("free" or "paid") until the server stops; never saved. No request reaches this.</summary>
        public void SetPlan(string email, string plan)
        {
            lock (gate) plans[email] = plan;
        }

        public void Dispose() { listener.Close(); }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try
                {
                    if (SmugMug.Handle(ctx, dataDir)) continue;
                    string path = ctx.Request.Url.AbsolutePath, body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    JsonObject req = body.TrimStart().StartsWith("{") ? JsonNode.Parse(body).AsObject() : new JsonObject();
                    if (path.StartsWith("/account/"))
                    {
                        string answer;
                        lock (gate) answer = Account(path.Substring("/account/".Length), req).ToJsonString();
                        Send(ctx, 200, "application/json", answer);
                    }
                    else if (path == "/setupfiles/update/windows/Organizer_new_version.txt")
                        Send(ctx, 200, "text/plain", (string)data["version"]);
                    else if (path == "/upgrade")
                        Send(ctx, 200, "text/html", "<html><body><h1>Tru Premium</h1><p>Upgrading is not offered by this stand-in server.</p></body></html>");
                    else if (path == "/reset-password")
                        Send(ctx, 200, "text/html", "<html><body><h1>Reset password</h1><p>A reset link would be sent to " + WebUtility.HtmlEncode(ctx.Request.QueryString["email"]) + ". Nothing was changed.</p></body></html>");
                    else
                        Send(ctx, 404, "text/plain", "not found");
                }
                catch (Exception ex) { try { Send(ctx, 500, "text/plain", ex.Message); } catch (Exception) { } }
            }
        }

        JsonObject Account(string action, JsonObject req)
        {
            string email = (string)req["email"] ?? "", password = (string)req["password"] ?? "";
            JsonObject user = email == "" ? null : User(email);
            switch (action)
            {
                case "register":
                    if (user != null) return Error("This email is already registered.");
                    return Success(UserId(AddUser(email, password)));
                case "login":
                    if (user == null || !PasswordMatches(user, password)) return Error("Wrong email or password.");
                    return Success(UserId(user));
                case "verify": // checks the user; one missing here (data lost) is created again
                    if (user == null && email != "") user = AddUser(email, password);
                    if (user == null || !PasswordMatches(user, password)) return Error("Wrong email or password.");
                    return Success(UserId(user));
                case "plan":
                    if (user == null) return Error("Unknown user.");
                    return Success(new JsonObject { ["plan"] = plans.GetValueOrDefault(email, "free") });
                case "quota":
                    return Success(new JsonObject { ["free_quota"] = (int)data["free_quota"] });
                case "table":
                    return Table(req);
                case "log":
                case "nurture":
                    string line = action == "log" ? req["token"] + " " + req["message"] : req["email"] + " " + req["tag"];
                    File.AppendAllText(Path.Combine(dataDir, action + ".txt"), DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
                    return Success(new JsonObject());
            }
            return Error("Unknown action.");
        }

        /// <summary>select: the rows matching "data", with the columns named in "return"; update: sets "data" on the row of user "id".</summary>
        JsonObject Table(JsonObject req)
        {
            if ((string)req["table"] != "uploader_account_details") return Error("Unknown table.");
            JsonArray rows = data["uploader_account_details"].AsArray();
            JsonObject values = JsonNode.Parse((string)req["data"] ?? "{}").AsObject();
            if ((string)req["action"] == "select")
            {
                JsonObject columns = JsonNode.Parse((string)req["return"] ?? "{}").AsObject();
                var found = new JsonArray();
                foreach (JsonObject row in rows)
                {
                    if (!values.All(v => row[v.Key]?.ToString() == v.Value?.ToString())) continue;
                    var picked = new JsonObject();
                    foreach (var c in columns) picked[c.Key] = row[c.Key]?.DeepClone();
                    found.Add(picked);
                }
                return new JsonObject { ["status"] = "success", ["data"] = found };
            }
            if ((string)req["action"] == "update")
            {
                JsonObject row = rows.OfType<JsonObject>().FirstOrDefault(r => (string)r["user_id"] == (string)req["id"]);
                if (row == null) return Error("No such row.");
                foreach (var v in values)
                {
                    if (v.Key == "user_id" || !row.ContainsKey(v.Key)) return Error("Column " + v.Key + " cannot be set.");
                    // the count only rises: a lower report (as after the local database is deleted) leaves it
                    row[v.Key] = v.Key == "organizer_pic_count_windows" ? Math.Max((int)row[v.Key], (int)v.Value) : v.Value?.DeepClone();
                }
                Save();
                return new JsonObject { ["status"] = "success", ["data"] = new JsonArray() };
            }
            return Error("Unknown table action.");
        }

        JsonObject User(string email) { return data["users"][email] as JsonObject; }

        JsonObject AddUser(string email, string password)
        {
            string salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)), id = Guid.NewGuid().ToString("N");
            var user = new JsonObject { ["user_id"] = id, ["salt"] = salt, ["password_hash"] = Hash(salt, password) };
            data["users"][email] = user;
            data["uploader_account_details"].AsArray().Add(new JsonObject { ["user_id"] = id, ["organizer_pic_count_windows"] = 0 });
            Save();
            return user;
        }

        static bool PasswordMatches(JsonObject user, string password) { return (string)user["password_hash"] == Hash((string)user["salt"], password); }
        static string Hash(string salt, string password) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password))); }
        static JsonObject UserId(JsonObject user) { return new JsonObject { ["user_id"] = (string)user["user_id"] }; }
        static JsonObject Success(JsonObject d) { return new JsonObject { ["status"] = "success", ["data"] = d }; }
        static JsonObject Error(string message) { return new JsonObject { ["status"] = "error", ["message"] = message }; }
        void Save() { File.WriteAllText(dataFile, data.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true })); }

        static void Send(HttpListenerContext ctx, int status, string type, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type + "; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
