using Bunit;
using QuaneRix.SurveyResponder.Client.Shared.Components;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class QuestionAndAnswerTests : SurveyTestContext
{
    private IRenderedComponent<SurveyComponent> RenderSurvey()
    {
        SetSkipRecaptchaFlag();
        var cut = Render<SurveyComponent>(p => p.Add(c => c.DocumentQueueId, FakeBackEnd.DocumentId));
        cut.WaitForElement("#question-7");
        return cut;
    }

    [Fact]
    public void EachQuestionTypeGetsItsOwnAnswerControl()
    {
        var cut = RenderSurvey();

        Assert.Single(cut.FindAll("#question-1 input.sr-question__textbox"));
        Assert.Single(cut.FindAll("#question-2 textarea"));
        Assert.Equal(3, cut.FindAll("#question-3 input[type=radio]").Count);
        Assert.Equal(4, cut.FindAll("#question-4 input[type=checkbox]").Count);
        Assert.Equal(2, cut.FindAll("#question-5 img.sr-image-option").Count);
        Assert.Equal(2, cut.FindAll("#question-6 a.dropdown-item").Count);
        Assert.Single(cut.FindAll("#question-7 .rz-slider"));
    }
}
