/*
 * Contract for loading a survey by campaign id for preview, implemented by PreviewService.
 */
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Shared.Services;

public interface IPreviewService
{
    Task<ServiceResponse<SurveyViewModel>> GetSurveyAsync(int campaignId);
}
