using System.Collections.Generic;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class SurveyQuestion
{
    public int SurveyQuestionId { get; set; }
    public int SurveyQuestionVersionId { get; set; }
    public string QuestionType { get; set; }
    public string PrimaryLabel { get; set; }
    public int DisplayOrder { get; set; }
    public int PageNumber { get; set; }
    public bool IsRequired { get; set; }
    public bool HideQuestionNumber { get; set; }
    public int PromptSize { get; set; }
    public bool IncludeOtherPrompt { get; set; }
    public string PromptOtherLabel { get; set; }
    public int MaxSelection { get; set; }
    public int SliderMin { get; set; }
    public int SliderMax { get; set; }
    public List<SurveyQuestionAnswer> SurveyAnswers { get; set; } = new List<SurveyQuestionAnswer>();
    public SurveyAnswer SurveyAnswer { get; set; }
}
