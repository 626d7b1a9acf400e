/*
 * Bodies of the survey lifecycle calls: BeginSurveyRequest names the survey, campaign, contact and
 * invitation, BeginSurveyResponse returns the SurveyHistoryId and SdtSurveyId, and
 * CompleteSurveyRequest sends that SurveyHistoryId back with the contact and answered questions.
 * RecordSurveyAnswerRequest pairs one question with a history id.
 */
using System;
using System.Collections.Generic;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class BeginSurveyRequest
{
    public int SurveyId { get; set; }
    public int CampaignId { get; set; }
    public int ContactId { get; set; }
    public int? CampaignContactQueueId { get; set; }
    public int? CampaignContactTargetId { get; set; }
    public Guid DocumentQueueId { get; set; }
    public int CompanyId { get; set; }
}

public class BeginSurveyResponse
{
    public int SurveyHistoryId { get; set; }
    public int SdtSurveyId { get; set; }
}

public class CompleteSurveyRequest
{
    public int SurveyId { get; set; }
    public int CampaignId { get; set; }
    public Guid DocumentQueueId { get; set; }
    public int SurveyHistoryId { get; set; }
    public SurveyContact SurveyContact { get; set; }
    public List<SurveyQuestion> SurveyQuestions { get; set; }
}

public class RecordSurveyAnswerRequest
{
    public int SurveyHistoryId { get; set; }
    public int GarraliaSurveyId { get; set; }
    public SurveyQuestion SurveyQuestion { get; set; }
}
