/*
 * Turns on IsMultiPage with a required question on page 1 and an optional one on page 2. The form
 * then shows one page at a time with a primary Next button, and the contact form appears only
 * after the last page.
 */
using Bunit;
using QuaneRix.SurveyResponder.Client.Pages;
using System.Threading.Tasks;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class MultiPageTests : SurveyTestContext
{
    [Fact]
    public async Task NextRefusesAPageWithAnUnansweredRequiredQuestionAndTheContactFormComesAfterTheLastPage()
    {
        BackEnd.Survey.IsMultiPage = true;
        BackEnd.Survey.SurveyQuestions = new() { FakeBackEnd.Question(1, "Text", isRequired: true), FakeBackEnd.Question(2, "TextArea", page: 2) };
        var cut = RenderSurveyWithSkipFlag();
        Assert.Empty(cut.FindAll(".sr-survey__contact-form"));

        // Next is pressed while the required question is empty, so the page shows the message and
        // stays on page 1, with question 1 still present.
        await cut.Find("button.btn-primary").ClickAsync(new());
        Assert.Contains("Answer is required.", cut.Markup);
        cut.Find("#question-1");

        await cut.Find("#question-1 input").ChangeAsync(new() { Value = "Finance" });
        await cut.Find("button.btn-primary").ClickAsync(new());
        Assert.DoesNotContain("Answer is required.", cut.Markup);
        cut.Find("#question-2");
        Assert.Empty(cut.FindAll(".sr-survey__contact-form"));

        // Pressing Next on the last page replaces the Next button with the contact form and its
        // submit button.
        await cut.Find("button.btn-primary").ClickAsync(new());
        cut.Find(".sr-survey__contact-form button[type=submit]");
        Assert.Empty(cut.FindAll("button.btn-primary"));
    }

    [Fact]
    public void APreviewOfAMultiPageSurveyStartsOnItsFirstPage()
    {
        BackEnd.Survey.IsMultiPage = true;
        BackEnd.Survey.SurveyQuestions = new() { FakeBackEnd.Question(1, "Text", isRequired: true), FakeBackEnd.Question(2, "TextArea", page: 2) };

        // Preview loads through GetSurveyAsync(int) without awaiting in the test, so
        // WaitForElement waits for the first page to render.
        var cut = Render<Preview>(p => p.Add(c => c.CampaignId, 501));

        cut.WaitForElement("button.btn-primary");
        Assert.Empty(cut.FindAll(".sr-survey__contact-form"));
    }
}
