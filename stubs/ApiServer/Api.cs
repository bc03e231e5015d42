// Stand-in for the app's backend web API. Every request is a POST of
// {"callBackMethod","methodType","params","object"} to one URL; the server dispatches on the
// normalised callBackMethod, checks the session token, acts for the token's user and answers
// with the bare JSON of the client's result type (string results as JSON strings).
using System.Buffers.Text;
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace AlnoVik.ApiServer;

/// <summary>Runs the server in-process on a free loopback port, with fresh state from the seed.</summary>
public sealed class ApiServerHost : IAsyncDisposable
{
    readonly WebApplication app;
    public string Url { get; }
    public ServerState State { get; }

    ApiServerHost(WebApplication app, ServerState state, string url) { this.app = app; State = state; Url = url; }

    public static async Task<ApiServerHost> StartAsync()
    {
        var state = ServerState.Load();
        var app = Build(new[] { "--urls", "http://127.0.0.1:0", "--hostBuilder:reloadConfigOnChange", "false" }, state, false);
        await app.StartAsync();
        return new ApiServerHost(app, state, app.Urls.First().TrimEnd('/') + "/");
    }

    public async ValueTask DisposeAsync() { await app.StopAsync(); await app.DisposeAsync(); }

    internal static WebApplication Build(string[] args, ServerState state, bool log)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        if (!log) builder.Logging.ClearProviders();
        var app = builder.Build();
        var api = new Api(state);
        app.MapPost("/{**path}", api.Handle);
        return app;
    }
}

/// <summary>One request: params (lenient query-like string), the JSON object, the acting user.</summary>
sealed class Call
{
    public HttpRequest Request;
    public User User;
    public string Raw;
    public JsonElement Obj;
    public Dictionary<string, string> P;
    public string S(string key) => P.TryGetValue(key, out var v) ? v.Trim() : "";
    public int I(string key) => int.TryParse(S(key), out var v) ? v : 0;
    public string O(string key) => Api.Get(Obj, key);
    public int OI(string key) => int.TryParse(O(key), out var v) ? v : 0;
}

sealed record Reply(int Status, object Body);

sealed class Api
{
    const string NotAssigned = "Technician not assigned to this work order";
    static readonly string[] Open = { "tokens/generatetoken", "validations/isalive", "versions/getcurrentversion" };
    static readonly string[] MsStatuses = { "NA", "Pending", "Done" };
    static readonly string[] Owners = { "", "Contractor", "Customer", "Sub-Contractor" };
    static readonly string[] Languages = { "", "Arabic", "English", "French", "Russian", "German" };
    static readonly Dictionary<string, string[]> StatusTexts = new()
    {
        ["Assigned"] = new[] { "Assigned", "Assigné" }, ["AcceptedByTech"] = new[] { "Accepted", "Accepté" },
        ["RejectedByTech"] = new[] { "Rejected", "Rejeté" }, ["InProgress"] = new[] { "In progress", "En cours" },
        ["Pending"] = new[] { "Pending", "En attente" }, ["Completed"] = new[] { "Completed", "Terminé" },
    };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly JsonSerializerOptions Out = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static string Today => DateTime.Today.ToString("dd/MM/yyyy", Inv);

    readonly ServerState st;
    readonly Dictionary<string, Func<Call, object>> map;

    public Api(ServerState state)
    {
        st = state;
        map = new()
        {
            ["tokens/generatetoken"] = Login,
            ["login/changepassword"] = ChangePassword,
            ["country/getcountryculture"] = c => st.Countries.Find(x => x.Id == (c.I("countryId") is var i and not 0 ? i : c.User.CountryId))?.Culture ?? "",
            ["validations/isalive"] = c => true,
            ["validations/cantechdoaction"] = c => Tf(Assigned(c, c.I("id")) is { } w && c.User.CanDoActions && w.Status is not ("Assigned" or "RejectedByTech" or "Completed")),
            ["validations/istechassignedtoworkorder"] = c => Tf(Assigned(c, c.I("woId")) != null),
            ["versions/getcurrentversion"] = CurrentVersion,
            ["exceptions/addmobileexception"] = LogException,
            ["notifications/updatepushnotificationservicetoken"] = SavePushToken,
            ["notifications/getmailnotifications"] = MailNotifications,
            ["notifications/mailnotificationfollow"] = c => Follow(c, true),
            ["notifications/mailnotificationnotfollow"] = c => Follow(c, false),
            ["todolists/readtodolist"] = ToDo,
            ["workorders/getallassignedworkorders"] = c => MyWos(c.User).Where(w => Matches(c.S("action"), c.User, w)).Select(w => WoOut(w, c.S("culture"))).ToList(),
            ["workorders/readwoinfo"] = c => Assigned(c, c.I("id")) is { } w ? WoOut(w, c.S("CultureName")) : null,
            ["workorders/readallworkorderinfo"] = AllInfo,
            ["workorders/readallworkorderitems"] = c => Page(Items(c, c.I("woId")), c),
            ["workorders/acceptrejectworkorder"] = AcceptReject,
            ["workorders/submitworkorder"] = SubmitWorkOrder,
            ["workorders/readallwoservices"] = c => ProjectServices(c, c.I("woId")),
            ["workorders/readallwoactivities"] = c => Activities(c, c.I("woId")),
            ["serviceactivities/acknowledgeserviceactivity"] = AckActivity,
            ["sites/readsiteinfo"] = c => st.Sites.Find(s => s.Id == c.I("id")) is { } s ? SiteOut(s) : null,
            ["milestones/readwomilestone"] = c => new { PWO_ID = c.S("id"), Milestones = Milestones(c, c.I("id")) },
            ["milestones/ackwomilestone"] = AckMilestone,
            ["milestones/ackallwomilestones"] = AckAllMilestones,
            ["milestones/submitallwomilestones"] = SubmitMilestones,
            ["milestones/readwomilestonehold"] = Holds,
            ["milestones/changemilestonedata"] = ChangeMilestone,
            ["milestones/techviewsubmitmilestone"] = c => c.User.CanSubmitMilestones ? "1" : "0",
            ["contingencies/readwocontingencies"] = c => new { PWO_ID = c.S("id"), Contingencies = Contingencies(c, c.I("id")) },
            ["contingencies/submitwocontingency"] = SubmitContingency,
            ["contingencies/deletecontingency"] = DeleteContingency,
            ["contingencies/getfailuretypes"] = c => FailureTypes(c.User),
            ["contingencies/getallservices"] = c => CatalogServices(c.User),
            ["contingencies/getfailingactivityservice"] = Slips,
            ["contingencies/getcurrentservice"] = c => MyProjectService(c, c.I("id")) is { } p ? new { Service_Ref = p.Ref } : null,
            ["contingencies/addcontingencyservice"] = AddContingency,
            ["documents/readwodocuments"] = c => Docs(c).Select(x => Placeholder(c, x.d, x.l)).ToList(),
            ["documents/readwodocumentscount"] = c => Docs(c).Count().ToString(),
            ["documents/getdocumentinfo"] = c => Page(Infos(c, d => d.Id == c.I("documentId")), c),
            ["documents/getwodocumentinfo"] = c => Page(WoInfos(c, c.I("pwoId")), c),
            ["documents/getmiscellaneous"] = c => MiscTypes(c.User),
            ["documents/addwodocumentmiscellaneous"] = AddMiscellaneous,
            ["documents/uploaddocument"] = Upload,
            ["documents/downloaddocument"] = Download,
            ["documents/updateacknowledgedocument"] = AckDocument,
            ["documents/submitdocument"] = SubmitDocument,
        };
    }

    public async Task Handle(HttpContext ctx)
    {
        Reply r;
        try
        {
            using var doc = await JsonDocument.ParseAsync(ctx.Request.Body);
            var name = Get(doc.RootElement, "callBackMethod");
            r = string.IsNullOrWhiteSpace(name) ? new Reply(400, "Malformed request: no callBackMethod")
                : Dispatch(name.Trim().Trim('/').ToLowerInvariant(), doc.RootElement, ctx.Request);
        }
        catch (JsonException) { r = new Reply(400, "Malformed request"); }
        ctx.Response.StatusCode = r.Status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(JsonSerializer.Serialize(r.Body, Out));
    }

    Reply Dispatch(string name, JsonElement env, HttpRequest request)
    {
        if (!map.TryGetValue(name, out var handler)) return new Reply(404, "Unknown method " + name);
        var c = new Call { Request = request, Raw = Get(env, "params") ?? "", Obj = Prop(env, "object") };
        c.P = ParseParams(c.Raw);
        lock (st)
        {
            if (!Open.Contains(name))
            {
                var token = request.Headers["token"].ToString();
                if (!st.Sessions.TryGetValue(token, out var s) || s.Expires <= DateTime.UtcNow)
                {
                    st.Sessions.Remove(token);
                    return new Reply(401, "Invalid or expired token");
                }
                c.User = st.Users.Find(u => u.LoginId == s.LoginId && u.Active);
                if (c.User == null) return new Reply(401, "Invalid user");
            }
            try { return new Reply(200, handler(c)); }
            catch (Exception e) { return new Reply(500, "Server error: " + e.Message); }
        }
    }

    // ---- request reading ----

    /// <summary>Splits on '&amp;' and the first '='; values are URL-decoded (the app escapes free
    /// text) and trimmed when read. A piece that is no "key=value" (unescaped text holding '&amp;')
    /// goes back into the previous value; later keys win.</summary>
    static Dictionary<string, string> ParseParams(string raw)
    {
        var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string last = null;
        foreach (var piece in raw.Split('&'))
        {
            var i = piece.IndexOf('=');
            var key = i > 0 ? piece[..i].Trim() : "";
            if (key.Length == 0 || key.Any(char.IsWhiteSpace))
            {
                if (last != null) d[last] += "&" + Uri.UnescapeDataString(piece);
                continue;
            }
            d[last = key] = Uri.UnescapeDataString(piece[(i + 1)..]);
        }
        return d;
    }

    internal static JsonElement Prop(JsonElement e, string name)
    {
        if (e.ValueKind == JsonValueKind.Object)
            foreach (var p in e.EnumerateObject())
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
        return default;
    }

    internal static string Get(JsonElement e, string name)
    {
        var v = Prop(e, name);
        return v.ValueKind switch { JsonValueKind.String => v.GetString(), JsonValueKind.Undefined or JsonValueKind.Null => null, _ => v.GetRawText() };
    }

    static bool TryDate(string s, out DateTime d) => DateTime.TryParseExact(s, "dd/MM/yyyy", Inv, DateTimeStyles.None, out d);
    static DateTime? Date(string s) => TryDate(s, out var d) ? d : null;

    /// <summary>Month first, with '/', '.' or '-' as separator (the client formats in its culture).</summary>
    static bool TryMonthFirst(string s, out DateTime d)
    {
        d = default;
        var p = (s ?? "").Split('/', '.', '-', ' ');
        return p.Length >= 3 && int.TryParse(p[0], out var m) && int.TryParse(p[1], out var day) && int.TryParse(p[2], out var y)
            && DateTime.TryParseExact($"{m:00}/{day:00}/{y:0000}", "MM/dd/yyyy", Inv, DateTimeStyles.None, out d);
    }

    static string Tf(bool b) => b ? "true" : "false";
    static List<object> Page(IEnumerable<object> q, Call c)
    {
        q = q.Skip(c.I("startRowIndex"));
        return (c.I("maximumRows") is var n and > 0 ? q.Take(n) : q).ToList();
    }
    static string Abs(Call c, string path) => path != null && path.StartsWith("~/")
        ? $"{c.Request.Scheme}://{c.Request.Host}{c.Request.PathBase}/{path[2..]}" : path;

    // ---- lookups ----

    IEnumerable<WorkOrder> MyWos(User u) => st.WorkOrders.Where(w => w.Techs.Contains(u.LoginId));
    WorkOrder Assigned(Call c, int wo) => st.WorkOrders.Find(w => w.Id == wo && w.Techs.Contains(c.User.LoginId));
    Site SiteOf(int? id) => st.Sites.Find(s => s.Id == id);
    ProjectService MyProjectService(Call c, int id) => st.ProjectServices.Find(p => p.Id == id && Assigned(c, p.PwoId) != null);
    DocVersion Latest(int doc) => st.DocVersions.Where(v => v.DocumentId == doc).MaxBy(v => v.Version);
    IEnumerable<Activity> ActivitiesOf(int wo) => st.Activities.Where(a => st.ProjectServices.Any(p => p.Id == a.ServiceId && p.PwoId == wo));

    /// <summary>The documents the user's company may see, with the company's link.</summary>
    IEnumerable<(Document d, DocLink l)> Visible(User u) =>
        from d in st.Documents where d.SubcoAccess
        from l in st.DocLinks where l.DocumentId == d.Id && l.CompanyId == u.CompanyId
        select (d, l);

    // ---- login, password, version, logging, notifications ----

    object Login(Call c)
    {
        if (Assertion(c.Request.Headers["assertion"].ToString()) is not { } jwt || Get(jwt, "ApplicationId") != st.ApplicationId)
            return new { ErrorMessage = "Invalid assertion." };
        var u = st.Users.Find(x => string.Equals(x.Mail, Get(jwt, "Mail")?.Trim(), StringComparison.OrdinalIgnoreCase));
        if (u == null || u.Password != Get(jwt, "Password")) return new { ErrorMessage = "Invalid user name or password." };
        if (!u.Active) return new { ErrorMessage = "This user is not active." };
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        st.Sessions[token] = new Session
        {
            Token = token, LoginId = u.LoginId, Device = Get(jwt, "DeviceInfo") ?? Get(jwt, "DeviceSerial"),
            Issued = DateTime.UtcNow, Expires = DateTime.UtcNow.AddMinutes(st.TokenMinutes),
        };
        return new
        {
            Token = token, ErrorMessage = (string)null, LoginId = u.LoginId.ToString(), CountryId = u.CountryId.ToString(),
            CompanyId = u.CompanyId.ToString(), BranchId = u.BranchId, CompanyName = st.Companies.Find(x => x.Id == u.CompanyId)?.Name,
            CompanyContactId = u.CompanyContactId.ToString(), Mail = u.Mail,
        };
    }

    /// <summary>The payload of an HS256 JWT signed with the app's key, or null.</summary>
    JsonElement? Assertion(string jwt)
    {
        var parts = jwt.Split('.');
        if (parts.Length != 3) return null;
        try
        {
            var sig = HMACSHA256.HashData(Encoding.UTF8.GetBytes(st.AssertionKey), Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
            if (!CryptographicOperations.FixedTimeEquals(sig, Base64Url.DecodeFromChars(parts[2]))
                || Get(JsonDocument.Parse(Base64Url.DecodeFromChars(parts[0])).RootElement, "alg") != "HS256") return null;
            return JsonDocument.Parse(Base64Url.DecodeFromChars(parts[1])).RootElement;
        }
        catch (Exception e) when (e is FormatException or JsonException) { return null; }
    }

    object ChangePassword(Call c)
    {
        var u = c.User;
        string old = c.O("OldPassword"), pw = c.O("NewPassword") ?? "";
        if (!string.Equals(c.O("CreatorMail")?.Trim(), u.Mail, StringComparison.OrdinalIgnoreCase)) return "Error: Invalid user email.";
        if (old != u.Password) return "Error: Invalid old password.";
        var policy = pw.Length < 8 ? "be greater than or equal 8 characters"
            : pw.Length > 128 ? "be less than or equal 128 characters"
            : !pw.Any(char.IsLower) ? "contains at least one lower character"
            : !pw.Any(char.IsUpper) ? "contains at least one upper character"
            : !pw.Any(char.IsDigit) ? "contains at least one number character"
            : pw.All(char.IsLetterOrDigit) ? "contains at least one special character" : null;
        if (policy != null) return $"Password should {policy}.";
        if (pw == u.Password || u.PasswordHistory.Contains(pw)) return "Error: Password is already used before.";
        u.PasswordHistory.Add(u.Password);
        u.Password = pw;
        return "Password changed successfully.";
    }

    object CurrentVersion(Call c)
    {
        var os = c.S("operatingSystem");
        var v = st.AppVersions.Find(x => string.Equals(x.Os, os, StringComparison.OrdinalIgnoreCase));
        return v == null ? new { Version = (string)null, Message = (string)null, DownloadLink = (string)null, ExceptionMessage = "No version is published for " + os }
            : new { v.Version, v.Message, DownloadLink = Abs(c, v.DownloadLink), ExceptionMessage = (string)null };
    }

    /// <summary>Message and stack trace are free text: cut at the known keys, the stack trace last.</summary>
    object LogException(Call c)
    {
        string Cut(string from, string to)
        {
            var i = c.Raw.IndexOf(from, StringComparison.Ordinal);
            if (i < 0) return "";
            i += from.Length;
            var j = to == null ? -1 : c.Raw.IndexOf(to, i, StringComparison.Ordinal);
            return (j < 0 ? c.Raw[i..] : c.Raw[i..j]).Trim();
        }
        st.Exceptions.Add(new ExceptionLog
        {
            LoginId = c.I("loginId"), ByLoginId = c.User.LoginId, DeviceInfo = Cut("&deviceInfo=", "&exceptionMessage="),
            Message = Cut("&exceptionMessage=", "&stackTrace="), StackTrace = Cut("&stackTrace=", null), Date = DateTime.Now,
        });
        return "success";
    }

    object SavePushToken(Call c)
    {
        var os = c.I("pushNotificationOS");
        st.PushTokens.RemoveAll(p => p.LoginId == c.User.LoginId && p.Os == os);
        st.PushTokens.Add(new PushToken { LoginId = c.User.LoginId, Os = os, Token = c.S("notificationToken"), Date = DateTime.Now });
        return "success";
    }

    bool Follows(User u, int mail) => st.MailFollows.Any(f => f.LoginId == u.LoginId && f.MailId == mail && f.Follow);

    /// <summary>Texts of the asked country, else of country 0 (the default language).</summary>
    object MailNotifications(Call c)
    {
        int group = c.I("groupId"), country = c.I("CountryID");
        var list = st.MailNotifications.Where(m => group == 0 || m.GroupId == group).GroupBy(m => m.Id)
            .Select(g => g.FirstOrDefault(m => m.CountryId == country) ?? g.FirstOrDefault(m => m.CountryId == 0)).Where(m => m != null)
            .Select(m => new { PROCESS_MAIL_ID = m.Id.ToString(), DESCRIPTION = m.Description, GROUP_NAME = m.GroupName, STATUS = Tf(Follows(c.User, m.Id)), MESSAGE_SUBJECT = m.Subject });
        return new { MailNotifications = list.ToList(), ErrorMessage = (string)null };
    }

    object Follow(Call c, bool on)
    {
        var ids = Prop(c.Obj, "ProcessMailsIDs") is { ValueKind: JsonValueKind.Array } a
            ? a.EnumerateArray().Select(x => int.TryParse(x.ToString(), out var i) ? i : 0).Where(i => st.MailNotifications.Any(m => m.Id == i)).Distinct().ToList()
            : new List<int>();
        foreach (var id in ids)
        {
            var f = st.MailFollows.Find(x => x.LoginId == c.User.LoginId && x.MailId == id);
            if (f == null) st.MailFollows.Add(f = new MailFollow { LoginId = c.User.LoginId, MailId = id });
            f.Follow = on;
        }
        return new { Result = "success", ErrorMessage = (string)null, ProcessMailsIDs = ids };
    }

    // ---- to-do list and work orders ----

    ToDoKey KeyOf(string key) => st.ToDoKeys.Find(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase));

    object ToDo(Call c)
    {
        var key = c.S("Action");
        var k = KeyOf(key);
        var count = k == null ? 0 : MyWos(c.User).Count(w => Rule(k.Rule, c.User, w));
        return new[] { new { query = k?.Key ?? key, Action = count.ToString(), ORDERLine = k?.Order ?? 0, Type = k?.Type ?? "", MyToDoList = k?.Text ?? key } };
    }

    /// <summary>An empty or unknown action lists every work order of the user.</summary>
    bool Matches(string action, User u, WorkOrder w) => KeyOf(action) is not { } k || Rule(k.Rule, u, w);

    bool Rule(string rule, User u, WorkOrder w)
    {
        var ms = st.Milestones.Where(m => m.PwoId == w.Id);
        var docs = st.Documents.Where(d => d.Scope == "Wo" && d.PwoId == w.Id);
        var versions = docs.SelectMany(d => st.DocVersions.Where(v => v.DocumentId == d.Id));
        return rule switch
        {
            "assigned" => w.Status == "Assigned",
            "ack" => ms.Any(m => m.CanAck),
            "NotSubmitted" => ms.Any(m => m.Enabled && m.Validation == rule),
            "UpdateRequired" or "WaitingValidation" or "Rejected" => ms.Any(m => m.Validation == rule),
            "requested" => st.Contingencies.Any(x => x.PwoId == w.Id && x.Status == "Requested"),
            "downloaded" => versions.Any(v => v.DownloadedBy.Contains(u.LoginId)),
            "cancelled" => ActivitiesOf(w.Id).Any(a => a.Cancelled && a.Ack == 0),
            "quality" => w.RejectedByQuality,
            "misc" => docs.Any(d => d.Misc && (Latest(d.Id) is not { } v || v.Status == 1 && !v.Submitted)),
            "adhoc" => versions.Any(v => !v.FromSubco && !v.DownloadedBy.Contains(u.LoginId)),
            _ => false,
        };
    }

    object WoOut(WorkOrder w, string culture)
    {
        var mm = st.MasterMissions.Find(m => m.Id == w.MasterMissionId);
        var texts = StatusTexts.GetValueOrDefault(w.Status);
        return new
        {
            PWO_Id = w.Id, WO_Ref = w.Ref, Project_Name = mm?.Project ?? "", Customer_Name = mm?.Customer ?? "",
            Contact_email = w.ContactEmail, PWO_Status = w.PwoStatus, Internal_Status = w.Status,
            Internal_Status_Display = texts == null ? w.Status : texts[culture?.StartsWith("fr") == true ? 1 : 0],
            Site_A = SiteOf(w.SiteA)?.Name ?? "", Site_B = SiteOf(w.SiteB)?.Name ?? "", Site_A_ID = w.SiteA.ToString(), Site_B_ID = w.SiteB.ToString(),
            Master_Missions_ID = w.MasterMissionId, Start_Date = w.Start, End_Date = w.End, Assigned_Date = w.Assigned,
            Acceptance_Date = w.Accepted, Received_Date = w.Received, Start_Date_DT = w.Start, End_Date_DT = w.End,
            Start_Date_DT_2 = Date(w.Start), Assigned_Date_DT_2 = Date(w.Assigned), Country_Id = w.CountryId, Company_Id = w.CompanyId,
        };
    }

    object AllInfo(Call c)
    {
        var wo = c.I("woId");
        var err = Assigned(c, wo) == null ? NotAssigned : null;
        var docs = err == null ? Docs(c).Select(x => Placeholder(c, x.d, x.l)).ToList() : new();
        return new
        {
            woMilestones = new { PWO_ID = wo.ToString(), Milestones = Milestones(c, wo), ErrorMessage = err },
            woDocumentsCount = docs.Count, woDocuments = docs, woDocumentInfo = Page(WoInfos(c, wo), c),
            woMiscellaneous = MiscTypes(c.User), woItems = Items(c, wo), woProjectServices = ProjectServices(c, wo),
            woActivities = Activities(c, wo), woContingencies = new { PWO_ID = wo.ToString(), Contingencies = Contingencies(c, wo) },
            woFailureTypes = FailureTypes(c.User), woFailureProjectService = ProjectServices(c, wo), woServices = CatalogServices(c.User),
            ErrorMessage = err,
        };
    }

    IEnumerable<object> Items(Call c, int wo) => Assigned(c, wo) is not { } w ? Array.Empty<object>()
        : st.Items.Where(i => i.PwoId == wo).Select(i => new
        {
            PWO_Id = wo, PWO_Ref = w.Ref, Site_Code = SiteOf(i.SiteId)?.Code, Site_Name = SiteOf(i.SiteId)?.Name, Sup_CN = i.SupCN, Sup_PN = i.SupPN,
            i.Description, QTY = i.Qty, i.Price, Total_Price = i.Qty * i.Price, SupplierNote = i.Note, IsAdditional = i.Additional,
        });

    object AcceptReject(Call c)
    {
        if (Assigned(c, c.I("woId")) is not { } w) return NotAssigned;
        if (w.Status != "Assigned") return "The work order is not waiting for acceptance.";
        switch (c.S("action").ToLowerInvariant())
        {
            case "accept": w.Status = "AcceptedByTech"; w.Accepted = Today; break;
            case "reject": w.Status = "RejectedByTech"; w.Comment = c.S("comment"); break;
            default: return "Unknown action " + c.S("action");
        }
        return "success";
    }

    /// <summary>Completes the work order unless milestones, contingencies or expected documents are open.</summary>
    object SubmitWorkOrder(Call c)
    {
        if (Assigned(c, c.I("woId")) is not { } w) return new { Operations = NotAssigned, ContingencyCount = 0, AttachmentNames = "", MILESTONE_PWO_REF = "" };
        if (w.Status is not ("AcceptedByTech" or "InProgress" or "Pending"))
            return new { Operations = "The work order can't be submitted in status " + w.Status, ContingencyCount = 0, AttachmentNames = "", MILESTONE_PWO_REF = "" };
        var open = st.Contingencies.Count(x => x.PwoId == w.Id && x.Status is "Created" or "Requested");
        var missing = st.Documents.Where(d => d.Scope == "Wo" && d.PwoId == w.Id && d.Expected && !st.DocVersions.Any(v => v.DocumentId == d.Id && v.Submitted)).Select(d => d.Name).ToList();
        var msOpen = st.Milestones.Any(m => m.PwoId == w.Id && m.Status == "Pending");
        var ops = new[] { msOpen ? "Milestones" : null, open > 0 ? "Contingencies" : null, missing.Count > 0 ? "Attachments" : null }.Where(x => x != null).ToList();
        if (ops.Count == 0) w.Status = "Completed";
        return new { Operations = ops.Count == 0 ? "success" : string.Join(", ", ops), ContingencyCount = open, AttachmentNames = string.Join(", ", missing), MILESTONE_PWO_REF = msOpen ? w.Ref : "" };
    }

    List<object> ProjectServices(Call c, int wo) => Assigned(c, wo) is not { } w ? new()
        : st.ProjectServices.Where(p => p.PwoId == wo).Select(p => (object)new
        {
            PROJECT_SERVICES_ID = p.Id, PROJECT_SERVICES_REF = p.Ref, SERVICE_NAME = p.Name,
            Site_Code = SiteOf(p.SiteId)?.Code, Site_Name = SiteOf(p.SiteId)?.Name, WO_Ref = w.Ref, PWO_Id = wo,
        }).ToList();

    List<object> Activities(Call c, int wo) => Assigned(c, wo) == null ? new()
        : (from a in st.Activities join p in st.ProjectServices on a.ServiceId equals p.Id where p.PwoId == wo
           select (object)new
           {
               Subco_Project_Services_Slips_ID = a.Id, Project_Services_Slips_ID = a.SlipId, Activity_Name = a.Name, Received_DATE = a.Received,
               PROJECT_SERVICES_REF = p.Ref, SERVICE_NAME = p.Name, PROJECT_SERVICES_ID = p.Id, IS_CANCELLED = a.Cancelled, IS_ACK = a.Ack, PWO_Id = wo,
           }).ToList();

    object AckActivity(Call c)
    {
        var wo = c.I("woId");
        if (Assigned(c, wo) == null) return NotAssigned;
        var a = ActivitiesOf(wo).FirstOrDefault(x => x.Id == c.I("id"));
        if (a == null) return "Activity not found on this work order.";
        a.Ack = 1;
        a.AckBy = c.User.LoginId;
        return "success";
    }

    static object SiteOut(Site s) => new
    {
        Site_ID = s.Id, Site_Name = s.Name, Site_Code = s.Code, Site_Address = s.Address, Country_Name = s.Country, s.Zone, s.Comment,
        Site_Contact = s.Contact, s.Customer, Longitude = s.Long, Latitude = s.Lat, s.Location, s.City, Zip_Code = s.Zip,
    };

    // ---- milestones ----

    List<object> Milestones(Call c, int wo) => Assigned(c, wo) is not { } w ? new()
        : st.Milestones.Where(m => m.PwoId == wo).OrderBy(m => Date(m.Planned)).Select(m => (object)new
        {
            Subco_SR_WO_Milestone_Id = m.Id, WO_Milestone_Id = m.WoMilestoneId.ToString(), Milestone_Name = m.Name, SITE_NAME = SiteOf(w.SiteA)?.Name,
            Is_Allowed_To_Ack = m.CanAck, Is_Allowed_To_Hold = m.CanHold, Is_Enable = m.Enabled ? "1" : "0", Planned_Date = m.Planned,
            Actual_Date = m.Actual, m.Status, Status_Id = (Array.IndexOf(MsStatuses, m.Status) + 1).ToString(), m.Comment, PWO_Id = wo,
        }).ToList();

    object Holds(Call c)
    {
        var id = c.I("woMilestoneId");
        var mine = st.Milestones.Any(m => m.WoMilestoneId == id && Assigned(c, m.PwoId) != null);
        return new
        {
            WO_Milestone_Id = id.ToString(),
            MilestonesHold = st.MilestoneHolds.Where(h => mine && h.Ms == id).Select(h => new
            {
                WO_Milestone_Id = h.Ms.ToString(), Reason_Type = h.Type, Reason_Code = h.Code, Change_Date = h.Date,
                Change_Time = h.Time, Old_Value = h.Old, New_Value = h.New, Reason_Description = h.Desc,
            }).ToList(),
        };
    }

    void Ack(Milestone m, User u) { m.CanAck = false; m.AckBy = u.LoginId; m.AckDate = Today; }

    object AckMilestone(Call c)
    {
        var wo = c.I("pwo_id");
        if (Assigned(c, wo) == null) return NotAssigned;
        var m = st.Milestones.Find(x => x.Id == c.I("subco_sr_wo_milestone_id") && x.PwoId == wo);
        if (m == null || !m.CanAck) return "The milestone has no change to acknowledge.";
        Ack(m, c.User);
        return "success";
    }

    object AckAllMilestones(Call c)
    {
        var wo = c.I("pwo_id");
        if (Assigned(c, wo) == null) return NotAssigned;
        foreach (var m in st.Milestones.Where(x => x.PwoId == wo && x.CanAck)) Ack(m, c.User);
        return "success";
    }

    /// <summary>Sends the user's milestone updates to the customer for validation.</summary>
    object SubmitMilestones(Call c)
    {
        var wo = c.I("pwo_id");
        if (Assigned(c, wo) == null) return NotAssigned;
        if (!c.User.CanSubmitMilestones) return "The technician may not submit milestones.";
        foreach (var m in st.Milestones.Where(x => x.PwoId == wo && x.Enabled && x.Validation == "NotSubmitted")) m.Validation = "WaitingValidation";
        return "success";
    }

    /// <summary>An empty field leaves its value; an actual date makes the milestone Done and logs
    /// a delay when later than planned.</summary>
    object ChangeMilestone(Call c)
    {
        var wo = c.I("woId");
        if (Assigned(c, wo) == null) return NotAssigned;
        var m = st.Milestones.Find(x => x.Id == c.I("subco_sr_wo_milestone_id") && x.PwoId == wo);
        if (m == null) return "Milestone not found on this work order.";
        if (!m.Enabled) return $"Milestone {m.Name} is not editable.";
        string actual = c.S("actual_date"), comment = c.S("comment");
        var status = MsStatuses.FirstOrDefault(s => string.Equals(s, c.S("status"), StringComparison.OrdinalIgnoreCase));
        if (actual != "")
        {
            if (!TryDate(actual, out var d)) return $"Invalid actual date {actual} for {m.Name}.";
            if (d > DateTime.Today) return $"The actual date of {m.Name} can't be in the future.";
            if (actual != m.Actual && TryDate(m.Planned, out var planned) && d > planned)
                st.MilestoneHolds.Add(new MilestoneHold
                {
                    Ms = m.WoMilestoneId, Type = "Delay Actual Date", Code = "ACTUAL-DATE", Date = Today,
                    Time = DateTime.Now.ToString("HH:mm:ss", Inv), Old = m.Planned, New = actual, Desc = "Actual date later than planned",
                });
            m.Actual = actual;
            m.Status = "Done";
        }
        else if (status is "NA" or "Pending") { m.Status = status; m.Actual = ""; }
        else if (status == "Done" && m.Actual == "") return $"Actual date is required for {m.Name}.";
        else if (status == null && c.S("status") != "") return $"Unknown status {c.S("status")} for {m.Name}.";
        if (comment != "") m.Comment = comment;
        m.Validation = "NotSubmitted";
        return "success";
    }

    // ---- contingencies ----

    List<object> Contingencies(Call c, int wo) => Assigned(c, wo) == null ? new()
        : st.Contingencies.Where(x => x.PwoId == wo).Select(x =>
        {
            var p = st.ProjectServices.Find(s => s.Id == x.ServiceId);
            return (object)new
            {
                PWO_ID = wo, SR_WO_Contingency_Services_ID = x.Id, ContingencyID = x.ContingencyId, Failing_Service_Reference = p?.Ref, Failing_Service_Name = p?.Name,
                Failure_Type = st.FailureTypes.Find(f => f.Id == x.FailureTypeId)?.Name, Failure_date = x.FailureDate, x.Status,
                Requested_service = st.Services.Find(s => s.Id == x.CatalogId)?.Name, QTY = x.Qty, Subco_Comment = x.SubcoComment,
                ContingencyStatus = x.Status == "Created",
            };
        }).ToList();

    object SubmitContingency(Call c)
    {
        var wo = c.I("woId");
        if (Assigned(c, wo) == null) return NotAssigned;
        var x = st.Contingencies.Find(k => k.Id == c.I("contingencyId") && k.PwoId == wo);
        if (x?.Status != "Created") return "The contingency can't be submitted.";
        x.Status = "Requested";
        return "success";
    }

    object DeleteContingency(Call c)
    {
        var wo = c.I("woId");
        if (Assigned(c, wo) == null) return NotAssigned;
        var x = st.Contingencies.Find(k => k.Id == c.I("id") && k.PwoId == wo);
        if (x?.Status != "Created") return "error";
        st.Contingencies.Remove(x);
        return "success";
    }

    List<object> FailureTypes(User u) => st.FailureTypes.Where(f => f.CountryId == u.CountryId)
        .Select(f => (object)new { SR_Failure_TYPES_ID = f.Id, SR_Failure_TYPES_NAME = f.Name, Country_Id = f.CountryId }).ToList();

    List<object> CatalogServices(User u) => st.Services.Where(s => s.CountryId == u.CountryId)
        .Select(s => (object)new { Service_ID = s.Id, Service_Name = s.Name, Country_Id = s.CountryId, Service_Code = s.Code }).ToList();

    object Slips(Call c) => MyProjectService(c, c.I("id")) is not { } p ? new List<object>()
        : st.Activities.Where(a => a.ServiceId == p.Id).Select(a => new
        {
            Project_Services_Slip_ID = a.SlipId, Project_Services_Slip_Ref = a.Ref, Activity = a.Name, Project_Services_ID = p.Id, PWO_ID = p.PwoId,
        }).ToList();

    object AddContingency(Call c)
    {
        var wo = c.OI("pwoId");
        if (Assigned(c, wo) is not { } w) return NotAssigned;
        var p = st.ProjectServices.Find(x => x.Id == c.OI("iProjectServicesId") && x.PwoId == wo);
        var slip = st.Activities.Find(x => x.SlipId == c.OI("slipProjectServicesId") && x.ServiceId == p?.Id);
        var type = st.FailureTypes.Find(x => x.Id == c.O("sRFailureTypesId") && x.CountryId == w.CountryId);
        var service = st.Services.Find(x => x.Id == c.OI("additionalService") && x.CountryId == w.CountryId);
        if (p == null || slip == null) return "Error: unknown project service or activity.";
        if (type == null) return "Error: unknown failure type.";
        if (service == null) return "Error: unknown requested service.";
        if (c.OI("qty") <= 0) return "Error: the quantity must be greater than zero.";
        if (!TryMonthFirst(c.O("failureDate"), out var date) || date > DateTime.Today) return "Error: invalid failure date.";
        st.Contingencies.Add(new Contingency
        {
            Id = ServerState.Next(st.Contingencies, x => x.Id), ContingencyId = ServerState.Next(st.Contingencies, x => x.ContingencyId),
            PwoId = wo, ServiceId = p.Id, SlipId = slip.SlipId, FailureTypeId = type.Id, CatalogId = service.Id, Qty = c.OI("qty"),
            FailureDate = date.ToString("dd/MM/yyyy", Inv), Status = "Created", SubcoComment = c.O("subcoComment") ?? "",
            CreatedBy = c.User.LoginId, Creator = c.O("status"),
        });
        return "SuccessInsert_SuccessUpdate";
    }

    // ---- documents ----

    /// <summary>Scope by the first id given: work order, else site (within the mission if given),
    /// else mission (project scope). showAll=0 keeps only visible documents.</summary>
    IEnumerable<(Document d, DocLink l)> Docs(Call c)
    {
        int wo = c.I("woId"), mm = c.I("masterMissionId"), site = c.I("siteId");
        var all = c.S("showAll") == "1";
        if (wo != 0 && Assigned(c, wo) == null) return Enumerable.Empty<(Document, DocLink)>();
        return Visible(c.User).Where(x => (all || x.d.Visible) && (wo != 0 ? x.d.Scope == "Wo" && x.d.PwoId == wo
            : site != 0 ? x.d.Scope == "Site" && x.d.SiteId == site && (mm == 0 || x.d.MasterMissionId == mm)
            : mm != 0 && x.d.Scope == "Project" && x.d.MasterMissionId == mm));
    }

    static string StatusName(int s) => s is >= 1 and <= 5 ? new[] { "Created", "Submitted", "Approved", "Rejected", "Released" }[s - 1] : "NA";
    static string PathOf(Call c, DocVersion v) => v == null ? null : v.IsLink ? Abs(c, v.Path) : v.FileName;

    /// <summary>One document flattened with its latest version and the company's link.</summary>
    object Placeholder(Call c, Document d, DocLink l)
    {
        var v = Latest(d.Id);
        var site = SiteOf(d.SiteId ?? st.WorkOrders.Find(w => w.Id == d.PwoId)?.SiteA);
        return new
        {
            SR_Document_Id = d.Id, SR_Doc_Def_Id = d.DefId, SR_Document_Ref = d.Ref, SR_Doc_Name = d.Name, SR_Doc_Type_Name = d.Type,
            SR_Doc_Category_Name = d.Category, SR_Doc_Category_Id = d.CategoryId, SR_Doc_Scope_Id = d.Scope == "Wo" ? 3 : d.Scope == "Site" ? 2 : 1,
            d.Owner, Creator_Id = d.CreatorId, Language_Id = d.LanguageId, Language_Name = d.Language, Last_Update_Date = d.LastUpdate,
            Last_Update_Id = d.LastUpdateId, Doc_Status = StatusName(v?.Status ?? 0), PWO_ID = d.PwoId ?? 0, Master_Missions_Id = d.MasterMissionId.ToString(),
            Site_Id = d.SiteId?.ToString(), Site_Name = site?.Name, Site_Code = site?.Code, Is_Applicable = d.Applicable, d.Enable, d.SubcoAccess,
            visible = d.Visible, Is_Expected_From_Subco = d.Expected, Is_Edition = d.IsEdition, IsSubcoDeliverable = d.Deliverable,
            version = v?.Version ?? 0, Edition = v?.Edition ?? -1, Document_Path = PathOf(c, v), Document_Name = v?.FileName,
            FileSize = (double)(v?.Content.Length ?? 0), SR_Document_Version_ID = v?.Id ?? 0, Is_Link = v?.IsLink ?? false,
            SR_Document_Approval_Status_Id = v?.Status ?? 0, SR_Document_Approval_Status_Comment = v?.StatusComment,
            Is_Submitted_By_Subco = v?.Submitted == true ? 1 : 0, Group_Id = l.GroupId, Sr_Doc_Subco_Id = l.Id, ACK_Date = l.AckDate, ACK_By = l.AckBy,
        };
    }

    /// <summary>The versions (newest first) of the visible documents matching the filter.</summary>
    IEnumerable<object> Infos(Call c, Func<Document, bool> filter) =>
        from x in Visible(c.User).Where(x => filter(x.d))
        from v in st.DocVersions.Where(v => v.DocumentId == x.d.Id).OrderByDescending(v => v.Version)
        select (object)new
        {
            SR_Document_Version_ID = v.Id, SR_Document_Id = v.DocumentId, SR_Uploader_ID = v.UploaderId, Group_Id = x.l.GroupId,
            Update_Date = v.Updated ?? v.Uploaded, Upload_Date = v.Uploaded, v.Version, v.Edition, FileSize = (double)v.Content.Length,
            SR_Document_Approval_Status_Id = v.Status, SR_Document_Approval_Status_Comment = v.StatusComment, Is_Direct_From_Subco = v.FromSubco,
            Is_Submitted_By_Subco = v.Submitted, Is_Link = v.IsLink, File_Name = v.FileName, Document_Path = PathOf(c, v), v.Description,
            Is_Downloaded = v.DownloadedBy.Contains(c.User.LoginId), PWO_ID = x.d.PwoId ?? 0, Is_Delete = false, Last_Update_Id = x.d.LastUpdateId,
            Sr_Doc_Subco_Id = x.l.Id, Send_By = v.SendBy, Send_Date = v.Sent, Company_Id = v.CompanyId, UpoaderName = v.Uploader,
            SenderName = st.Users.Find(u => u.LoginId == v.SendBy)?.Name, Company_Name = st.Companies.Find(k => k.Id == v.CompanyId)?.Name,
            x.d.Enable, IsSubcoDeliverable = x.d.Deliverable,
        };

    IEnumerable<object> WoInfos(Call c, int wo) => Assigned(c, wo) == null ? Array.Empty<object>() : Infos(c, d => d.Scope == "Wo" && d.PwoId == wo);

    List<object> MiscTypes(User u) => st.MiscTypes.Where(m => m.CountryId == u.CountryId).Select(m => (object)new
    {
        SR_Doc_Type_Name = m.TypeName, SR_Doc_Type_Id = m.TypeId, SR_Doc_Category_Name = m.CategoryName, SR_Doc_Category_Id = m.CategoryId,
    }).ToList();

    /// <summary>A new work-order placeholder without version; "-1" when the name is taken.</summary>
    object AddMiscellaneous(Call c)
    {
        if (Assigned(c, c.I("pWoId")) is not { } w) return NotAssigned;
        var name = c.S("sRDocName");
        var type = st.MiscTypes.Find(m => m.CategoryId == c.I("sRDocCategoryId") && m.CountryId == w.CountryId);
        if (name == "") return "Error: the document name is required.";
        if (type == null) return "Error: unknown document category.";
        if (st.Documents.Any(d => d.Scope == "Wo" && d.PwoId == w.Id && string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))) return "-1";
        var d = new Document
        {
            Id = ServerState.Next(st.Documents, x => x.Id), DefId = ServerState.Next(st.Documents, x => x.DefId), Scope = "Wo", PwoId = w.Id,
            MasterMissionId = w.MasterMissionId, Name = name, Type = type.TypeName, Category = type.CategoryName, CategoryId = type.CategoryId,
            Owner = Owners[Math.Clamp(c.I("Owner"), 0, 3)], CreatorId = c.User.LoginId, LanguageId = Math.Clamp(c.I("languageId"), 0, 5),
            LastUpdate = Today, LastUpdateId = c.User.LoginId, Misc = true,
        };
        d.Ref = $"{w.Ref}-M{d.Id}";
        d.Language = Languages[d.LanguageId];
        st.Documents.Add(d);
        st.DocLinks.Add(new DocLink { Id = ServerState.Next(st.DocLinks, x => x.Id), DocumentId = d.Id, CompanyId = c.User.CompanyId, AckDate = Today, AckBy = c.User.LoginId });
        return d.Id.ToString();
    }

    /// <summary>A new version (latest + 1) of a document: a link, or the file as the user chose it
    /// (gzip data, as the app's CompressStreamHelper.Compress makes it, is stored inflated).</summary>
    object Upload(Call c)
    {
        var wo = c.OI("wo_id");
        if (wo != 0 && Assigned(c, wo) == null) return NotAssigned;
        var doc = Visible(c.User).Select(x => x.d).FirstOrDefault(d => d.Id == c.OI("sr_doc_id"));
        var latest = doc == null ? null : Latest(doc.Id);
        if (doc == null || !doc.Enable || latest?.Status == 5) return "Error";
        var link = bool.TryParse(c.O("is_link"), out var isLink) && isLink;
        byte[] bytes;
        try
        {
            bytes = link ? Array.Empty<byte>() : Convert.FromBase64String(c.O("document_stream") ?? "");
            if (bytes.Length > 2 && bytes[0] == 0x1F && bytes[1] == 0x8B)
            {
                using var inflated = new MemoryStream();
                using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress)) gzip.CopyTo(inflated);
                bytes = inflated.ToArray();
            }
        }
        catch (Exception ex) when (ex is FormatException or InvalidDataException) { return "Error"; }
        if (link && string.IsNullOrWhiteSpace(c.O("document_link"))) return "Error";
        if (!link && bytes.Length == 0) return "NoStreamFound";
        var v = new DocVersion
        {
            Id = ServerState.Next(st.DocVersions, x => x.Id), DocumentId = doc.Id, Version = (latest?.Version ?? 0) + 1,
            Edition = int.TryParse(c.O("edition"), out var e) ? e : -1, FileName = link ? "" : c.O("document_name") ?? "", IsLink = link,
            Path = link ? c.O("document_link").Trim() : null, Content = bytes, UploaderId = c.User.LoginId, Uploader = c.User.Name,
            Uploaded = DateTime.Now, Description = c.O("description") ?? "", CompanyId = c.User.CompanyId,
        };
        st.DocVersions.Add(v);
        doc.LastUpdate = Today;
        doc.LastUpdateId = c.User.LoginId;
        return v.Id.ToString();
    }

    object Download(Call c)
    {
        var v = st.DocVersions.Find(x => x.Id == c.I("id"));
        if (v == null || !Visible(c.User).Any(x => x.d.Id == v.DocumentId))
            return new { exceptipon_message = "Document version not found.", document_path = (string)null, file_name = "", document_stream = Array.Empty<byte>() };
        if (!v.DownloadedBy.Contains(c.User.LoginId)) v.DownloadedBy.Add(c.User.LoginId);
        return new { exceptipon_message = (string)null, document_path = PathOf(c, v), file_name = v.IsLink ? "" : v.FileName, document_stream = v.Content };
    }

    object AckDocument(Call c)
    {
        var wo = c.I("pWoId");
        if (wo != 0 && Assigned(c, wo) == null) return NotAssigned;
        var l = st.DocLinks.Find(x => x.Id == c.I("docSubcoId") && x.CompanyId == c.User.CompanyId);
        if (l == null) return "0";
        l.AckDate = Today;
        l.AckBy = c.User.LoginId;
        return "1";
    }

    /// <summary>Only the latest version, while Created and not yet submitted.</summary>
    object SubmitDocument(Call c)
    {
        var wo = c.I("pWoId");
        if (wo != 0 && Assigned(c, wo) == null) return NotAssigned;
        var v = st.DocVersions.Find(x => x.Id == c.I("documentVersionId"));
        if (v == null || !Visible(c.User).Any(x => x.d.Id == v.DocumentId) || Latest(v.DocumentId) != v || v.Status != 1 || v.Submitted) return "0";
        v.Status = 2;
        v.Submitted = true;
        v.SendBy = c.User.LoginId;
        v.Sent = v.Updated = DateTime.Now;
        return "1";
    }
}
