/*
 * Loads a survey for preview by campaign id instead of by document queue id.
 */
using QuaneRix.SurveyResponder.Shared.Services;
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Services;

public class PreviewService : IPreviewService
{
    private readonly HttpClient _http;

    public PreviewService(HttpClient http) => _http = http;

    /// <summary>
    /// GetFromJsonAsync throws on a non-success status, so a failure reported inside
    /// ServiceResponse reaches callers only with a success status.
    /// </summary>
    public Task<ServiceResponse<SurveyViewModel>> GetSurveyAsync(int campaignId) =>
        _http.GetFromJsonAsync<ServiceResponse<SurveyViewModel>>($"api/preview/{campaignId}");
}
