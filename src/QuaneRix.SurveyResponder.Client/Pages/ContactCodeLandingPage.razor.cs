/*
 * Lets a visitor enter a contact code once reCAPTCHA has passed, then opens that code's survey.
 * The page passes a reference to itself to the reCAPTCHA script, which calls back into
 * VerifyReCAPTCHAToken with a token. A successful server check sets IsVerified and stops further
 * script setup. OnEnterClick turns the code into a document queue id, shows an error if the id is
 * unusable, and otherwise stores a skip flag before navigating.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using QuaneRix.SurveyResponder.Shared.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Pages
{
    public partial class ContactCodeLandingPage : ComponentBase
    {
        /// <summary>
        /// Local storage key under which OnEnterClick stores true once a code has been accepted.
        /// </summary>
        private const string _skipRecaptchaStorageKey = "ShouldSkipRecaptcha";

        [Inject]
        public NavigationManager Nav { get; set; }

        [Inject]
        public IContactCodeService Service { get; set; }

        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        public IConfiguration Configuration { get; set; }

        [Inject]
        public ISurveyService SurveyService { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public ILogger<ContactCodeLandingPage> Logger { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsVerified { get; set; }

        private bool IsFirstRender { get; set; } = true;

        private string InputValue { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // This flag is used instead of firstRender, so script setup repeats after every render
            // until ReCAPTCHASuccess clears it.
            if (IsFirstRender)
            {
                var recaptchaUrl = Configuration["reCAPTCHAUrl"];
                var siteKey = Configuration["reCAPTCHASiteKey"];
                var dotNetObject = DotNetObjectReference.Create(this);

                await JsRuntime.InvokeVoidAsync("window.interopFunctions.reCAPTCHA.init", dotNetObject, recaptchaUrl, siteKey);
            }
        }

        /// <summary>
        /// Called by the reCAPTCHA script through the DotNetObjectReference; the returned messages
        /// go back to that script.
        /// </summary>
        [JSInvokable]
        public async Task<List<string>> VerifyReCAPTCHAToken(string token)
        {
            Logger.LogInformation("Received token to verify.");
            var response = await SurveyService.VerifyReCAPTCHAToken(token);
            if (response.Success)
            {
                await ReCAPTCHASuccess();
                 return new List<string>() { "Verification successful." };
            }
            return response.Messages;
        }

        private async Task ReCAPTCHASuccess()
        {
            IsVerified = true;
            IsFirstRender = false;
            // InvokeAsync moves the re-render onto the renderer's context, because this runs from
            // a script callback.
            await InvokeAsync(() => StateHasChanged());
        }

        public async Task OnEnterClick(string code)
        {
            ErrorMessage = null;
            // Re-render before the service call so that an earlier error message disappears while
            // the new code is checked.
            await InvokeAsync(() => StateHasChanged());

            var docQueueResponse = await Service.GetDocQueueGuidAsync(code);
            // A reply that is not a Guid, or that is the empty Guid, counts as an invalid code;
            // the raw reply string, not the parsed value, forms the survey route.
            if (Guid.TryParse(docQueueResponse, out Guid docQueueGuid))
            {
                if (docQueueGuid == Guid.Empty)
                {
                    await ShowErrorMessage();
                    return;
                }
                // Need to save local storage that says we should skip recaptcha since we just did that
                await LocalStorageService.SetItemAsync(_skipRecaptchaStorageKey, true);
                Nav.NavigateTo("surveys/" + docQueueResponse);
            }
            else
            {
                await ShowErrorMessage();
            }
        }

        private async Task ShowErrorMessage()
        {
            ErrorMessage = "The code you entered is invalid.";
            await InvokeAsync(() => StateHasChanged());
        }
    }
}
