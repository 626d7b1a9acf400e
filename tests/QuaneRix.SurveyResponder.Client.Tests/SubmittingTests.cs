/*
 * Submits the single-page survey, opened with the skip flag, and checks that question or contact
 * validation blocks sending. It also checks that a valid form reaches CompleteSurveyAsync with its
 * answers and contact, and how success and failure end.
 */
using Bunit;
using System.Threading.Tasks;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class SubmittingTests : SurveyTestContext
{
    [Fact]
    public async Task AnUnansweredRequiredQuestionKeepsTheFormAndScrollsToItPastOptionalOnes()
    {
        var cut = RenderSurveyWithSkipFlag();
        await cut.Find("#question-1 input").ChangeAsync(new() { Value = "Buyer" });

        await cut.Find("button[type=submit]").ClickAsync();
        await cut.Find("form").SubmitAsync();

        // Question 1 is answered and question 2 is optional, so questions 3 and 4 fail validation,
        // and the page scrolls to the first of them, passing its id as the string "3".
        Assert.Equal("3", JSInterop.VerifyInvoke("window.interopFunctions.scrollToQuestion").Arguments[0]);
        Assert.Equal("Answer is required.", cut.Find("#question-3 .validation-message").TextContent);
        Assert.Equal("Answer is required.", cut.Find("#question-4 .validation-message").TextContent);
        Assert.Empty(cut.FindAll("#question-2 .validation-message"));
        Assert.Null(BackEnd.Completed);
    }

    [Fact]
    public async Task AnEmptyRequiredContactFieldKeepsTheForm()
    {
        var cut = RenderSurveyWithSkipFlag();
        await AnswerRequiredQuestions(cut);

        // JobTitle is the only contact field cleared here. Its message names the property, as the
        // assertion below shows.
        await cut.Find(".sr-survey__contact-form input[value='Buyer']").ChangeAsync(new() { Value = "" });
        await cut.Find("form").SubmitAsync();

        Assert.Equal("The JobTitle field is required.", cut.Find(".sr-survey__contact-form .validation-message").TextContent);
        Assert.Null(BackEnd.Completed);
    }

    [Fact]
    public async Task ACompleteFormIsSentWithItsAnswersAndContactThenThanks()
    {
        var cut = RenderSurveyWithSkipFlag();
        await AnswerRequiredQuestions(cut);

        await cut.Find("form").SubmitAsync();

        // 77 is the id that BeginSurveyAsync returned when the survey loaded. The phone is the
        // fake's contact value, sent unchanged.
        Assert.Equal(77, BackEnd.Completed.SurveyHistoryId);
        Assert.Equal("Buyer", BackEnd.Completed.SurveyQuestions[0].SurveyAnswer.TextAnswer.AnswerText);
        Assert.Equal("555-0101", BackEnd.Completed.SurveyContact.Phone);
        // The thank-you route uses SurveyId 101, not the document id.
        Assert.EndsWith("/surveys/101/thank-you", CurrentUri);
    }

    [Fact]
    public async Task ABackEndFailureShowsTheOopsMessage()
    {
        // When completion fails, the page shows the Oops message, stays on "/" and keeps the
        // submit button.
        BackEnd.CompleteSucceeds = false;
        var cut = RenderSurveyWithSkipFlag();
        await AnswerRequiredQuestions(cut);

        await cut.Find("form").SubmitAsync();

        Assert.StartsWith("Oops!", cut.Find(".sr-survey__validation-message").TextContent);
        Assert.EndsWith("/", CurrentUri);
        cut.Find("button[type=submit]");
    }
}
