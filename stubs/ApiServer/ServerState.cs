// Stand-in for the app's backend web API: the in-memory state the server keeps, loaded from
// seed.json at start. Dates the client parses are "dd/MM/yyyy" strings, as on the wire.
using System.Text.Json;

namespace AlnoVik.ApiServer;

public sealed class ServerState
{
    public string AssertionKey, ApplicationId;
    public int TokenMinutes = 60;
    public List<AppVersion> AppVersions = new();
    public List<Country> Countries = new();
    public List<Company> Companies = new();
    public List<User> Users = new();
    public List<MasterMission> MasterMissions = new();
    public List<Site> Sites = new();
    public List<WorkOrder> WorkOrders = new();
    public List<Milestone> Milestones = new();
    public List<MilestoneHold> MilestoneHolds = new();
    public List<ProjectService> ProjectServices = new();
    public List<Activity> Activities = new();
    public List<Item> Items = new();
    public List<CatalogService> Services = new();
    public List<FailureType> FailureTypes = new();
    public List<Contingency> Contingencies = new();
    public List<MiscType> MiscTypes = new();
    public List<Document> Documents = new();
    public List<DocLink> DocLinks = new();
    public List<DocVersion> DocVersions = new();
    public List<MailNotification> MailNotifications = new();
    public List<MailFollow> MailFollows = new();
    public List<ToDoKey> ToDoKeys = new();
    // Runtime only: sessions by token, push tokens, logged client exceptions.
    public Dictionary<string, Session> Sessions = new();
    public List<PushToken> PushTokens = new();
    public List<ExceptionLog> Exceptions = new();

    static readonly JsonSerializerOptions Opts = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };

    /// <summary>A fresh copy of seed.json (next to this assembly unless a path is given).</summary>
    public static ServerState Load(string path = null) => JsonSerializer.Deserialize<ServerState>(File.ReadAllText(
        path ?? Path.Combine(Path.GetDirectoryName(typeof(ServerState).Assembly.Location)!, "seed.json")), Opts);

    /// <summary>Next id above every id in the list.</summary>
    public static int Next<T>(IEnumerable<T> list, Func<T, int> id) => list.Select(id).DefaultIfEmpty(0).Max() + 1;
}

public sealed class AppVersion { public string Os, Version, Message, DownloadLink; }
public sealed class Country { public int Id; public string Name, Culture; }
public sealed class Company { public int Id, CountryId; public string Name; }
public sealed class User
{
    public int LoginId, CountryId, CompanyId, CompanyContactId;
    public string Mail, Password, Name, BranchId = "1";
    public bool Active = true, CanDoActions = true, CanSubmitMilestones;
    public List<string> PasswordHistory = new();
}
public sealed class MasterMission { public int Id; public string Project, Customer; }
public sealed class Site { public int Id; public string Name, Code, Address, Country, Zone, Comment = "", Contact, Customer, Lat, Long, Location, City, Zip; }
public sealed class WorkOrder
{
    public int Id, MasterMissionId, CountryId, CompanyId, SiteA, SiteB;
    public string Ref, Status, PwoStatus, ContactEmail, Received, Assigned, Accepted = "", Start, End, Comment = "";
    public List<int> Techs = new();
    public bool RejectedByQuality;
}
/// <summary>Validation: NotSubmitted, WaitingValidation, Rejected, UpdateRequired or Validated.</summary>
public sealed class Milestone
{
    public int Id, WoMilestoneId, PwoId, AckBy;
    public string Name, Planned, Actual = "", Status = "NA", Comment = "", Validation = "NotSubmitted", AckDate;
    public bool Enabled = true, CanAck, CanHold = true;
}
public sealed class MilestoneHold { public int Ms; public string Type, Code, Date, Time, Old, New, Desc; }
public sealed class ProjectService { public int Id, PwoId, SiteId; public string Ref, Name; }
public sealed class Activity { public int Id, SlipId, ServiceId, Ack, AckBy; public string Name, Ref, Received; public bool Cancelled; }
public sealed class Item { public int PwoId, SiteId; public string SupCN, SupPN, Description, Note = "", Additional = "No"; public double Qty, Price; }
public sealed class CatalogService { public int Id, CountryId; public string Name, Code; }
public sealed class FailureType { public string Id, Name; public int CountryId; }
public sealed class Contingency
{
    public int Id, ContingencyId, PwoId, ServiceId, SlipId, CatalogId, Qty, CreatedBy;
    public string FailureTypeId, FailureDate, Status, SubcoComment = "", Creator;
}
public sealed class MiscType { public int CountryId, TypeId, CategoryId; public string TypeName, CategoryName; }
/// <summary>Scope: Wo (PwoId set), Site (SiteId set) or Project (MasterMissionId only).</summary>
public sealed class Document
{
    public int Id, DefId, MasterMissionId, CategoryId, CreatorId, LanguageId = 2, LastUpdateId;
    public int? PwoId, SiteId;
    public string Scope, Ref, Name, Type, Category, Owner = "Customer", Language = "English", LastUpdate;
    public bool Enable = true, Visible = true, SubcoAccess = true, Applicable = true, Expected, Deliverable, IsEdition, Misc;
}
/// <summary>A document's link to a company: group, and the company's acknowledgement.</summary>
public sealed class DocLink { public int Id, DocumentId, CompanyId, GroupId = 48, AckBy; public string AckDate; }
/// <summary>Status: 1 Created, 2 Submitted, 3 Approved, 4 Rejected, 5 Released.</summary>
public sealed class DocVersion
{
    public int Id, DocumentId, Version, Edition = -1, UploaderId, Status = 1, SendBy, CompanyId;
    public string FileName = "", Path, Uploader, StatusComment = "", Description = "";
    public bool IsLink, FromSubco = true, Submitted;
    public byte[] Content = Array.Empty<byte>();
    public DateTime Uploaded;
    public DateTime? Updated, Sent;
    public List<int> DownloadedBy = new();
}
public sealed class MailNotification { public int Id, GroupId = 153, CountryId; public string GroupName, Description, Subject; }
public sealed class MailFollow { public int LoginId, MailId; public bool Follow; }
/// <summary>A to-do key the client asks for, and the server's rule that counts its work orders.</summary>
public sealed class ToDoKey { public string Key, Type, Rule, Text; public int Order; }
public sealed class Session { public string Token, Device; public int LoginId; public DateTime Issued, Expires; }
public sealed class PushToken { public int LoginId, Os; public string Token; public DateTime Date; }
public sealed class ExceptionLog { public int LoginId, ByLoginId; public string DeviceInfo, Message, StackTrace; public DateTime Date; }
