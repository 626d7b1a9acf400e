/*
 * Fetches survey display content from the API: colours and templates come back as raw strings, a
 * document header as JSON, and each call throws HttpRequestException on a non-success status.
 */
using QuaneRix.SurveyResponder.Shared.Services;
using QuaneRix.SurveyResponder.Shared.ViewModels;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Services;

public class ContentService : IContentService
{
    private readonly HttpClient _http;

    public ContentService(HttpClient http) => _http = http;

    public Task<string> GetSurveyColor(int surveyId) =>
        _http.GetStringAsync($"api/content/color/{surveyId}");

    public Task<DocumentHeaderContent> GetTemplatesContentByDocumentAsync(Guid documentId) =>
        _http.GetFromJsonAsync<DocumentHeaderContent>($"api/content/documents/{documentId}");

    public Task<string> GetTemplatesContentBySurveyAsync(int surveyId, string contentType) =>
        _http.GetStringAsync($"api/content/surveys/{surveyId}/{Uri.EscapeDataString(contentType)}");

    /// <summary>
    /// Both values are escaped, so a slash or space stays inside one path segment; a route "a/b" is
    /// sent as "a%2Fb".
    /// </summary>
    public Task<string> GetTemplatesByOnDemandRoute(string onDemandRoute, string contentType) =>
        _http.GetStringAsync($"api/content/on-demand/{Uri.EscapeDataString(onDemandRoute)}/{Uri.EscapeDataString(contentType)}");
}
