/*
 * Renders a multi-select checkbox question and keeps a per-option selection list on
 * Question.SurveyAnswer in step with the user's clicks. Initialization sorts the answers by
 * DisplayOrder, may append a free-text "other" option, and builds one SurveyCheckBoxAnswer per
 * option, all unselected. Rendering lays the options out in one column or in fixed-width columns.
 * It wires each checkbox to OnCheckboxChange and the optional text box to OnTextInputChange. The
 * "other" option is recognised by its QuestionAnswerId, which holds the question's own id while
 * unchecked and 0 while checked, so both handlers must keep that convention.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Shared.Components
{
    public class CheckBoxQuestionAndAnswer : QuestionAndAnswerBase
    {
        [Parameter] public EventCallback<string> OnError { get; set; }

        [Inject] public IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Holds the answers in display order, plus the "other" option when one is added; both
        /// rendering and the initial selection list are built from it.
        /// </summary>
        private List<SurveyQuestionAnswer> _answers { get; set; }
        /// <summary>
        /// Starts as an empty placeholder so the text-box callback and OnCheckboxChange can read it
        /// even when no "other" option is added.
        /// </summary>
        private SurveyQuestionAnswer OtherAnswer { get; set; } = new SurveyQuestionAnswer();

        protected override Task OnInitializedAsync()
        {
            // Copies into a new list so that appending the "other" option leaves
            // Question.SurveyAnswers unchanged.
            _answers = Question.SurveyAnswers.OrderBy(a => a.DisplayOrder).ToList();

            if (Question.IncludeOtherPrompt && !string.IsNullOrWhiteSpace(Question.PromptOtherLabel))
            {
                // The "other" option takes the question's id as its answer id and sorts after
                // every listed answer. Max needs at least one answer, since it throws on an empty
                // list. Example: display orders 1, 2, 3 give it 4.
                OtherAnswer = new SurveyQuestionAnswer()
                {
                    SurveyQuestionAnswerId = Question.SurveyQuestionId,
                    SurveyQuestionVersionId = Question.SurveyQuestionVersionId,

                    DisplayOrder = _answers.Max(a => a.DisplayOrder) + 1,
                    AnswerValue = Question.PromptOtherLabel,
                    AnswerScore = 0,
                    AlternateLabel = string.Empty,
                    ImagePath = string.Empty,
                    Hover = string.Empty,
                    BranchTo = 0                    
                };

                _answers.Add(OtherAnswer);
            }

            // Replaces any earlier SurveyAnswer, so every option starts unselected each time the
            // component initializes.
            Question.SurveyAnswer = new SurveyAnswer()
            {
                CheckBoxAnswers = _answers.Select(a => new SurveyCheckBoxAnswer()
                {
                    QuestionAnswerId = a.SurveyQuestionAnswerId,
                    AnswerText = a.AnswerValue,

                    DisplayOrder = a.DisplayOrder,
                    AnswerScore = a.AnswerScore,

                    IsSelected = false

                }).ToList()
            };

            return base.OnInitializedAsync();
        }

        private async Task OnCheckboxChange(object eventArgs,
                                            SurveyQuestion surveyQuestion,
                                            SurveyQuestionAnswer surveyAnswer)
        {
            // A MaxSelection of 0 or less means no limit and skips the browser call.
            if (Question.MaxSelection > 0)
            {
                // The script gets the limit, the question id and the clicked answer id; a true
                // result drops the change before any state is touched.
                var preventSelection = await JsRuntime.InvokeAsync<bool>("window.interopFunctions.checkSelectionLimit",
                                                                            Question.MaxSelection, Question.SurveyQuestionId, surveyAnswer.SurveyQuestionAnswerId);

                if (preventSelection)
                    return;
            }

            // For a checkbox onchange, the event value is the new checked state.
            var itemValue = (bool)eventArgs;

            // Marks the clicked option. The "other" option only matches here while its id still
            // equals the question id, that is, while it is unchecked.
            surveyQuestion.SurveyAnswer.CheckBoxAnswers.ForEach(a =>
            {
                if (a.QuestionAnswerId == surveyAnswer.SurveyQuestionAnswerId)
                {
                    a.IsSelected = itemValue;
                }                     
            });

            // In preview the checked boxes are still tracked, but the "other" bookkeeping below is
            // skipped.
            if (IsPreview)
                return;

            // Finds the clicked option, or an option already switched to id 0, whichever comes
            // first in the list.
            var otherAnswerOption = surveyQuestion.SurveyAnswer.CheckBoxAnswers.FirstOrDefault(
                                                                                    a => a.QuestionAnswerId == surveyAnswer.SurveyQuestionAnswerId || 
                                                                                         a.QuestionAnswerId == 0);

            // Only the "other" option passes this test. Example: question 42 with its other option
            // at id 42; checking it sets the id to 0 and IsSelected to true, and unchecking finds
            // it by id 0, restoring 42 and false.
            if (otherAnswerOption.QuestionAnswerId == surveyQuestion.SurveyQuestionId || 
                otherAnswerOption.QuestionAnswerId == 0)
            {
                otherAnswerOption.QuestionAnswerId = itemValue ? 0 : surveyQuestion.SurveyQuestionId;

                // Restores the order and score fixed at initialization for the "other" option.
                otherAnswerOption.DisplayOrder = OtherAnswer.DisplayOrder;
                otherAnswerOption.AnswerScore = OtherAnswer.AnswerScore;

                otherAnswerOption.IsSelected = itemValue;
            }
        }

        private void OnTextInputChange(ChangeEventArgs eventArgs, 
                                        SurveyQuestion surveyQuestion,
                                        SurveyQuestionAnswer surveyAnswer)
        {
            if (IsPreview)
                return;

            // Copies the typed text into the "other" option in either state, replacing the label
            // it started with.
            foreach (var answer in surveyQuestion.SurveyAnswer.CheckBoxAnswers)
            {
                if (answer.QuestionAnswerId == Question.SurveyQuestionId || answer.QuestionAnswerId == 0)
                {
                    answer.AnswerText = eventArgs.Value.ToString();
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PromptSize 1 gives a single column; any other value uses the multi-column wrapper.
            if (Question.PromptSize == 1)
            {
                foreach (var answer in _answers)
                {
                    builder.OpenElement(0, "label");
                    builder.AddAttribute(1, "for", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(2, "class", "sr-multi-container");

                    builder.OpenElement(3, "input");
                    builder.AddAttribute(4, "type", "checkbox");
                    builder.AddAttribute(5, "id", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(6, "name", Question.SurveyQuestionId);
                    builder.AddAttribute(7, "value", answer.SurveyQuestionAnswerId);
                    // The lambda captures this loop's answer, so each checkbox reports its own
                    // option.
                    builder.AddAttribute(8, "onchange",
                        EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnCheckboxChange(e.Value, Question, answer)));
                    builder.CloseElement();

                    builder.AddMarkupContent(9, "\r\n            <span class=\"sr-multi-highlight\"></span>\r\n            ");
                    builder.AddMarkupContent(10, "<span class=\"sr-multi-checkbox\"><span class=\"sr-checkbox\"></span></span>\r\n            ");

                    builder.OpenElement(11, "span");
                    builder.AddAttribute(12, "class", "sr-multi-text");
                    // AnswerValue is emitted as raw markup rather than encoded text.
                    builder.AddContent(13, (MarkupString)answer.AnswerValue);
                    builder.CloseElement();

                    builder.CloseElement();
                }

                // Shows validation messages logged against Question.SurveyAnswer in the enclosing
                // EditContext.
                builder.OpenComponent<ValidationMessage<SurveyAnswer>>(14);
                builder.AddAttribute(15, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "sr-multi-wrapper");

                foreach (var answer in _answers)
                {
                    // Width comes from GetPromptWidth, so PromptSize 3 gives "33%" per option.
                    var width = GetPromptWidth(Question.PromptSize);

                    builder.OpenElement(18, "label");
                    builder.AddAttribute(19, "for", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(20, "class", "sr-multi-container--multi-column");
                    // An answer whose id is 0 takes the full row instead of the column width.
                    builder.AddAttribute(21, "style", "width:" + (answer.SurveyQuestionAnswerId == 0 ? "100%" : width));

                    builder.OpenElement(22, "input");
                    builder.AddAttribute(23, "type", "checkbox");
                    builder.AddAttribute(24, "id", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(25, "name", Question.SurveyQuestionId);
                    builder.AddAttribute(26, "value", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(27, "onchange",
                        EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnCheckboxChange(e.Value, Question, answer)));
                    builder.CloseElement();

                    builder.AddMarkupContent(28, "\r\n                <span class=\"sr-multi-highlight d-md-none\"></span>\r\n                ");
                    builder.AddMarkupContent(29, "<span class=\"sr-multi-checkbox\"><span class=\"sr-checkbox\"></span></span>\r\n                ");

                    builder.OpenElement(30, "span");
                    builder.AddAttribute(31, "class", "sr-multi-text");
                    builder.AddContent(32, (MarkupString)answer.AnswerValue);
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.OpenComponent<ValidationMessage<SurveyAnswer>>(33);
                builder.AddAttribute(34, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
                builder.CloseComponent();

                builder.CloseElement();
            }

            // The text box depends only on PromptOtherLabel, while the matching checkbox also
            // needs IncludeOtherPrompt, so the box can appear without an "other" checkbox.
            if (!string.IsNullOrWhiteSpace(Question.PromptOtherLabel))
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "sr-question-answer");

                builder.OpenElement(37, "input");
                builder.AddAttribute(38, "class", "sr-question__textbox form-control");
                builder.AddAttribute(39, "onchange",
                    EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnTextInputChange(e, Question, OtherAnswer)));
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }
}
