/*
 * Everything the client needs to show and submit one survey: its ids, labels, whether it spans
 * pages, the contact and the questions.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class SurveyViewModel
{
    public int SurveyId { get; set; }
    public int CampaignId { get; set; }
    public int ContactId { get; set; }
    public int? CampaignContactQueueId { get; set; }
    public int? CampaignContactTargetId { get; set; }
    public Guid DocumentQueueId { get; set; }
    public int? SurveyHistoryId { get; set; }
    public int? SdtSurveyId { get; set; }
    public string SurveyLabel { get; set; }
    public string SurveyHeading { get; set; }
    public bool IsMultiPage { get; set; }
    /// <summary>
    /// ValidateComplexType lets object-graph validation descend into the contact and each question,
    /// running their attributes and Validate; plain DataAnnotations validation stops at this
    /// object's own members.
    /// </summary>
    [ValidateComplexType]
    public SurveyContact SurveyContact { get; set; }
    [ValidateComplexType]
    public List<SurveyQuestion> SurveyQuestions { get; set; } = new List<SurveyQuestion>();
}
