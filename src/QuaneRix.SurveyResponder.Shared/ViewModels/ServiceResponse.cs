/*
 * Result envelope holding Success, which defaults to false, and messages, with a typed Payload in
 * the generic form.
 */
using System.Collections.Generic;

namespace QuaneRix.SurveyResponder.Shared.ViewModels;

public class ServiceResponse
{
    public bool Success { get; set; }
    public List<string> Messages { get; set; } = new List<string>();
}

public class ServiceResponse<T> : ServiceResponse
{
    public T Payload { get; set; }
}
