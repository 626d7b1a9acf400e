/*
 * Contract for the respondent's survey calls, implemented over HTTP by SurveyService;
 * BeginSurveyAsync returns the SurveyHistoryId that a later CompleteSurveyRequest carries back.
 */
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Shared.Services;

public interface ISurveyService
{
    Task<ServiceResponse<SurveyViewModel>> GetSurveyAsync(Guid documentQueueId);
    Task<ServiceResponse<BeginSurveyResponse>> BeginSurveyAsync(BeginSurveyRequest request);
    Task<ServiceResponse> CompleteSurveyAsync(CompleteSurveyRequest request);
    Task<ServiceResponse> VerifyReCAPTCHAToken(string token);
    Task<List<State>> GetStatesListAsync();
}
