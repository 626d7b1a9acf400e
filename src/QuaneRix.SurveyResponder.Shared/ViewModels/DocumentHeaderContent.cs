/*
 * Header text for a document, fetched by document id through IContentService.
 */
namespace QuaneRix.SurveyResponder.Shared.ViewModels;

public class DocumentHeaderContent
{
    public string HeaderContent { get; set; }
    public string SubHeaderLabel { get; set; }
    public string SubHeaderText { get; set; }
}
