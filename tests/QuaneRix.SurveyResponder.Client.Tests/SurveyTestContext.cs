using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using QuaneRix.SurveyResponder.Client.Shared.Components;
using QuaneRix.SurveyResponder.Shared.Services;
using Radzen;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Tests;

/// <summary>The client's services as Program registers them, with the back end and the browser's JS doubled.</summary>
public abstract class SurveyTestContext : BunitContext
{
    protected FakeBackEnd BackEnd { get; } = new();

    protected SurveyTestContext()
    {
        // In loose mode, JS calls with no setup return defaults, so each test sets up only the
        // calls it depends on.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // One instance backs all four interfaces, so tests can inspect the state it records.
        Services.AddSingleton<ISurveyService>(BackEnd);
        Services.AddSingleton<IContactCodeService>(BackEnd);
        Services.AddSingleton<IContentService>(BackEnd);
        Services.AddSingleton<IPreviewService>(BackEnd);
        Services.AddBlazoredLocalStorage();
        Services.AddRadzenComponents();
        // The components read these reCAPTCHA keys from configuration.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["reCAPTCHAUrl"] = "recaptcha/api.js", ["reCAPTCHASiteKey"] = "site-key"
        }).Build());
    }

    protected string CurrentUri => Services.GetRequiredService<NavigationManager>().Uri;

    /// <summary>The survey page as it opens coming from the access code page, which left the skip flag.</summary>
    protected IRenderedComponent<SurveyComponent> RenderSurveyWithSkipFlag()
    {
        // getItem for this key returns "true", as the access code page would have stored it.
        JSInterop.Setup<string>("localStorage.getItem", "ShouldSkipRecaptcha").SetResult("true");
        var cut = Render<SurveyComponent>(p => p.Add(c => c.DocumentQueueId, FakeBackEnd.DocumentId));
        // The survey loads asynchronously, so the test waits until question 1 renders.
        cut.WaitForElement("#question-1");
        return cut;
    }

    /// <summary>Answers the required questions 1, 3 and 4 of the fake back end's survey.</summary>
    protected static async Task AnswerRequiredQuestions(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> cut)
    {
        await cut.Find("#question-1 input").ChangeAsync(new() { Value = "Buyer" });
        await cut.Find("#question-3 input[value='11']").ChangeAsync(new() { Value = "11" });
        await cut.Find("#question-4 input[value='21']").ChangeAsync(new() { Value = true });
    }
}
