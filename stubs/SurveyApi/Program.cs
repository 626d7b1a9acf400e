// Stand-in for the QuaneRix survey back end and Google's reCAPTCHA verification: hosts the built client and
// answers the API that the client's services call, from the data in data.json (kept in memory while it runs).
using Microsoft.AspNetCore.Mvc;
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System.Collections.Concurrent;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var data = JsonSerializer.Deserialize<StubData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), json)!;
var issuedTokens = new ConcurrentDictionary<string, bool>();

StubDocument? FindDocument(Guid id) => data.Documents.FirstOrDefault(d => d.DocumentQueueId == id);

SurveyViewModel BuildSurvey(int surveyId, int campaignId, int contactId)
{
    var survey = data.Surveys.Single(s => s.SurveyId == surveyId);
    var contact = data.Contacts[contactId];
    contact.AvailableCountries = data.Countries;
    return new SurveyViewModel
    {
        SurveyId = survey.SurveyId,
        SurveyLabel = survey.SurveyLabel,
        SurveyHeading = survey.SurveyHeading,
        IsMultiPage = survey.IsMultiPage,
        SurveyQuestions = survey.SurveyQuestions,
        CampaignId = campaignId,
        ContactId = contactId,
        SurveyContact = contact
    };
}

string Content(Dictionary<string, Dictionary<string, string>> content, string key, string contentType) =>
    content.GetValueOrDefault(key)?.GetValueOrDefault(contentType) ?? string.Empty;

var api = app.MapGroup("api");

api.MapGet("surveys/{documentQueueId:guid}", (Guid documentQueueId) =>
{
    var document = FindDocument(documentQueueId);
    if (document == null)
    {
        return new ServiceResponse<SurveyViewModel> { Messages = { "We could not find the survey you were invited to." } };
    }
    var survey = BuildSurvey(document.SurveyId, document.CampaignId, document.ContactId);
    survey.DocumentQueueId = document.DocumentQueueId;
    survey.CampaignContactQueueId = document.CampaignContactQueueId;
    survey.CampaignContactTargetId = document.CampaignContactTargetId;
    survey.SurveyHistoryId = document.SurveyHistoryId;
    survey.SdtSurveyId = document.SdtSurveyId;
    return new ServiceResponse<SurveyViewModel> { Success = true, Payload = survey };
});

api.MapPost("surveys/begin", (BeginSurveyRequest request) =>
{
    lock (data)
    {
        var document = FindDocument(request.DocumentQueueId);
        if (document == null || document.SurveyId != request.SurveyId)
        {
            return new ServiceResponse<BeginSurveyResponse> { Messages = { "This survey can't be started." } };
        }
        document.SurveyHistoryId ??= data.Documents.Max(d => d.SurveyHistoryId ?? 1000) + 1;
        document.SdtSurveyId ??= data.Documents.Max(d => d.SdtSurveyId ?? 7000) + 1;
        var begun = new BeginSurveyResponse { SurveyHistoryId = document.SurveyHistoryId.Value, SdtSurveyId = document.SdtSurveyId.Value };
        return new ServiceResponse<BeginSurveyResponse> { Success = true, Payload = begun };
    }
});

api.MapPost("surveys/complete", (CompleteSurveyRequest request, ILogger<StubData> logger) =>
{
    lock (data)
    {
        var document = FindDocument(request.DocumentQueueId);
        if (document == null || document.SurveyHistoryId != request.SurveyHistoryId || document.Completion != null)
        {
            return new ServiceResponse { Messages = { "This survey was not begun, or was already completed." } };
        }
        document.Completion = request;
        logger.LogInformation("Survey completed: {Completion}", JsonSerializer.Serialize(request, json));
        return new ServiceResponse { Success = true };
    }
});

// Any token issued by recaptcha/token here passes once and is then removed. This stub holds no
// secret key and its tokens never expire, unlike real reCAPTCHA verification, which checks the
// token with the site's secret key and rejects expired tokens.
api.MapPost("recaptcha/verify", ([FromBody] string token) => issuedTokens.TryRemove(token ?? string.Empty, out _)
    ? new ServiceResponse { Success = true }
    : new ServiceResponse { Messages = { "The reCAPTCHA could not be verified. Please try again." } });

api.MapGet("states", () => data.States);

api.MapGet("contact-codes", (string code = "") =>
    data.AccessCodes.GetValueOrDefault(code.Trim().ToUpperInvariant()).ToString());

api.MapGet("content/color/{surveyId:int}", (int surveyId) => data.SurveyColors.GetValueOrDefault(surveyId) ?? string.Empty);

api.MapGet("content/documents/{documentId:guid}", (Guid documentId) => FindDocument(documentId)?.Header ?? new DocumentHeaderContent());

api.MapGet("content/surveys/{surveyId:int}/{contentType}", (int surveyId, string contentType) =>
    Content(data.SurveyContent, surveyId.ToString(), contentType));

api.MapGet("content/on-demand/{route}/{contentType}", (string route, string contentType) =>
    Content(data.OnDemandContent, route, contentType));

api.MapGet("preview/{campaignId:int}", (int campaignId) =>
    data.Campaigns.TryGetValue(campaignId, out var campaign)
        ? new ServiceResponse<SurveyViewModel> { Success = true, Payload = BuildSurvey(campaign.SurveyId, campaignId, campaign.ContactId) }
        : new ServiceResponse<SurveyViewModel> { Messages = { "There is no campaign to preview with that id." } });

// The reCAPTCHA stand-in's own endpoint: a one-time token for recaptcha/api.js, checked by api/recaptcha/verify.
app.MapPost("recaptcha/token", () =>
{
    var token = Guid.NewGuid().ToString("N");
    issuedTokens[token] = true;
    return token;
});

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.MapFallbackToFile("index.html");

app.Run();

class StubData
{
    public List<SurveyViewModel> Surveys { get; set; } = new();
    public List<StubDocument> Documents { get; set; } = new();
    public Dictionary<string, Guid> AccessCodes { get; set; } = new();
    public Dictionary<int, SurveyContact> Contacts { get; set; } = new();
    public Dictionary<int, StubCampaign> Campaigns { get; set; } = new();
    public Dictionary<string, Dictionary<string, string>> SurveyContent { get; set; } = new();
    public Dictionary<string, Dictionary<string, string>> OnDemandContent { get; set; } = new();
    public Dictionary<int, string> SurveyColors { get; set; } = new();
    public List<State> States { get; set; } = new();
    public List<Country> Countries { get; set; } = new();
}

class StubDocument
{
    public Guid DocumentQueueId { get; set; }
    public int SurveyId { get; set; }
    public int CampaignId { get; set; }
    public int ContactId { get; set; }
    public int? CampaignContactQueueId { get; set; }
    public int? CampaignContactTargetId { get; set; }
    public int? SurveyHistoryId { get; set; }
    public int? SdtSurveyId { get; set; }
    public DocumentHeaderContent Header { get; set; } = new();
    public CompleteSurveyRequest? Completion { get; set; }
}

class StubCampaign
{
    public int SurveyId { get; set; }
    public int ContactId { get; set; }
}
