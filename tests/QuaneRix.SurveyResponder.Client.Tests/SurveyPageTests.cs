/*
 * Covers the Survey page and SurveyComponent from loading to content: reCAPTCHA gating, document
 * lookup, beginning a survey once, the colour and header and footer content. It also covers
 * previews, the thank-you page and content fetched by on-demand route.
 */
using Bunit;
using QuaneRix.SurveyResponder.Client.Pages;
using QuaneRix.SurveyResponder.Client.Shared.Components;
using System;
using System.Threading.Tasks;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class SurveyPageTests : SurveyTestContext
{
    [Fact]
    public async Task AfterARefusedTokenTheReCaptchaStaysAndAfterVerificationTheSurveyLoadsIsBegunOnceAndShowsAllItsParts()
    {
        // Before verification, the header and sub-header come from the document's content, and the
        // reCAPTCHA placeholder is shown.
        var cut = Render<Survey>(p => p.Add(c => c.DocumentQueueId, FakeBackEnd.DocumentId));
        Assert.Contains("Header of the document", cut.Find(".sr-survey-header").TextContent);
        Assert.Equal("Jane Doe", cut.Find(".sr-survey__sub-header h3").TextContent);
        cut.Find("#recaptcha_placeholder");
        JSInterop.VerifyInvoke("window.interopFunctions.reCAPTCHA.init");

        var survey = cut.FindComponent<SurveyComponent>();
        // A refused token returns the fake's message, and the placeholder stays.
        Assert.Equal(new[] { "Not verified." }, await cut.InvokeAsync(() => survey.Instance.VerifyReCAPTCHAToken("refused")));
        cut.Find("#recaptcha_placeholder");
        await cut.InvokeAsync(() => survey.Instance.VerifyReCAPTCHAToken(FakeBackEnd.GoodToken));

        // After the good token the survey is begun once, and ids 77 and 88 are written onto the
        // shared Survey. GetSurveyColor's value goes to updateColorStyle, and the header switches
        // to the survey's own content.
        Assert.Equal(1, BackEnd.BeginCalls);
        Assert.Equal((77, 88), (BackEnd.Survey.SurveyHistoryId, BackEnd.Survey.SdtSurveyId));
        Assert.Equal("#123456", JSInterop.VerifyInvoke("window.interopFunctions.updateColorStyle").Arguments[0]);
        Assert.Equal("header of survey 101", cut.Find(".sr-survey-header").TextContent);
        Assert.Equal(7, cut.FindAll(".sr-question").Count);
        cut.Find(".sr-survey__contact-form");
        Assert.Equal("footer of survey 101", cut.Find(".sr-survey-footer").TextContent);
    }

    [Fact]
    public async Task AnUnknownDocumentShowsTheBackEndsMessage()
    {
        // A random Guid is not DocumentId, so the lookup fails. Its message is shown, no questions
        // render, and BeginSurveyAsync is never called.
        var cut = Render<SurveyComponent>(p => p.Add(c => c.DocumentQueueId, Guid.NewGuid()));

        await cut.InvokeAsync(() => cut.Instance.VerifyReCAPTCHAToken(FakeBackEnd.GoodToken));

        Assert.Equal("We could not find your survey.", cut.Find(".sr-survey__validation-message").TextContent);
        Assert.Empty(cut.FindAll(".sr-question"));
        Assert.Equal(0, BackEnd.BeginCalls);
    }

    [Fact]
    public void WithTheSkipFlagTheSurveyLoadsAtOnceAndASurveyBegunBeforeIsNotBegunAgain()
    {
        // The assertion below expects non-zero history and survey ids to stop a second begin call.
        BackEnd.Survey.SurveyHistoryId = 5;
        BackEnd.Survey.SdtSurveyId = 6;

        var cut = RenderSurveyWithSkipFlag();

        Assert.Empty(cut.FindAll("#recaptcha_placeholder"));
        // The page removes the flag once it has read it.
        Assert.Equal("ShouldSkipRecaptcha", JSInterop.VerifyInvoke("localStorage.removeItem").Arguments[0]);
        Assert.Equal(0, BackEnd.BeginCalls);
    }

    [Fact]
    public async Task APreviewNeedsNoReCaptchaAndSubmitsNothing()
    {
        // A preview loads by campaign id. It starts no reCAPTCHA and begins nothing, and its
        // submit goes to the thank-you page without calling CompleteSurveyAsync.
        var cut = Render<Preview>(p => p.Add(c => c.CampaignId, 501));

        cut.WaitForElement("#question-1");
        Assert.Empty(cut.FindAll("#recaptcha_placeholder"));
        JSInterop.VerifyNotInvoke("window.interopFunctions.reCAPTCHA.init");
        Assert.Equal(0, BackEnd.BeginCalls);

        await AnswerRequiredQuestions(cut);
        await cut.Find("form").SubmitAsync();

        Assert.EndsWith("/surveys/101/thank-you", CurrentUri);
        Assert.Null(BackEnd.Completed);
    }

    [Fact]
    public void TheThankYouPageShowsTheSurveysThankYouText()
    {
        var cut = Render<ThankYou>(p => p.Add(c => c.SurveyId, 101));

        Assert.Equal("thankyou of survey 101", cut.Find(".sr-thank-you-text").TextContent);
    }

    [Fact]
    public void ContentWithoutDocumentOrSurveyComesByItsOnDemandRoute()
    {
        // With neither a document nor a survey, content is fetched by route. Here "7" gives
        // "footer of route 7".
        var cut = Render<DisplayContent>(p => p.Add(c => c.ContentType, DisplayContent._footer).Add(c => c.OnDemandRoute, "7"));

        Assert.Equal("footer of route 7", cut.Find(".sr-survey-footer").TextContent);
    }
}
