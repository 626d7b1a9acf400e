/*
 * Asks the API for an access code's document queue id and returns the response text unparsed.
 */
using QuaneRix.SurveyResponder.Shared.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Services;

public class ContactCodeService : IContactCodeService
{
    private readonly HttpClient _http;

    public ContactCodeService(HttpClient http) => _http = http;

    /// <summary>
    /// Null becomes an empty code; escaping keeps &amp; or + inside the query value.
    /// </summary>
    public Task<string> GetDocQueueGuidAsync(string code) =>
        _http.GetStringAsync($"api/contact-codes?code={Uri.EscapeDataString(code ?? string.Empty)}");
}
