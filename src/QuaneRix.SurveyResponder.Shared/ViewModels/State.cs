/*
 * A state entry with its country, name and abbreviation, as returned by GetStatesListAsync.
 */
namespace QuaneRix.SurveyResponder.Shared.ViewModels;

public class State
{
    public string Country { get; set; }
    public string StateName { get; set; }
    public string Abbreviation { get; set; }
}
