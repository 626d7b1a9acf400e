using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Shared.Services;

public interface IContactCodeService
{
    /// <summary>The document queue id of an access code, as text; the empty Guid for an unknown code.</summary>
    Task<string> GetDocQueueGuidAsync(string code);
}
