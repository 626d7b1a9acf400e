using System.Collections.Generic;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class SurveyContact
{
    public int CompanyId { get; set; }
    public string ContactInfoConfirmation { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string JobTitle { get; set; }
    public string CompanyName { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Country { get; set; }
    public List<Country> AvailableCountries { get; set; } = new List<Country>();
}

public class Country
{
    public string Name { get; set; }
    public string Abbreviation { get; set; }
}
