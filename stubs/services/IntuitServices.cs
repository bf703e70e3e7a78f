// Stand-in for the Intuit web services that RealmMgmtManaged calls (user management, request for access,
// e-mail, connected services, selective targeting). It listens on http://127.0.0.1:PORT/ and answers from a
// realm directory loaded from a JSON file (realms, their users and roles, grants, connected offerings) and from
// each request: who asks (the Authorization header the IUSHelper stand-in builds), in which realm, for what.
// It keeps what it is sent in memory and prints it.
//   mono IntuitServices.exe PORT REALM-DIRECTORY.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IntuitServicesStandIn
{
    public class RealmDirectory
    {
        public List<Realm> realms = new List<Realm>();
        public Dictionary<string, string> roleDescriptions = new Dictionary<string, string>();
        public Experiment experiment = new Experiment();
    }

    // The selective-targeting experiment: who qualifies, and the values of each variant (so, msd, cv, bk, cff, usc, iscff, isusc).
    public class Experiment
    {
        public string id;
        public int minVersion;
        public List<string> skus = new List<string>();
        public List<JObject> variants = new List<JObject>();
    }

    public class Realm
    {
        public string realmId;
        public List<string> grants = new List<string>();
        public List<RealmUser> users = new List<RealmUser>();
        public List<JObject> connectedOfferings = new List<JObject>();
        public List<JObject> accessRequests = new List<JObject>();
        public List<JObject> emails = new List<JObject>();
    }

    public class RealmUser
    {
        public string personaId;
        public string authId;
        public string email;
        public string qbnRole;
        public string businessRole = "EMPLOYEE";
        public List<string> roles = new List<string>();
    }

    public class IntuitServices : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly RealmDirectory Directory;
        public int RequestCount;

        public IntuitServices(int port, string realmDirectoryFile)
        {
            Directory = JsonConvert.DeserializeObject<RealmDirectory>(File.ReadAllText(realmDirectoryFile));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            using (IntuitServices services = new IntuitServices(int.Parse(args[0]), args[1]))
            {
                services.Start();
                Console.WriteLine("Intuit services stand-in listening on http://127.0.0.1:" + args[0] + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status;
            string reply;
            lock (Directory)
            {
                RequestCount++;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                try
                {
                    status = Route(context.Request, context.Request.Url.AbsolutePath.TrimEnd('/'), body, out reply);
                }
                catch (Exception e)
                {
                    status = 500;
                    reply = Error(e.Message, 20);
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + status + " " + reply);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private int Route(HttpListenerRequest request, string path, string body, out string reply)
        {
            reply = Error("Not found", 20);
            if (path == "/v1/users" || path.StartsWith("/v1/users/"))
            {
                return Users(request, path, body, out reply);
            }
            if (path == "/v1/realm/rfa/validate" || path == "/v1/realm/requestForAccess")
            {
                return RequestForAccess(request, path, JObject.Parse(body), out reply);
            }
            if (path == "/v2/realms/timeStamp" || path == "/v2/realms/email" || path == "/v2/realms/connectedStatus")
            {
                return SimpleAuthServices(request, path, body, out reply);
            }
            if (path == "/v2/realm/offeringList")
            {
                return OfferingList(request, out reply);
            }
            Match assignment = Regex.Match(path, "^/api/v2/assignments/experiments/([^/]+)/users/([^/]+)$");
            if (assignment.Success)
            {
                return Assign(assignment.Groups[1].Value, assignment.Groups[2].Value, JObject.Parse(body), out reply);
            }
            return 404;
        }

        // Assigns a qualifying company file (QuickBooks version and SKU) to one variant of the experiment, the same one every time for its GUID.
        private int Assign(string experimentId, string companyGuid, JObject input, out string reply)
        {
            Experiment experiment = Directory.experiment;
            int version;
            bool qualifies = experiment.id == experimentId && experiment.variants.Count > 0
                && int.TryParse((string)input["qbdtmajorversion"], out version) && version >= experiment.minVersion
                && experiment.skus.Contains((string)input["sku"] ?? "", StringComparer.OrdinalIgnoreCase);
            if (!qualifies)
            {
                reply = Error("The company file is not part of experiment " + experimentId, 20);
                return 404;
            }
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(companyGuid.ToLowerInvariant()));
            JObject variant = experiment.variants[hash[0] % experiment.variants.Count];
            reply = JsonConvert.SerializeObject(new { payload = variant.ToString(Formatting.None) });
            return 200;
        }

        // The services that take the simple-auth header "Intuit_APIKey intuit_apikey=KEY" instead of a user's token.
        private int SimpleAuthServices(HttpListenerRequest request, string path, string body, out string reply)
        {
            if (!Regex.IsMatch(request.Headers["Authorization"] ?? "", @"^Intuit_APIKey intuit_apikey=\S+$"))
            {
                reply = Error("Unauthorized", 20);
                return 401;
            }
            if (path.EndsWith("/timeStamp"))
            {
                reply = DateTime.Now.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss-fff");
                return 200;
            }
            JObject input = JObject.Parse(body);
            Realm realm = FindRealm((string)input["realmId"]);
            if (path.EndsWith("/connectedStatus"))
            {
                reply = realm == null ? Error("Realm not found", 20) : (realm.connectedOfferings.Count > 0 ? "true" : "false");
                return realm == null ? 404 : 200;
            }
            string to = Payload((string)input["adminContent"]), from = Payload((string)input["userContent"]);
            reply = "false";
            if (realm != null && to != null && from != null)
            {
                JObject email = new JObject { { "to", to }, { "onBehalfOf", from }, { "templateId", input["templateId"] }, { "companyName", input["companyName"] }, { "realmId", realm.realmId } };
                realm.emails.Add(email);
                Console.WriteLine("E-MAIL " + email.ToString(Formatting.None));
                reply = "true";
            }
            return 200;
        }

        // The e-mail address in a payload of the host stand-in's GetEncryptedPayloadToSendEmail: url-encoded base64 of "EMAIL|TIMESTAMP"; null when it cannot be read.
        private static string Payload(string content)
        {
            try
            {
                string[] fields = Encoding.UTF8.GetString(Convert.FromBase64String(HttpUtility.UrlDecode(content ?? ""))).Split('|');
                return fields.Length == 2 ? fields[0] : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        // The realm's connected offerings, for a signed-in user of the realm.
        private int OfferingList(HttpListenerRequest request, out string reply)
        {
            string caller = Caller(request);
            Realm realm = FindRealm(request.Headers["intuit_realmid"]);
            if (caller == null || realm == null || !realm.users.Any(user => user.authId == caller))
            {
                reply = Error("Unauthorized", 20);
                return caller == null ? 401 : 403;
            }
            reply = JsonConvert.SerializeObject(new { isConnectedStatus = realm.connectedOfferings.Count > 0 ? "true" : "false", connectedOfferingIds = realm.connectedOfferings });
            return 200;
        }

        // The caller's auth id from "Intuit_IAM_Authentication intuit_authid=ID, intuit_token=RANDOM.EXPIRY", or null when the header is missing or the token has expired.
        private static string Caller(HttpListenerRequest request)
        {
            Match header = Regex.Match(request.Headers["Authorization"] ?? "", @"intuit_authid=([^,\s]+),\s*intuit_token=\S*\.(\d+)$");
            if (!header.Success || long.Parse(header.Groups[2].Value) < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                return null;
            }
            return header.Groups[1].Value;
        }

        private Realm FindRealm(string realmId)
        {
            return Directory.realms.FirstOrDefault(realm => realm.realmId == realmId);
        }

        private static string Error(string message, int userManagementStatusCode)
        {
            return JsonConvert.SerializeObject(new { timestamp = DateTime.UtcNow.ToString("o"), message, userManagementStatusCode });
        }

        private static string RFAError(int code, string message)
        {
            return JsonConvert.SerializeObject(new { code = code.ToString(), type = code == 401 ? "AUTHENTICATION" : "INVALID_REQUEST", message });
        }

        private object Role(string roleId)
        {
            string roleDesc;
            return new { roleId, roleDesc = Directory.roleDescriptions.TryGetValue(roleId, out roleDesc) ? roleDesc : roleId };
        }

        // Validate: the caller's business role in the realm and the requested roles it lacks. Request for access: records the request and answers the primary admin's e-mail.
        private int RequestForAccess(HttpListenerRequest request, string path, JObject input, out string reply)
        {
            string caller = Caller(request);
            Realm realm = FindRealm((string)input["realmId"]);
            List<string> requested = (input.SelectToken("webUserRoles.roleIdList") as JArray ?? new JArray()).Select(role => (string)role).ToList();
            string requestedBusinessRole = (string)input["businessRole"] ?? "EMPLOYEE";
            if (caller == null)
            {
                reply = RFAError(401, "UNAUTHORIZED");
                return 401;
            }
            if (realm == null)
            {
                reply = RFAError(400, "REALM_NOT_FOUND");
                return 400;
            }
            if (requested.Any(role => !realm.grants.Contains(role)))
            {
                reply = RFAError(400, "GRANTS_MISSING");
                return 400;
            }
            RealmUser user = realm.users.FirstOrDefault(member => member.authId == caller);
            if (path.EndsWith("/validate"))
            {
                string current = user == null ? "NOT_PART_OF_REALM" : user.businessRole;
                List<string> missing = requested.Where(role => user == null || !user.roles.Contains(role)).ToList();
                bool businessRoleMissing = user == null || (requestedBusinessRole == "CA" && current == "EMPLOYEE");
                reply = JsonConvert.SerializeObject(new
                {
                    currentBusinessRole = current,
                    rfarequired = current != "MMA" && (missing.Count > 0 || businessRoleMissing),
                    requiredRoles = new { offeringRoles = missing.Select(Role), businessRole = businessRoleMissing ? Role(requestedBusinessRole) : null }
                });
                return 200;
            }
            RealmUser primaryAdmin = realm.users.FirstOrDefault(member => member.businessRole == "MMA");
            if (primaryAdmin == null)
            {
                reply = RFAError(400, "NO_PRIMARY_ADMIN");
                return 400;
            }
            input["requesterAuthId"] = caller;
            realm.accessRequests.Add(input);
            reply = JsonConvert.SerializeObject(new { message = primaryAdmin.email });
            return 200;
        }

        // GET lists the realm's users, POST adds a user or updates the roles of one already in it, DELETE /{personaId} removes one.
        private int Users(HttpListenerRequest request, string path, string body, out string reply)
        {
            string caller = Caller(request);
            Realm realm = FindRealm(request.Headers["intuit_realmid"]);
            reply = Error("Unauthorized", 20);
            if (caller == null)
            {
                return 401;
            }
            if (realm == null || !realm.users.Any(user => user.authId == caller))
            {
                reply = Error("The caller is not a user of the realm", 20);
                return 403;
            }
            if (request.HttpMethod == "GET")
            {
                reply = JsonConvert.SerializeObject(new
                {
                    companyFileUsersResponse = new
                    {
                        companyFileUsers = realm.users.Select(user => new { userPersonaId = user.personaId, userAuthId = user.authId, userEmail = user.email, qbnRole = user.qbnRole, userRoles = user.roles, provisional = user.authId == null })
                    }
                });
                return 200;
            }
            if (request.HttpMethod == "DELETE")
            {
                string personaId = path.Substring("/v1/users/".Length);
                if (realm.users.RemoveAll(user => user.personaId == personaId) == 0)
                {
                    reply = Error("No user with persona id " + personaId, 20);
                    return 404;
                }
                reply = "";
                return 200;
            }
            JObject input = JObject.Parse(body);
            string email = (string)input["userEmail"];
            if (string.IsNullOrEmpty(email))
            {
                reply = Error("userEmail is required", 20);
                return 400;
            }
            List<string> roles = (input.SelectToken("companyFileUserRoles.currentSybaseRoles") as JArray ?? new JArray()).Select(role => (string)role["roleId"]).ToList();
            RealmUser existing = realm.users.FirstOrDefault(user => string.Equals(user.email, email, StringComparison.OrdinalIgnoreCase));
            if (existing == null)
            {
                existing = new RealmUser { personaId = Guid.NewGuid().ToString("N").Substring(0, 12), email = email, roles = roles };
                realm.users.Add(existing);
                reply = JsonConvert.SerializeObject(new { personaId = existing.personaId, userUpdated = false });
            }
            else if (!existing.roles.OrderBy(role => role).SequenceEqual(roles.OrderBy(role => role)))
            {
                existing.roles = roles;
                reply = JsonConvert.SerializeObject(new { personaId = existing.personaId, userUpdated = true });
            }
            else
            {
                reply = JsonConvert.SerializeObject(new { personaId = "", userUpdated = false });
            }
            return 200;
        }
    }
}
