/*
 * Renders one survey question that takes a single choice, in one of four layouts: image buttons, a
 * dropdown, a single column of radio buttons, or a multi-column radio grid. On initialization the
 * answers are copied into a list sorted by display order, and a synthetic Other answer may be
 * appended. The render code reads that list and wires each option's event back to the selection
 * handlers. Each real choice goes through ProcessItemSelectionChange, which writes the chosen
 * answer's id, text, order and score into Question.SurveyAnswer.RadioButtonAnswer, creating it on
 * first use. Text typed in the Other box is stored in the same object with answer id 0, so
 * whichever edit happens last is the one kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using QuaneRix.SurveyResponder.Client.Shared.Components;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

namespace QuaneRix.SurveyResponder.Client.Shared.Components
{
    public class SingleSelectionQuestionAndAnswer : QuestionAndAnswerBase
	{
        /// <summary>
        /// When true, BuildRenderTree draws the image-button layout and returns before any other
        /// layout or the Other textbox is built.
        /// </summary>
        [Parameter]
        public bool IsImageButton { get; set; }

        /// <summary>
        /// Checked only after IsImageButton, so it has effect only when that flag is false; the
        /// dropdown branch also returns before the Other textbox.
        /// </summary>
        [Parameter]
        public bool IsComboBox { get; set; }

        [Parameter]
        public EventCallback<string> OnError { get; set; }

        /// <summary>
        /// Holds the appended Other option, or stays a blank default instance when the question
        /// gets none; the dropdown filter and the Other textbox both use this same reference.
        /// </summary>
        private SurveyQuestionAnswer OtherAnswer { get; set; } = new SurveyQuestionAnswer();

        /// <summary>
        /// Sorted answers used by the dropdown and radio layouts; the image layout reads
        /// Question.SurveyAnswers directly, so the Other option never appears there.
        /// </summary>
        private List<SurveyQuestionAnswer> _answers { get; set; } 

        private bool ToggleOther { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            // ToList builds a new list, so appending the Other option below leaves
            // Question.SurveyAnswers unchanged.
            _answers = Question.SurveyAnswers.OrderBy(a => a.DisplayOrder).ToList();
            // The Other option is added only when it is enabled, has a non-blank label and the
            // question type is not ImageButton.
            if(Question.IncludeOtherPrompt 
                && !string.IsNullOrWhiteSpace(Question.PromptOtherLabel) 
                && Question.QuestionType != "ImageButton")
            {
                // The Other option is placed after the last real answer: with display orders 1, 2
                // and 3 it gets 4. Max needs at least one answer, since it throws on an empty
                // sequence.
                OtherAnswer = new SurveyQuestionAnswer
                {
                    SurveyQuestionAnswerId = Question.SurveyQuestionId,
                    SurveyQuestionVersionId = Question.SurveyQuestionVersionId,
                    DisplayOrder = _answers.Max(a => a.DisplayOrder) + 1,
                    AnswerValue  = Question.PromptOtherLabel,
                    AnswerScore = 0,
                    AlternateLabel = string.Empty,
                    ImagePath = string.Empty,
                    Hover = string.Empty,
                    BranchTo = 0
                };
                _answers.Add(OtherAnswer);
            }
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Handler for the radio and image layouts. Picking the Other option records nothing here,
        /// because its value comes from the textbox. The option is recognised by its text matching
        /// PromptOtherLabel, not by reference.
        /// </summary>
        private async Task OnItemSelectionChange(object eventArgs, SurveyQuestion surveyQuestion, SurveyQuestionAnswer surveyAnswer)
        {
            if(surveyAnswer.AnswerValue == Question.PromptOtherLabel)
            {
                return;
            }
            await ProcessItemSelectionChange(surveyQuestion, surveyAnswer);
        }

        /// <summary>
        /// Dropdown handler: the dropdown passes the answer itself as eventArgs, so the cast holds
        /// for that caller; any other argument type would throw InvalidCastException.
        /// </summary>
        private async Task OnItemSelectionChange(object eventArgs, SurveyQuestion surveyQuestion)
        {
            var answer = (SurveyQuestionAnswer)eventArgs;
            if(answer.AnswerValue == Question.PromptOtherLabel)
            {
                return;
            }
            await ProcessItemSelectionChange(surveyQuestion, answer);
        }

        /// <summary>
        /// Stores the Other text as the radio answer with QuestionAnswerId 0, which sets it apart
        /// from any chosen answer's id. Order and score come from the OtherAnswer passed in, whose
        /// score is 0 when it was built during initialization. A null value leaves the stored
        /// answer untouched.
        /// </summary>
        private async Task OnTextInputChange(ChangeEventArgs eventArgs, SurveyQuestion surveyQuestion, SurveyQuestionAnswer surveyAnswer)
        {
            if(eventArgs.Value == null)
            {
                return;
            }

            if(surveyQuestion.SurveyAnswer == null)
            {
                surveyQuestion.SurveyAnswer = new SurveyAnswer
                {
                    RadioButtonAnswer = new SurveyRadioButtonAnswer
                    {
                        QuestionAnswerId = 0,
                        AnswerText = eventArgs.Value.ToString(),
                        DisplayOrder = surveyAnswer.DisplayOrder,
                        AnswerScore = surveyAnswer.AnswerScore
                    }
                };
            }
            else
            {
                // This branch requires that an existing SurveyAnswer already has a
                // RadioButtonAnswer to update.
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.QuestionAnswerId = 0;
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.AnswerText = eventArgs.Value.ToString();
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.DisplayOrder = surveyAnswer.DisplayOrder;
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.AnswerScore = surveyAnswer.AnswerScore;
            }
        }

        private async Task OnTextInputBlur(FocusEventArgs eventArgs, SurveyQuestion surveyQuestion)
        {
            if(IsPreview)
            {
                return;
            }
        }

        /// <summary>
        /// On first use this creates the answer object. After that, all four fields are overwritten
        /// in place, so switching choices replaces the earlier one instead of adding another.
        /// </summary>
        private async Task ProcessItemSelectionChange(SurveyQuestion surveyQuestion, SurveyQuestionAnswer surveyAnswer)
        {
            if(surveyQuestion.SurveyAnswer == null)
            {
                surveyQuestion.SurveyAnswer = new SurveyAnswer
                {
                    RadioButtonAnswer = new SurveyRadioButtonAnswer
                    {
                        QuestionAnswerId = surveyAnswer.SurveyQuestionAnswerId,
                        AnswerText = surveyAnswer.AnswerValue,
                        DisplayOrder = surveyAnswer.DisplayOrder,
                        AnswerScore = surveyAnswer.AnswerScore
                    }
                };
                if(IsPreview)
                {
                    return;
                }
            }
            else
            {
                // This assumes RadioButtonAnswer is present whenever SurveyAnswer exists, as set
                // up by either handler.
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.QuestionAnswerId = surveyAnswer.SurveyQuestionAnswerId;
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.AnswerText = surveyAnswer.AnswerValue;
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.DisplayOrder = surveyAnswer.DisplayOrder;
                surveyQuestion.SurveyAnswer.RadioButtonAnswer.AnswerScore = surveyAnswer.AnswerScore;

                if(IsPreview)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Each builder call carries a fixed sequence number tied to its place in the source, and
        /// loop bodies reuse the same numbers for every item; Blazor's diffing relies on this, so
        /// the numbers must stay literal constants rather than being computed per iteration.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if(IsImageButton)
            {
                // Image layout: each answer is a radio input paired with an image whose click
                // records the choice, passing the MouseEventArgs through as the unused eventArgs.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "sr-question-answer--image");
                foreach(var answer in Question.SurveyAnswers.OrderBy(a => a.DisplayOrder))
                {
                    builder.OpenElement(2, "label");
                    builder.AddAttribute(3, "for", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(4, "class", "sr-multi-container--image");
                    builder.OpenElement(5, "input");
                    builder.AddAttribute(6, "type", "radio");
                    builder.AddAttribute(7, "id", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(8, "name", Question.SurveyQuestionId);
                    builder.AddAttribute(9, "value", answer.SurveyQuestionAnswerId);
                    builder.CloseElement();
                    builder.AddMarkupContent(10, "\r\n");
                    builder.OpenElement(11, "span");
                    builder.AddAttribute(12, "class", "sr-image-container");
                    builder.OpenElement(13, "img");
                    builder.AddAttribute(14, "class", "sr-image-option");
                    builder.AddAttribute(15, "src", answer.ImagePath);
                    builder.AddAttribute(16, "alt", answer.AnswerValue);
                    builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnItemSelectionChange(e, Question, answer)));
                    builder.CloseElement();
                    builder.AddMarkupContent(18, "\r\n<span class=\"sr-image-hover\"></span>\r\n<span class=\"sr-image-highlight\"></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(19, "\r\n");
                    builder.OpenElement(20, "span");
                    builder.AddAttribute(21, "class", "sr-multi-text");
                    // Casting to MarkupString renders the answer text as raw HTML instead of
                    // encoded text.
                    builder.AddContent(22, (MarkupString)answer.AnswerValue);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(23, "\r\n");
                // Shows messages for Question.SurveyAnswer from the EditContext cascaded by the
                // enclosing form.
                builder.OpenComponent<ValidationMessage<SurveyAnswer>>(24);
                builder.AddAttribute(25, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
                builder.CloseComponent();
                return;
            }

            if(IsComboBox)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "dropdown sr-dropdown");
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "btn dropdown-toggle");
                builder.AddAttribute(30, "type", "button");
                builder.AddAttribute(31, "id", "dropdownMenuButton");
                builder.AddAttribute(32, "data-toggle", "dropdown");
                builder.AddAttribute(33, "aria-haspopup", "true");
                builder.AddAttribute(34, "aria-expanded", "false");
                // The button caption shows the recorded answer text and falls back to Select while
                // none is stored or it is blank.
                if(string.IsNullOrWhiteSpace(Question.SurveyAnswer?.RadioButtonAnswer.AnswerText))
                {
                    builder.AddContent(35, "Select");
                }
                else
                {
                    builder.AddContent(36, Question.SurveyAnswer?.RadioButtonAnswer.AnswerText);
                }
                builder.CloseElement();
                builder.AddMarkupContent(37, "\r\n");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "dropdown-menu");
                builder.AddAttribute(40, "aria-labelledby", "dropdownMenuButton");
                foreach(var answer in _answers)
                {
                    // The reference comparison keeps the appended Other option out of the menu.
                    if(answer != OtherAnswer)
                    {
                        builder.OpenElement(41, "a");
                        builder.AddAttribute(42, "class", "dropdown-item");
                        builder.AddAttribute(43, "href", "#");
                        // Prevents the href "#" link from navigating when an item is clicked, so
                        // only the selection callback runs.
                        builder.AddEventPreventDefaultAttribute(44, "onclick", true);
                        builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnItemSelectionChange(answer, Question)));
                        builder.AddContent(46, answer.AnswerValue);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenComponent<ValidationMessage<SurveyAnswer>>(47);
                builder.AddAttribute(48, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
                builder.CloseComponent();
                return;
            }

            // PromptSize 1 gives a single column; any other value uses a wrapper in which each
            // label's width comes from GetPromptWidth.
            if(Question.PromptSize == 1)
            {
                foreach(var answer in _answers)
                {
                    builder.OpenElement(49, "label");
                    builder.AddAttribute(50, "for", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(51, "class", "sr-multi-container");
                    builder.OpenElement(52, "input");
                    builder.AddAttribute(53, "type", "radio");
                    builder.AddAttribute(54, "id", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(55, "name", Question.SurveyQuestionId);
                    builder.AddAttribute(56, "value", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(57, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnItemSelectionChange(e.Value, Question, answer)));
                    builder.CloseElement();
                    builder.AddMarkupContent(58, "\r\n<span class=\"sr-multi-highlight\"></span>\r\n<span class=\"sr-multi-radio\"></span>\r\n");
                    builder.OpenElement(59, "span");
                    builder.AddAttribute(60, "class", "sr-multi-text");
                    builder.AddContent(61, (MarkupString)answer.AnswerValue);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenComponent<ValidationMessage<SurveyAnswer>>(62);
                builder.AddAttribute(63, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "sr-multi-wrapper");
                // The width is computed inside the loop but depends only on PromptSize, so every
                // label in the grid gets the same width.
                foreach(var answer in _answers)
                {
                    string width = GetPromptWidth(Question.PromptSize);
                    builder.OpenElement(66, "label");
                    builder.AddAttribute(67, "for", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(68, "class", "sr-multi-container--multi-column");
                    builder.AddAttribute(69, "style", "width:" + width);
                    builder.OpenElement(70, "input");
                    builder.AddAttribute(71, "type", "radio");
                    builder.AddAttribute(72, "id", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(73, "name", Question.SurveyQuestionId);
                    builder.AddAttribute(74, "value", answer.SurveyQuestionAnswerId);
                    builder.AddAttribute(75, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnItemSelectionChange(e.Value, Question, answer)));
                    builder.CloseElement();
                    builder.AddMarkupContent(76, "\r\n<span class=\"sr-multi-highlight d-md-none\"></span>\r\n<span class=\"sr-multi-radio\"></span>\r\n");
                    builder.OpenElement(77, "span");
                    builder.AddAttribute(78, "class", "sr-multi-text");
                    builder.AddContent(79, (MarkupString)answer.AnswerValue);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenComponent<ValidationMessage<SurveyAnswer>>(80);
                builder.AddAttribute(81, "For", (Expression<Func<SurveyAnswer>>)(() => Question.SurveyAnswer));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The Other textbox appears whenever a label is set, even if IncludeOtherPrompt is
            // false; in that case edits use the blank default OtherAnswer. Only the two radio
            // layouts reach this point, because the other layouts return earlier.
            if(!string.IsNullOrWhiteSpace(Question.PromptOtherLabel))
            {
                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "sr-question-answer");
                builder.OpenElement(84, "input");
                builder.AddAttribute(85, "class", "sr-question__textbox form-control");
                builder.AddAttribute(86, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnTextInputChange(e, Question, OtherAnswer)));
                builder.AddAttribute(87, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnTextInputBlur(e, Question)));
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
