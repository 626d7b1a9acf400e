/*
 * Answer shapes are free text, one radio choice, a list of check boxes each with its own
 * IsSelected flag, or a slider score. Radio and check-box entries carry the choice's id, text,
 * display order and score alongside the answer.
 */
using System.Collections.Generic;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

/// <summary>The respondent's answer to one question; which member is set depends on the question type.</summary>
public class SurveyAnswer
{
    public SurveyTextAnswer TextAnswer { get; set; }
    public SurveyRadioButtonAnswer RadioButtonAnswer { get; set; }
    /// <summary>
    /// For a CheckBox question SurveyQuestion.Validate reads this list, so it must not be null once
    /// SurveyAnswer is set; a box counts as chosen only when IsSelected is true.
    /// </summary>
    public List<SurveyCheckBoxAnswer> CheckBoxAnswers { get; set; }
    public SurveySliderAnswer SliderAnswer { get; set; }
}

public class SurveyTextAnswer
{
    public string AnswerText { get; set; }
}

public class SurveyRadioButtonAnswer
{
    public int QuestionAnswerId { get; set; }
    public string AnswerText { get; set; }
    public int DisplayOrder { get; set; }
    public int AnswerScore { get; set; }
}

public class SurveyCheckBoxAnswer
{
    public int QuestionAnswerId { get; set; }
    public string AnswerText { get; set; }
    public int DisplayOrder { get; set; }
    public int AnswerScore { get; set; }
    public bool IsSelected { get; set; }
}

public class SurveySliderAnswer
{
    public int AnswerScore { get; set; }
}
