/*
 * Fetches a block of template HTML for a survey page and renders it as a header, footer or
 * thank-you section. OnInitializedAsync picks one of three lookups through IContentService.
 * BuildRenderTree shows nothing until Value holds text, then wraps it according to ContentType.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuaneRix.SurveyResponder.Shared.Services;
using System;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Shared.Components;

public class DisplayContent : ComponentBase
{
    #region Dependency Injection
    [Inject] private IContentService ContentService { get; set; }
    #endregion

    #region Parameters
    /// <summary>
    /// These constants are compared with ContentType when rendering; any other value falls through
    /// to the thank-you layout.
    /// </summary>
    public const string _header = "header";
    public const string _footer = "footer";

    [Parameter] public int SurveyId { get; set; }
    [Parameter] public Guid DocumentId { get; set; }
    [Parameter] public string ContentType { get; set; }
    /// <summary>
    /// Used only when neither DocumentId nor SurveyId selects the content.
    /// </summary>
    [Parameter] public string OnDemandRoute { get; set; } = "0";
    #endregion

    public string Value { get; set; }
    public string SubHeaderLabel { get; set; }
    public string SubHeaderText { get; set; }

    #region OnInitialized
    protected override async Task OnInitializedAsync()
    {
        // A document id takes priority over SurveyId and ContentType, and it is the only path that
        // fills the sub-header fields.
        if (DocumentId != Guid.Empty)
        {
            var recaptchaContent = await ContentService.GetTemplatesContentByDocumentAsync(DocumentId);
            Value = recaptchaContent.HeaderContent;
            SubHeaderLabel = recaptchaContent.SubHeaderLabel;
            SubHeaderText = recaptchaContent.SubHeaderText;
        }
        else
        {
            // A SurveyId of 0 or less falls back to the on-demand route lookup.
            if (SurveyId > 0)
            {
                Value = await ContentService.GetTemplatesContentBySurveyAsync(SurveyId, ContentType);
            }
            else
            {
                Value = await ContentService.GetTemplatesByOnDemandRoute(OnDemandRoute, ContentType);
            }
        }

        // Requests a re-render once the awaited content has arrived.
        await InvokeAsync(StateHasChanged);
    }
    #endregion

    #region Rendering
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // This check also covers the first render, which runs before the awaited lookup finishes.
        if (string.IsNullOrEmpty(Value))
            return;

        if (ContentType == _header)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sr-survey-header");
            builder.AddContent(2, (MarkupString)Value);
            builder.CloseElement();

            // The sub-header block depends on SubHeaderText alone, so SubHeaderLabel may be empty
            // inside it.
            if (!string.IsNullOrEmpty(SubHeaderText))
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "sr-survey__sub-header");

                builder.OpenElement(5, "h2");
                // Unlike Value, the sub-header strings are added as encoded text.
                builder.AddContent(6, SubHeaderLabel);
                builder.CloseElement();

                builder.AddMarkupContent(7, "\r\n                ");

                builder.OpenElement(8, "h3");
                builder.AddContent(9, SubHeaderText);
                builder.CloseElement();

                builder.CloseElement();
            }
        }
        else if (ContentType == _footer)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "sr-survey-footer");

            builder.OpenElement(12, "div");
            builder.AddContent(13, (MarkupString)Value);
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "sr-thank-you-text");
            builder.AddContent(16, (MarkupString)Value);
            builder.CloseElement();
        }
    }
    #endregion
}
