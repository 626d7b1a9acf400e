/*
 * One choice offered for a question, with its value, score, display order and optional alternate
 * label, image path and hover text.
 */
namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class SurveyQuestionAnswer
{
    public int SurveyQuestionAnswerId { get; set; }
    public int SurveyQuestionVersionId { get; set; }
    public int DisplayOrder { get; set; }
    public string AnswerValue { get; set; }
    public int AnswerScore { get; set; }
    public string AlternateLabel { get; set; }
    public string ImagePath { get; set; }
    public string Hover { get; set; }
    public int BranchTo { get; set; }
}
