/*
 * One question as shown to a respondent: its text, page and order, display options, offered
 * choices and the respondent's answer. As an IValidatableObject reached through SurveyViewModel's
 * [ValidateComplexType] list, its Validate reports a required question left unanswered.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class SurveyQuestion : IValidatableObject
{
    public int SurveyQuestionId { get; set; }
    public int SurveyQuestionVersionId { get; set; }
    /// <summary>
    /// Compared by exact, case-sensitive text with the enum names, so "checkbox" would not get the
    /// CheckBox rule.
    /// </summary>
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

    /// <summary>A required question needs an answer; a required CheckBox question at least one box selected.</summary>
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // A null answer counts as unanswered for every type; for CheckBox, so does an answer with
        // no selected box, e.g. three boxes all with IsSelected false. Any other non-null answer
        // counts as answered, even empty text. CheckBoxAnswers must be non-null here for CheckBox.
        var unanswered = SurveyAnswer == null
            || (QuestionType == nameof(Enums.QuestionType.CheckBox) && !SurveyAnswer.CheckBoxAnswers.Any(a => a.IsSelected));
        // A question that is not required never yields an error.
        if (IsRequired && unanswered)
        {
            yield return new ValidationResult("Answer is required.", new[] { nameof(SurveyAnswer) });
        }
    }
}
