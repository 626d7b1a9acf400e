/*
 * Client for the respondent's survey calls: load a survey by document queue id, begin it, complete
 * it, verify a reCAPTCHA token and list states. The GET calls throw on a non-success status, while
 * the POST calls go through PostAsync, which reads the body whatever the status.
 */
using QuaneRix.SurveyResponder.Shared.Services;
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Services;

public class SurveyService : ISurveyService
{
    private readonly HttpClient _http;

    public SurveyService(HttpClient http) => _http = http;

    public Task<ServiceResponse<SurveyViewModel>> GetSurveyAsync(Guid documentQueueId) =>
        _http.GetFromJsonAsync<ServiceResponse<SurveyViewModel>>($"api/surveys/{documentQueueId}");

    public Task<ServiceResponse<BeginSurveyResponse>> BeginSurveyAsync(BeginSurveyRequest request) =>
        PostAsync<ServiceResponse<BeginSurveyResponse>>("api/surveys/begin", request);

    public Task<ServiceResponse> CompleteSurveyAsync(CompleteSurveyRequest request) =>
        PostAsync<ServiceResponse>("api/surveys/complete", request);

    /// <summary>
    /// The token is serialized as a JSON string, so the body is the quoted token.
    /// </summary>
    public Task<ServiceResponse> VerifyReCAPTCHAToken(string token) =>
        PostAsync<ServiceResponse>("api/recaptcha/verify", token);

    public Task<List<State>> GetStatesListAsync() =>
        _http.GetFromJsonAsync<List<State>>("api/states");

    /// <summary>
    /// No status check: an error response's body is still read as T, and reading throws if that
    /// body is not JSON that T can be read from.
    /// </summary>
    private async Task<T> PostAsync<T>(string uri, object body)
    {
        var response = await _http.PostAsJsonAsync(uri, body);
        return await response.Content.ReadFromJsonAsync<T>();
    }
}
