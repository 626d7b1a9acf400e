/*
 * Names the question kinds; SurveyQuestion.Validate compares its string QuestionType with the
 * CheckBox name.
 */
namespace QuaneRix.SurveyResponder.Shared.Enums;

public enum QuestionType
{
    Text,
    TextArea,
    RadioButton,
    CheckBox,
    ImageButton,
    ComboBox,
    Slider
}
