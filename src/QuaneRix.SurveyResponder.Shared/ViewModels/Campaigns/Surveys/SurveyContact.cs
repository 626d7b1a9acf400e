/*
 * The respondent's contact details plus the countries a form can offer. Five fields are
 * [Required], so once validation descends here through SurveyViewModel's [ValidateComplexType], a
 * null, empty or whitespace job title, phone, address, city or zip fails; the rest may stay blank.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;

public class SurveyContact
{
    public int CompanyId { get; set; }
    public string ContactInfoConfirmation { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    [Required]
    public string JobTitle { get; set; }
    public string CompanyName { get; set; }
    [Required]
    public string Phone { get; set; }
    public string Email { get; set; }
    [Required]
    public string Address { get; set; }
    [Required]
    public string City { get; set; }
    public string State { get; set; }
    [Required]
    public string Zip { get; set; }
    public string Country { get; set; }
    /// <summary>
    /// Starts as an empty list, not null.
    /// </summary>
    public List<Country> AvailableCountries { get; set; } = new List<Country>();
}

public class Country
{
    public string Name { get; set; }
    public string Abbreviation { get; set; }
}
