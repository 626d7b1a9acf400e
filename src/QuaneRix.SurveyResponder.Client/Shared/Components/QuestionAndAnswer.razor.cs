/*
 * Renders the shell of a single survey question, with its number, label and required marker, and
 * chooses its input component from Question.QuestionType. Survey, Question and IsPreview arrive as
 * named cascading values. The child input components declare the same names, so they read the same
 * question without being handed it here. Errors raised by a child go through OnComponentError to
 * this component's own OnError.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Shared.Components
{
    public class QuestionAndAnswer : ComponentBase
    {
        [CascadingParameter(Name = "Survey")]
        public SurveyViewModel Survey { get; set; }

        [CascadingParameter(Name = "Question")]
        public SurveyQuestion Question { get; set; }

        [CascadingParameter(Name = "IsPreview")]
        public bool IsPreview { get; set; }

        [Parameter] 
        public int DisplayOrder { get; set; }

        [Parameter]
        public EventCallback<string> OnError { get; set; }

        /// <summary>
        /// Passed to each child as its OnError callback. Invoking it also re-renders this
        /// component, since the EventCallback is created with this component as its receiver.
        /// </summary>
        protected async Task OnComponentError(string message)
        {
            await OnError.InvokeAsync(message);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered until the cascading question is present.
            if (Question == null)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sr-question");
            // The element id uses DisplayOrder, for example "question-3".
            builder.AddAttribute(2, "id", "question-" + DisplayOrder.ToString());

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "sr-question-header--small");

            // The number and label are written twice, once in the small header block and again in
            // the prompt block. Both copies follow the same HideQuestionNumber and IsRequired
            // flags.
            if (!Question.HideQuestionNumber)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "sr-question-number");
                // DisplayOrder is written as the question number followed by a period, for example
                // "3.".
                builder.AddContent(7, DisplayOrder);
                builder.AddContent(8, ".");
                builder.CloseElement();
            }

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "sr-question-text");
            // PrimaryLabel is emitted as raw markup rather than encoded text.
            builder.AddContent(11, (MarkupString)Question.PrimaryLabel);
            if (Question.IsRequired)
            {
                builder.AddMarkupContent(12, "<span class=\"sr-question-required\">*</span>");
            }
            builder.CloseElement();

            builder.CloseElement();

            if (!Question.HideQuestionNumber)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "sr-question-number");
                builder.AddContent(15, DisplayOrder);
                builder.AddContent(16, ".");
                builder.CloseElement();
            }

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "sr-question-prompt");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "sr-question-text");
            builder.AddContent(21, (MarkupString)Question.PrimaryLabel);
            if (Question.IsRequired)
            {
                builder.AddMarkupContent(22, "<span class=\"sr-question-required\">*</span>");
            }
            builder.CloseElement();

            // A single callback instance is shared by whichever child is chosen below.
            var onError = EventCallback.Factory.Create<string>(this, OnComponentError);

            // The string must match exactly, and an unknown type renders the label with no input.
            // RadioButton, ImageButton and ComboBox share one component, told apart by the flag
            // passed with it, and Text and TextArea work the same way.
            switch (Question.QuestionType)
            {
                case "Text":
                    builder.OpenComponent<TextQuestionAndAnswer>(23);
                    builder.AddAttribute(24, "OnError", onError);
                    builder.CloseComponent();
                    break;
                case "TextArea":
                    builder.OpenComponent<TextQuestionAndAnswer>(25);
                    builder.AddAttribute(26, "IsTextArea", true);
                    builder.AddAttribute(27, "OnError", onError);
                    builder.CloseComponent();
                    break;
                case "RadioButton":
                    builder.OpenComponent<SingleSelectionQuestionAndAnswer>(28);
                    builder.AddAttribute(29, "OnError", onError);
                    builder.CloseComponent();
                    break;
                case "CheckBox":
                    builder.OpenComponent<CheckBoxQuestionAndAnswer>(30);
                    builder.AddAttribute(31, "OnError", onError);
                    builder.CloseComponent();
                    break;
                case "ImageButton":
                    builder.OpenComponent<SingleSelectionQuestionAndAnswer>(32);
                    builder.AddAttribute(33, "IsImageButton", true);
                    builder.AddAttribute(34, "OnError", onError);
                    builder.CloseComponent();
                    break;
                case "ComboBox":
                    builder.OpenComponent<SingleSelectionQuestionAndAnswer>(35);
                    builder.AddAttribute(36, "IsComboBox", true);
                    builder.AddAttribute(37, "OnError", onError);
                    builder.CloseComponent();
                    break;
                case "Slider":
                    builder.OpenComponent<SliderQuestionAndAnswer>(38);
                    builder.AddAttribute(39, "OnError", onError);
                    builder.CloseComponent();
                    break;
            }

            // Closes the prompt block, then the outer question element.
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
