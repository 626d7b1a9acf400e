/*
 * Base for the question input components. It supplies the cascaded survey, question and preview
 * flag, an injected survey service and logger, and a helper that turns a column count into a CSS
 * width.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using QuaneRix.SurveyResponder.Shared.Services;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Shared.Components;

public class QuestionAndAnswerBase : ComponentBase
{
    #region Cascading Parameters

    [CascadingParameter(Name = "Survey")]
    public SurveyViewModel Survey { get; set; }

    [CascadingParameter(Name = "Question")]
    public SurveyQuestion Question { get; set; }

    [CascadingParameter(Name = "IsPreview")]
    public bool IsPreview { get; set; }

    #endregion

    #region Dependency Injection

    [Inject] public ISurveyService SurveyService { get; set; }

    [Inject] public ILogger<QuestionAndAnswerBase> Logger { get; set; }

    #endregion

    public async Task<(bool, string)> TryRecordSurveyAnswerAsync(int surveyHistoryId, int garraliaSurveyId, SurveyQuestion surveyQuestion)
    {
        var recordSurveyAnswerRequest = new RecordSurveyAnswerRequest
        {
            SurveyHistoryId = surveyHistoryId,
            GarraliaSurveyId = garraliaSurveyId,
            SurveyQuestion = surveyQuestion
        };
        return (true, default);
    }

    public string GetPromptWidth(int size)
    {
        // Integer division truncates, so size 3 gives "33%" and size 4 gives "25%". Size 0 is
        // treated as a single full-width column.
        var width = size == 0 ? 100 : 100 / size;
        return $"{width}%";
    }
}
