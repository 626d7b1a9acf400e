/*
 * Contract for survey colours, document headers and templates by survey or on-demand route,
 * implemented over HTTP by ContentService.
 */
using QuaneRix.SurveyResponder.Shared.ViewModels;
using System;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Shared.Services;

public interface IContentService
{
    Task<string> GetSurveyColor(int surveyId);
    Task<DocumentHeaderContent> GetTemplatesContentByDocumentAsync(Guid documentId);
    Task<string> GetTemplatesContentBySurveyAsync(int surveyId, string contentType);
    Task<string> GetTemplatesByOnDemandRoute(string onDemandRoute, string contentType);
}
