/*
 * Drives the access code page against FakeBackEnd: a reCAPTCHA token must be accepted before the
 * Enter button is enabled, and the entered code is then looked up, so the page either navigates to
 * the document's survey or shows an error. xUnit builds a new test class instance for each test,
 * so each test starts with its own rendered page, fake and recorded JS calls.
 */
using Bunit;
using QuaneRix.SurveyResponder.Client.Pages;
using System.Threading.Tasks;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class ContactCodeLandingPageTests : SurveyTestContext
{
    [Fact]
    public async Task AfterVerificationAKnownCodeLeadsToItsSurveyAndLeavesTheSkipFlag()
    {
        var cut = Render<ContactCodeLandingPage>();
        // Rendering the page starts reCAPTCHA through JS interop, and the button stays disabled
        // until a token is accepted.
        JSInterop.VerifyInvoke("window.interopFunctions.reCAPTCHA.init");
        Assert.True(cut.Find("button").HasAttribute("disabled"));

        // The token check is called through InvokeAsync so that the state change and re-render run
        // on the renderer's dispatcher. FakeBackEnd sends no message on success, so "Verification
        // successful." is added by the page.
        var messages = await cut.InvokeAsync(() => cut.Instance.VerifyReCAPTCHAToken(FakeBackEnd.GoodToken));
        Assert.Equal("Verification successful.", Assert.Single(messages));
        Assert.False(cut.Find("button").HasAttribute("disabled"));

        cut.Find("input").Change(FakeBackEnd.AccessCode);
        await cut.Find("button").ClickAsync();

        Assert.EndsWith($"/surveys/{FakeBackEnd.DocumentId}", CurrentUri);
        // This is the flag that RenderSurveyWithSkipFlag fakes for the survey page.
        var setItem = JSInterop.VerifyInvoke("localStorage.setItem");
        Assert.Equal(new object[] { "ShouldSkipRecaptcha", "true" }, setItem.Arguments);
    }

    [Fact]
    public async Task ARefusedTokenLeavesEnterDisabled()
    {
        var cut = Render<ContactCodeLandingPage>();

        var messages = await cut.InvokeAsync(() => cut.Instance.VerifyReCAPTCHAToken("forged"));

        Assert.Equal("Not verified.", Assert.Single(messages));
        Assert.True(cut.Find("button").HasAttribute("disabled"));
    }

    [Fact]
    public async Task AnUnknownCodeIsRefusedOnThePage()
    {
        var cut = Render<ContactCodeLandingPage>();
        await cut.InvokeAsync(() => cut.Instance.VerifyReCAPTCHAToken(FakeBackEnd.GoodToken));

        // FakeBackEnd maps every code except AccessCode to Guid.Empty, which the page refuses: it
        // stays on "/" and writes no skip flag.
        cut.Find("input").Change("NO-SUCH-CODE");
        await cut.Find("button").ClickAsync();

        Assert.Equal("The code you entered is invalid.", cut.Find(".sr-gpac__error-messages").TextContent.Trim());
        Assert.EndsWith("/", CurrentUri);
        JSInterop.VerifyNotInvoke("localStorage.setItem");
    }
}
