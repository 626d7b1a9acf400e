/*
 * Starts the Blazor WebAssembly client: mounts App on #app, registers the API services, which all
 * take the HttpClient built here, plus local storage and Radzen, then runs the host.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using QuaneRix.SurveyResponder.Client;
using QuaneRix.SurveyResponder.Client.Services;
using QuaneRix.SurveyResponder.Shared.Services;
using Radzen;
using System;
using System.Net.Http;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// Relative paths such as "api/states" resolve against this base, so the API must share the
// client's address.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<ISurveyService, SurveyService>();
builder.Services.AddScoped<IContactCodeService, ContactCodeService>();
builder.Services.AddScoped<IContentService, ContentService>();
builder.Services.AddScoped<IPreviewService, PreviewService>();
builder.Services.AddBlazoredLocalStorage();
builder.Services.AddRadzenComponents();

await builder.Build().RunAsync();
