/*
 * Keeps a survey question's text answer in step with a text input or text area as the user types.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Shared.Components
{
    public partial class TextQuestionAndAnswer : QuestionAndAnswerBase
    {
        [Parameter]
        public bool IsTextArea { get; set; }

        [Parameter]
        public EventCallback<string> OnError { get; set; }

        private async Task OnTextInputChange(ChangeEventArgs eventArgs, SurveyQuestion surveyQuestion)
        {
            var newValue = eventArgs.Value;
            // A null input value leaves any earlier answer untouched.
            if (newValue == null) { return; }

            // The first value builds the answer and its text answer together; an existing
            // SurveyAnswer must already hold a TextAnswer, because only its AnswerText is
            // replaced.
            if (surveyQuestion.SurveyAnswer == null)
            {
                surveyQuestion.SurveyAnswer = new SurveyAnswer { TextAnswer = new SurveyTextAnswer { AnswerText = eventArgs.Value.ToString() } };
            }
            else
            {
                surveyQuestion.SurveyAnswer.TextAnswer.AnswerText = eventArgs.Value.ToString();
            }
        }

        private async Task OnTextInputBlur(FocusEventArgs eventArgs, SurveyQuestion surveyQuestion)
        {
            if (IsPreview) { return; }
        }
    }
}
