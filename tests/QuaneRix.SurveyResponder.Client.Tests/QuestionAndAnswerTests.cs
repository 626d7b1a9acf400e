/*
 * Renders SinglePageSurvey, which has one question of each type, and checks both the control each
 * type gets and the answer it writes into BackEnd.Survey. Answers are read back by index, and the
 * index is the question id minus one.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class QuestionAndAnswerTests : SurveyTestContext
{
    [Fact]
    public void EachQuestionTypeGetsItsOwnAnswerControl()
    {
        var cut = RenderSurveyWithSkipFlag();

        Assert.Single(cut.FindAll("#question-1 input.sr-question__textbox"));
        Assert.Single(cut.FindAll("#question-2 textarea"));
        // These counts include the Other option: question 3 has two answers plus Other, which
        // makes 3 radios, and question 4 has three answers plus Other, which makes 4 boxes.
        Assert.Equal(3, cut.FindAll("#question-3 input[type=radio]").Count);
        Assert.Equal(4, cut.FindAll("#question-4 input[type=checkbox]").Count);
        Assert.Equal(2, cut.FindAll("#question-5 img.sr-image-option").Count);
        Assert.Equal(2, cut.FindAll("#question-6 a.dropdown-item").Count);
        Assert.Single(cut.FindAll("#question-7 .rz-slider"));
    }

    [Fact]
    public async Task EachQuestionTypeRecordsItsAnswerOnTheQuestion()
    {
        var cut = RenderSurveyWithSkipFlag();
        var questions = BackEnd.Survey.SurveyQuestions;

        await cut.Find("#question-1 input").ChangeAsync(new() { Value = "Buyer" });
        await cut.Find("#question-2 textarea").ChangeAsync(new() { Value = "No comment" });
        await cut.Find("#question-3 input[value='12']").ChangeAsync(new() { Value = "12" });
        Assert.Equal(12, questions[2].SurveyAnswer.RadioButtonAnswer.QuestionAnswerId);
        // Typing into the Other text replaces the radio choice made above: the assertion below
        // expects QuestionAnswerId 0 together with the typed text.
        await cut.Find("#question-3 input.sr-question__textbox").ChangeAsync(new() { Value = "Consultant" });
        await cut.Find("#question-4 input[value='22']").ChangeAsync(new() { Value = true });
        // The box with value 4 is not one of the answers 21 to 23. The assertion below shows it,
        // together with the typed text, as the entry "Printers" with id 0.
        await cut.Find("#question-4 input[value='4']").ChangeAsync(new() { Value = true });
        await cut.Find("#question-4 input.sr-question__textbox").ChangeAsync(new() { Value = "Printers" });
        await cut.Find("#question-5 img[alt='Answer 42']").ClickAsync(new MouseEventArgs());
        // The last dropdown item is answer 52, and the dropdown button then shows its text.
        await cut.Find("#question-6 a.dropdown-item:last-child").ClickAsync(new MouseEventArgs());
        // The assertion below expects an AnswerScore of 1 after one ArrowRight step.
        await cut.Find("#question-7 .rz-slider-handle").KeyDownAsync(new KeyboardEventArgs { Key = "ArrowRight", Code = "ArrowRight" });

        Assert.Equal("Buyer", questions[0].SurveyAnswer.TextAnswer.AnswerText);
        Assert.Equal("No comment", questions[1].SurveyAnswer.TextAnswer.AnswerText);
        Assert.Equal((0, "Consultant"), (questions[2].SurveyAnswer.RadioButtonAnswer.QuestionAnswerId, questions[2].SurveyAnswer.RadioButtonAnswer.AnswerText));
        Assert.Equal(new[] { "Answer 22:22", "Printers:0" },
            questions[3].SurveyAnswer.CheckBoxAnswers.Where(a => a.IsSelected).Select(a => $"{a.AnswerText}:{a.QuestionAnswerId}"));
        Assert.Equal(42, questions[4].SurveyAnswer.RadioButtonAnswer.QuestionAnswerId);
        Assert.Equal(52, questions[5].SurveyAnswer.RadioButtonAnswer.QuestionAnswerId);
        Assert.Equal("Answer 52", cut.Find("#question-6 button").TextContent);
        Assert.Equal(1, questions[6].SurveyAnswer.SliderAnswer.AnswerScore);
    }

    [Fact]
    public async Task ACheckBoxRefusesASelectionPastItsMaximumWhenTheBrowserSaysSo()
    {
        // Loose JSInterop returns false to every call that has no setup. This setup returns true
        // only when the third argument is 23, so only the third selection is refused.
        JSInterop.Setup<bool>("window.interopFunctions.checkSelectionLimit", i => (int)i.Arguments[2] == 23).SetResult(true);
        var cut = RenderSurveyWithSkipFlag();

        await cut.Find("#question-4 input[value='21']").ChangeAsync(new() { Value = true });
        await cut.Find("#question-4 input[value='22']").ChangeAsync(new() { Value = true });
        await cut.Find("#question-4 input[value='23']").ChangeAsync(new() { Value = true });

        var selected = BackEnd.Survey.SurveyQuestions[3].SurveyAnswer.CheckBoxAnswers.Where(a => a.IsSelected).Select(a => a.QuestionAnswerId);
        Assert.Equal(new[] { 21, 22 }, selected);
        // MaxSelection 2 is passed as the first argument and the clicked box's id as the third.
        Assert.Equal(new object[] { 2, 4, 23 }, JSInterop.Invocations["window.interopFunctions.checkSelectionLimit"].Last().Arguments);
    }
}
