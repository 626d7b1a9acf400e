/*
 * Stands in for every service the client calls: SurveyTestContext registers one instance under all
 * four interfaces. Both GetSurveyAsync overloads hand out the same mutable Survey object, so tests
 * can change it before rendering and can then read the answers the page wrote into it. BeginCalls,
 * Completed and CompleteSucceeds let tests count begin calls, read the last completed request and
 * choose how completion ends.
 */
using QuaneRix.SurveyResponder.Shared.Services;
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Tests;

/// <summary>Test double of the survey back end behind the four service interfaces: one document, one campaign.</summary>
public class FakeBackEnd : ISurveyService, IContactCodeService, IContentService, IPreviewService
{
    /// <summary>
    /// GetSurveyAsync(Guid) and GetDocQueueGuidAsync recognise only this id.
    /// </summary>
    public static readonly Guid DocumentId = new("6f1c2a3e-5b7d-4e8f-9a0b-1c2d3e4f5a61");
    public const string AccessCode = "TECH-101", GoodToken = "issued-token";

    /// <summary>
    /// Each test gets a new FakeBackEnd from SurveyTestContext, so changes to this survey don't
    /// carry into other tests.
    /// </summary>
    public SurveyViewModel Survey { get; set; } = SinglePageSurvey();
    public int BeginCalls { get; private set; }
    public CompleteSurveyRequest Completed { get; private set; }
    public bool CompleteSucceeds { get; set; } = true;

    /// <summary>
    /// Any other id gets Success left false and one message, which the page shows as it stands.
    /// </summary>
    public Task<ServiceResponse<SurveyViewModel>> GetSurveyAsync(Guid documentQueueId) => Task.FromResult(documentQueueId == DocumentId
        ? new ServiceResponse<SurveyViewModel> { Success = true, Payload = Survey }
        : new ServiceResponse<SurveyViewModel> { Messages = { "We could not find your survey." } });

    public Task<ServiceResponse<BeginSurveyResponse>> BeginSurveyAsync(BeginSurveyRequest request)
    {
        BeginCalls++;
        // Returns fixed ids 77 and 88. SurveyPageTests expects the page to copy them onto the
        // survey, and SubmittingTests expects 77 in the completed request.
        return Task.FromResult(new ServiceResponse<BeginSurveyResponse> { Success = true, Payload = new() { SurveyHistoryId = 77, SdtSurveyId = 88 } });
    }

    public Task<ServiceResponse> CompleteSurveyAsync(CompleteSurveyRequest request)
    {
        // The request is kept even when CompleteSucceeds is false. Completed is null only if the
        // page never called this method.
        Completed = request;
        return Task.FromResult(new ServiceResponse { Success = CompleteSucceeds });
    }

    /// <summary>
    /// Only an exact match with GoodToken succeeds. Anything else fails with "Not verified.".
    /// </summary>
    public Task<ServiceResponse> VerifyReCAPTCHAToken(string token) => Task.FromResult(token == GoodToken
        ? new ServiceResponse { Success = true }
        : new ServiceResponse { Messages = { "Not verified." } });

    /// <summary>
    /// Only "US" and "CA" have states here, so the page gets no states for "MX".
    /// </summary>
    public Task<List<State>> GetStatesListAsync() => Task.FromResult(new List<State>
    {
        new() { Country = "US", StateName = "Texas", Abbreviation = "TX" },
        new() { Country = "CA", StateName = "Ontario", Abbreviation = "ON" }
    });

    /// <summary>
    /// An unknown code returns Guid.Empty as text, as IContactCodeService describes.
    /// </summary>
    public Task<string> GetDocQueueGuidAsync(string code) => Task.FromResult((code == AccessCode ? DocumentId : Guid.Empty).ToString());

    public Task<string> GetSurveyColor(int surveyId) => Task.FromResult("#123456");

    /// <summary>
    /// The document content differs from the survey content, so tests can tell whether the header
    /// came from the document or from the survey.
    /// </summary>
    public Task<DocumentHeaderContent> GetTemplatesContentByDocumentAsync(Guid documentId) =>
        Task.FromResult(new DocumentHeaderContent { HeaderContent = "Header of the document", SubHeaderLabel = "Prepared for", SubHeaderText = "Jane Doe" });

    /// <summary>
    /// The content type and id are built into the text so a test can see which lookup was used. For
    /// example, "footer" and survey 101 give "footer of survey 101".
    /// </summary>
    public Task<string> GetTemplatesContentBySurveyAsync(int surveyId, string contentType) => Task.FromResult($"{contentType} of survey {surveyId}");

    public Task<string> GetTemplatesByOnDemandRoute(string onDemandRoute, string contentType) => Task.FromResult($"{contentType} of route {onDemandRoute}");

    /// <summary>
    /// The campaign id is ignored: a preview of any campaign gets the same Survey.
    /// </summary>
    public Task<ServiceResponse<SurveyViewModel>> GetSurveyAsync(int campaignId) =>
        Task.FromResult(new ServiceResponse<SurveyViewModel> { Success = true, Payload = Survey });

    /// <summary>A question of each type, in display order 0 to 6: ids 1 to 7, rendered as #question-1 to #question-7.</summary>
    public static SurveyViewModel SinglePageSurvey() => new()
    {
        SurveyId = 101,
        CampaignId = 501,
        DocumentQueueId = DocumentId,
        SurveyContact = new SurveyContact
        {
            FirstName = "Jane", LastName = "Doe", JobTitle = "Buyer", Phone = "555-0101", Address = "1 Main St", City = "Austin", Zip = "73301",
            AvailableCountries = { new() { Name = "United States", Abbreviation = "US" }, new() { Name = "Canada", Abbreviation = "CA" }, new() { Name = "Mexico", Abbreviation = "MX" } }
        },
        SurveyQuestions =
        {
            Question(1, "Text", isRequired: true),
            Question(2, "TextArea"),
            Question(3, "RadioButton", isRequired: true, other: "Other", answers: new[] { 11, 12 }),
            Question(4, "CheckBox", isRequired: true, other: "Other", answers: new[] { 21, 22, 23 }, maxSelection: 2),
            Question(5, "ImageButton", answers: new[] { 41, 42 }),
            Question(6, "ComboBox", answers: new[] { 51, 52 }),
            Question(7, "Slider")
        }
    };

    /// <summary>
    /// DisplayOrder is id - 1, so in SinglePageSurvey question 3 has order 2 and index 2 in
    /// SurveyQuestions. Each answer's DisplayOrder equals its id. IncludeOtherPrompt is true only
    /// when other is given. Every question is on page 1 unless page is passed.
    /// </summary>
    public static SurveyQuestion Question(int id, string type, bool isRequired = false, string other = null, int[] answers = null, int maxSelection = 0, int page = 1) => new()
    {
        SurveyQuestionId = id,
        QuestionType = type,
        PrimaryLabel = $"Question {id}",
        DisplayOrder = id - 1,
        PageNumber = page,
        IsRequired = isRequired,
        PromptSize = 1,
        IncludeOtherPrompt = other != null,
        PromptOtherLabel = other,
        MaxSelection = maxSelection,
        SliderMax = 10,
        SurveyAnswers = (answers ?? Array.Empty<int>()).Select(a => new SurveyQuestionAnswer { SurveyQuestionAnswerId = a, AnswerValue = $"Answer {a}", DisplayOrder = a, ImagePath = "blank.png" }).ToList()
    };
}
