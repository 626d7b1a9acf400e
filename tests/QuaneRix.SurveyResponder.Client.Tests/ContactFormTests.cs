/*
 * Checks the contact section of the survey form against the fake's SurveyContact and the state
 * list from GetStatesListAsync. The fake leaves CompanyName and Email unset, so those fields
 * render read-only whatever their value.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace QuaneRix.SurveyResponder.Client.Tests;

public class ContactFormTests : SurveyTestContext
{
    [Fact]
    public async Task TheContactIsShownAndTheCountryDecidesHowTheStateIsEntered()
    {
        var cut = RenderSurveyWithSkipFlag();

        var readOnly = cut.FindAll(".sr-survey__contact-form input.sr-question__textbox[readonly]").Select(i => i.GetAttribute("name").Split('.').Last());
        Assert.Equal(new[] { "FirstName", "LastName", "CompanyName", "Email" }, readOnly);
        Assert.Equal("Buyer", cut.Find("input[name$='JobTitle']").GetAttribute("value"));

        // The state list holds only Ontario for "CA", so choosing Canada offers just that one
        // state.
        await cut.Find("li[aria-label='Canada']").ClickAsync(new MouseEventArgs());
        Assert.Equal("CA", BackEnd.Survey.SurveyContact.Country);
        Assert.Equal(new[] { "Ontario" }, cut.FindAll("label:has(> span:contains('State')) li").Select(li => li.TextContent.Trim()));

        // No state in the fake's list has "MX", so for Mexico the state is typed into a text input
        // and written straight to SurveyContact.
        await cut.Find("li[aria-label='Mexico']").ClickAsync(new MouseEventArgs());
        await cut.Find("input[name$='SurveyContact.State']").ChangeAsync(new() { Value = "Jalisco" });
        Assert.Equal("Jalisco", BackEnd.Survey.SurveyContact.State);
    }
}
