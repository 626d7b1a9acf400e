/*
 * Renders a survey question answered with a Radzen integer slider bounded by the question's
 * SliderMin and SliderMax. SelectedValue is bound two-way to the slider, while the Change callback
 * records the value as the SliderAnswer score in Question.SurveyAnswer, creating it on the first
 * move. The numeric readout stays empty until the first change, so an untouched slider shows no
 * value.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

namespace QuaneRix.SurveyResponder.Client.Shared.Components
{
    public class SliderQuestionAndAnswer : QuestionAndAnswerBase
    {
        [Parameter]
        public EventCallback<string> OnError { get; set; }

        /// <summary>
        /// Two-way bound slider position, and also the number shown in the readout.
        /// </summary>
        public int SelectedValue { get; set; }

        /// <summary>
        /// Set by the first change and never cleared; it switches the readout from empty to
        /// SelectedValue.
        /// </summary>
        public bool SliderMoved { get; set; } = false;

        private async Task OnSliderChange(int value, SurveyQuestion surveyQuestion)
        {
            SliderMoved = true;
            if (surveyQuestion.SurveyAnswer == null)
            {
                surveyQuestion.SurveyAnswer = new SurveyAnswer
                {
                    SliderAnswer = new SurveySliderAnswer
                    {
                        AnswerScore = value
                    }
                };
            }
            else
            {
                // This branch requires an existing SurveyAnswer to already carry a SliderAnswer.
                surveyQuestion.SurveyAnswer.SliderAnswer.AnswerScore = value;
            }

            // Re-renders so the readout appears after the first move.
            await InvokeAsync(StateHasChanged);
        }

        private async Task TryRecordSurveyAnswerAsync(SurveyQuestion surveyQuestion)
        {
            if (IsPreview)
            {
                return;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sr-question-answer");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "sr-multi-container--slider");
            builder.OpenComponent<RadzenSlider<int>>(4);
            builder.AddAttribute(5, "class", "sr-slider rz-slider");
            // The question's bounds are cast to decimal for the slider's Min and Max.
            builder.AddAttribute(6, "Min", (decimal)Question.SliderMin);
            builder.AddAttribute(7, "Max", (decimal)Question.SliderMax);
            builder.AddAttribute(8, "Change", EventCallback.Factory.Create<int>(this, value => OnSliderChange(value, Question)));
            builder.AddAttribute(9, "Value", SelectedValue);
            // ValueChanged and ValueExpression complete the binding, so SelectedValue follows the
            // slider's position.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { SelectedValue = value; }));
            builder.AddAttribute(11, "ValueExpression", (Expression<Func<int>>)(() => SelectedValue));
            builder.CloseComponent();
            if (SliderMoved)
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "sr-slider__value");
                builder.AddContent(14, SelectedValue);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(15, "<div class=\"sr-slider__value\"></div>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n\r\n");
            builder.OpenComponent<ValidationMessage<SurveyAnswer>>(17);
            builder.AddAttribute(18, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
            builder.CloseComponent();
        }
    }
}
