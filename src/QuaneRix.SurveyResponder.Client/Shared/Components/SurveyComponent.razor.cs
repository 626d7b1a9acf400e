/*
 * Renders a survey page in Blazor by building the render tree by hand. The page moves through
 * three states: a reCAPTCHA or error screen, a loading screen, and the loaded survey form. Loading
 * starts in one of three ways: from the JavaScript reCAPTCHA callback into VerifyReCAPTCHAToken,
 * from a one-time skip flag in local storage, or directly when a CampaignId marks a preview. Every
 * one of these paths goes through ReCAPTCHASuccess, which picks LoadSurvey or LoadPreview. The
 * loaded SurveyViewModel is the shared state that the builder methods read and the input callbacks
 * write back into. Multi-page surveys are walked page by page with OnNextClick before the contact
 * form appears, and HandleValidSubmit either completes the survey or, for previews, only navigates
 * to the thank-you page.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using QuaneRix.SurveyResponder.Shared.Enums;
using QuaneRix.SurveyResponder.Shared.Services;
using QuaneRix.SurveyResponder.Shared.ViewModels;
using QuaneRix.SurveyResponder.Shared.ViewModels.Campaigns.Surveys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace QuaneRix.SurveyResponder.Client.Shared.Components
{
    /// <summary>
    /// Renders through an overridden BuildRenderTree instead of Razor markup, so every sequence
    /// number is written by hand. Sequence numbers only need to stay fixed for each call site, so
    /// separate builder methods may reuse the same number ranges.
    /// </summary>
    public class SurveyComponent : ComponentBase
    {
        /// <summary>
        /// Null until a load succeeds. BuildRenderTree treats null, or an empty question list, as
        /// not loaded and shows the pre-survey screen instead of the form.
        /// </summary>
        private SurveyViewModel _surveyData;
        /// <summary>
        /// Filled from service responses, from child question components through OnComponentError,
        /// and on submit failure. The loaders replace the list with the response's own list instead
        /// of appending. Messages are rendered as MarkupString, so any HTML they carry is output as
        /// markup.
        /// </summary>
        private List<string> ErrorMessages { get; set; } = new List<string>();
        /// <summary>
        /// Maps a 1-based page index to that page's questions. It is filled while
        /// BuildMultiPageQuestions renders, and OnNextClick reads it to check the current page.
        /// </summary>
        private Dictionary<int, List<SurveyQuestion>> IndexKeys { get; set; } = new Dictionary<int, List<SurveyQuestion>>();
        /// <summary>
        /// Cleared only when the local-storage skip flag is set; it hides the reCAPTCHA placeholder
        /// on the pre-survey screen.
        /// </summary>
        private bool DisplayReCaptcha { get; set; } = true;

        //toggle active components
        private bool _isSurveyPreview, _isLoading, _isSubmitting;

        //related to multi-page surveys
        private int CurrentIndex { get; set; }
        /// <summary>
        /// TotalPages is the number of distinct PageNumber groups, set once the survey loads, and
        /// CurrentIndex is zero-based. Example: with 3 pages the steps are 0, 1 and 2. After the
        /// third Next, CurrentIndex is 3, equal to TotalPages, which hides Next and shows the
        /// contact form.
        /// </summary>
        private int TotalPages { get; set; }
        /// <summary>
        /// Set by OnNextClick when the current page has an unanswered required question; it shows
        /// the red "Answer is required." line under the steps.
        /// </summary>
        private bool DisplayError { get; set; }

        /// <summary>
        /// Header and Footer are the ContentType values passed to DisplayContent. The other three
        /// are lower-case country values compared against the trimmed, lower-cased country in
        /// OnCountryChange. _unitedStates, upper-cased, is also the country written into the
        /// contact on load.
        /// </summary>
        public const string Header = "header", Footer = "footer", _us = "us", _unitedStates = "united states", _canada = "ca";
        /// <summary>
        /// Fallback instruction text, used only by LoadPreview when the preview contact has none.
        /// </summary>
        private const string _contactInfoConfirmation = "Please edit your title and corporate contact information to ensure you receive your reward.";
        /// <summary>
        /// Local-storage key holding a bool. When it is true at initialisation, the survey loads
        /// without a reCAPTCHA check and the key is removed, so the skip applies once.
        /// </summary>
        private const string _skipRecaptchaStorageKey = "ShouldSkipRecaptcha";

        /// <summary>
        /// Shared by the loaded and not-loaded layouts, so the sticky header appears in both.
        /// </summary>
        private const string StickyHeaderMarkup = "<div class=\"sr-survey__sticky-header\"><div class=\"sr-survey__sticky-header-logo\"></div></div>";
        /// <summary>
        /// The Address field uses a full-width class instead of ContactFieldClass.
        /// </summary>
        private const string ContactFieldClass = "col-12 col-md-6 sr-survey__contact-form-field";
        private const string TextBoxClass = "sr-question__textbox form-control";
        private const string DropDownClass = "form-control sr-question__textbox";

        /// <summary>
        /// Identifies the queued survey document for a live survey. It is passed to
        /// SurveyService.GetSurveyAsync, and to the header content before the survey has loaded.
        /// </summary>
        [Parameter]
        public Guid DocumentQueueId { get; set; }

        /// <summary>
        /// When set, the component runs as a preview: no reCAPTCHA is started, data comes from
        /// PreviewService, and submit only navigates.
        /// </summary>
        [Parameter]
        public int? CampaignId { get; set; }

        [Inject]
        public ISurveyService SurveyService { get; set; }

        [Inject]
        public IContentService ContentService { get; set; }

        [Inject]
        public IPreviewService PreviewService { get; set; }

        [Inject]
        public ILogger<SurveyComponent> Logger { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        public IConfiguration Configuration { get; set; }

        /// <summary>
        /// AvailableStates holds every state returned by the service, and FilteredStates is the
        /// subset for the selected country. An empty FilteredStates switches the State field from a
        /// dropdown to a free-text box.
        /// </summary>
        public List<State> AvailableStates { get; set; } = new List<State>();
        public List<State> FilteredStates { get; set; } = new List<State>();

        /// <summary>
        /// Order matters here. The skip flag is read and removed first, so a flagged visit loads
        /// the survey at once without showing reCAPTCHA. The preview flag is then taken from
        /// CampaignId, and a preview loads straight away. States are fetched last, after any load,
        /// and FilteredStates is set to the US states at the end of this method.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //Add this so that nothing in the underlying code breaks
            await base.OnInitializedAsync();

            //Let's check if we need to skip the recaptcha
            if(await LocalStorageService.GetItemAsync<bool>(_skipRecaptchaStorageKey))
            {
                // Re-render before the async load so the placeholder disappears at once.
                DisplayReCaptcha = false;
                await InvokeAsync(StateHasChanged);

                //Remove the item
                await LocalStorageService.RemoveItemAsync(_skipRecaptchaStorageKey);
                //Automatically load the survey
                await ReCAPTCHASuccess();
            }

            _isSurveyPreview = CampaignId.HasValue;

            if (_isSurveyPreview)
            {
                // Previews skip verification entirely and load through ReCAPTCHASuccess from
                // PreviewService.
                await ReCAPTCHASuccess();
            }

            AvailableStates = await SurveyService.GetStatesListAsync();
            // Matches the US country that LoadSurvey and LoadPreview write into the contact.
            FilteredStates = AvailableStates.Where(x => x.Country == "US").ToList();

        }

        /// <summary>
        /// JS interop is only usable once the component has rendered, so the widget is started
        /// here, on the first render only and never for previews.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {

            if (firstRender)
            {
                //This is required to get the reCAPTCHA to render, but not for previews
                if (!_isSurveyPreview)
                {
                    var recaptchaUrl = Configuration["reCAPTCHAUrl"];
                    var recaptchaSiteKey = Configuration["reCAPTCHASiteKey"];
                    // Gives the script a handle to this instance, so it can call the JSInvokable
                    // VerifyReCAPTCHAToken.
                    var dotNetInstance = DotNetObjectReference.Create(this);

                    // The URL and site key come from the configuration keys reCAPTCHAUrl and
                    // reCAPTCHASiteKey; a missing key yields null.
                    await JsRuntime.InvokeVoidAsync("window.interopFunctions.reCAPTCHA.init",
                        dotNetInstance, recaptchaUrl, recaptchaSiteKey);
                }
            }
        }

        /// <summary>
        /// Chooses one of three layouts in priority order. The loading screen is shown while
        /// _isLoading is set. The survey form is shown once _surveyData has at least one question.
        /// Otherwise the pre-survey screen shows either the error list or the reCAPTCHA
        /// placeholder. The first two branches return, so each render emits only one layout.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_isLoading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "style", "padding:40px;");
                builder.OpenComponent<Loading>(2);
                builder.AddAttribute(3, "IsLoading", _isLoading);
                builder.CloseComponent();
                builder.AddMarkupContent(4, "<p>Please be patient. This might take a few seconds.</p>");
                builder.CloseElement();
                return;
            }

            // A loaded survey with no questions falls through to the pre-survey layout.
            if (_surveyData != null && _surveyData.SurveyQuestions.Any())
            {
                builder.AddMarkupContent(5, StickyHeaderMarkup);
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "sr-survey-container");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "sr-survey");
                // Once the survey is loaded, header content is looked up by SurveyId; the
                // pre-survey layout below uses DocumentId because no survey data exists yet.
                builder.OpenComponent<DisplayContent>(10);
                builder.AddAttribute(11, "SurveyId", _surveyData.SurveyId);
                builder.AddAttribute(12, "ContentType", Header);
                builder.CloseComponent();
                builder.OpenComponent<EditForm>(13);
                builder.AddAttribute(14, "Model", _surveyData);
                // Uses OnSubmit instead of OnValidSubmit, so HandleValidSubmit runs on every
                // submit and calls Validate itself.
                builder.AddAttribute(15, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                builder.AddAttribute(16, "class", "sr-survey__form");
                // The EditContext argument is ignored; the fragment always renders
                // BuildSurveyForm, which reads _surveyData directly.
                builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => BuildSurveyForm));
                builder.CloseComponent();
                // Errors raised after loading, such as from child questions or a failed submit,
                // appear under the form inside the sr-survey div.
                foreach (var message in ErrorMessages)
                {
                    builder.OpenElement(36, "p");
                    builder.AddAttribute(37, "class", "sr-survey__validation-message");
                    builder.AddContent(38, (MarkupString)message);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.OpenComponent<DisplayContent>(18);
                builder.AddAttribute(19, "SurveyId", _surveyData.SurveyId);
                builder.AddAttribute(20, "ContentType", Footer);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // Reached before a load, after a failed load, or when the survey has no questions.
            builder.OpenElement(21, "div");
            builder.AddMarkupContent(22, StickyHeaderMarkup);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "sr-survey-container");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "sr-survey");
            builder.OpenComponent<DisplayContent>(27);
            builder.AddAttribute(28, "DocumentId", DocumentQueueId);
            builder.AddAttribute(29, "ContentType", Header);
            builder.CloseComponent();

            // Errors take the place of the reCAPTCHA placeholder. With no errors, the placeholder
            // is shown only while DisplayReCaptcha is true.
            if (ErrorMessages.Any())
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "sr-survey__validation-errors");
                foreach (var message in ErrorMessages)
                {
                    builder.OpenElement(32, "p");
                    builder.AddAttribute(33, "class", "sr-survey__validation-message");
                    builder.AddContent(34, (MarkupString)message);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else if (DisplayReCaptcha)
            {
                // Empty container for the reCAPTCHA widget, which OnAfterRenderAsync starts
                // through JS interop.
                builder.AddMarkupContent(35, "<div id=\"recaptcha_placeholder\" class=\"sr-survey__recaptcha-container\"></div>");
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the content of the EditForm. Object-graph data-annotation validation is
        /// registered only for single-page surveys; multi-page surveys get their per-page required
        /// check from OnNextClick. The contact form follows the questions on single-page surveys,
        /// and on multi-page ones only once CurrentIndex has reached TotalPages.
        /// </summary>
        private void BuildSurveyForm(RenderTreeBuilder builder)
        {
            if (!_surveyData.IsMultiPage)
            {
                builder.OpenComponent<ObjectGraphDataAnnotationsValidator>(0);
                builder.CloseComponent();
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "sr-survey__sub-header");
            builder.OpenElement(3, "h2");
            builder.AddContent(4, _surveyData.SurveyLabel);
            builder.CloseElement();
            builder.OpenElement(5, "h3");
            builder.AddContent(6, _surveyData.SurveyHeading);
            builder.CloseElement();
            builder.CloseElement();

            if (!_surveyData.IsMultiPage)
            {
                BuildSinglePageQuestions(builder);
            }
            else
            {
                BuildMultiPageQuestions(builder);
            }

            if (!_surveyData.IsMultiPage || CurrentIndex == TotalPages)
            {
                BuildContactForm(builder);
            }
        }

        /// <summary>
        /// Questions are numbered 1, 2, 3 by their position after sorting by DisplayOrder, not by
        /// the DisplayOrder value itself. Example: orders 0, 2 and 5 are numbered 1, 2 and 3.
        /// </summary>
        private void BuildSinglePageQuestions(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "sr-survey__questions");

            var items = _surveyData.SurveyQuestions
                .OrderBy(sq => sq.DisplayOrder)
                .Select((q, index) => new { Index = index + 1, Question = q });

            foreach (var item in items)
            {
                BuildQuestion(builder, item.Question, item.Index);
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Groups the sorted questions by PageNumber into one RadzenStepsItem each, with
        /// RadzenSteps showing the step at CurrentIndex. GroupBy keeps groups in the order of each
        /// page's first question by DisplayOrder, and page indexes start at 1.
        /// </summary>
        private void BuildMultiPageQuestions(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "sr-survey__questions");
            builder.OpenComponent<RadzenSteps>(22);
            builder.AddAttribute(23, "SelectedIndex", CurrentIndex);
            builder.AddAttribute(24, "Steps", (RenderFragment)(stepsBuilder =>
            {
                var pages = _surveyData.SurveyQuestions
                    .OrderBy(sq => sq.DisplayOrder)
                    .GroupBy(q => q.PageNumber)
                    .Select((page, index) => new { Index = index + 1, Questions = page.ToList() });

                foreach (var page in pages)
                {
                    // TryAdd leaves an existing entry untouched, so rendering the steps again does
                    // not overwrite the page lists that OnNextClick checks.
                    IndexKeys.TryAdd(page.Index, page.Questions);

                    stepsBuilder.OpenComponent<RadzenStepsItem>(25);
                    stepsBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(itemBuilder =>
                    {
                        foreach (var question in page.Questions)
                        {
                            // Numbering here is DisplayOrder + 1 rather than position. Example:
                            // orders 0, 2 and 5 show as 1, 3 and 6.
                            BuildQuestion(itemBuilder, question, question.DisplayOrder + 1);
                        }
                    }));
                    stepsBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            if (DisplayError)
            {
                builder.AddMarkupContent(27, "<span style=\"color:red; font-size:20px; display:block;\">Answer is required.</span>");
            }

            // Next is hidden once CurrentIndex reaches TotalPages; from then on, the contact
            // form's Submit button takes over.
            if (CurrentIndex != TotalPages)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "sr-survey__contact-form-submit");
                builder.OpenElement(30, "button");
                builder.AddAttribute(31, "type", "button");
                builder.AddAttribute(32, "class", "btn btn-primary");
                // The type=button attribute, plus the prevented default and stopped propagation,
                // keep this click from submitting the surrounding EditForm.
                builder.AddEventPreventDefaultAttribute(33, "onclick", true);
                builder.AddEventStopPropagationAttribute(34, "onclick", true);
                builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextClick));
                builder.AddContent(36, "Next");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps one QuestionAndAnswer in three named cascading values (the survey, the question
        /// and the preview flag), which the child receives by name. Errors the child reports
        /// through OnError land in ErrorMessages.
        /// </summary>
        private void BuildQuestion(RenderTreeBuilder builder, SurveyQuestion question, int displayOrder)
        {
            builder.OpenElement(50, "div");
            // Keying on the question object lets Blazor keep each question's component instance
            // with its question when the list changes, instead of matching by position.
            builder.SetKey(question);
            builder.OpenComponent<CascadingValue<SurveyViewModel>>(51);
            builder.AddAttribute(52, "Name", "Survey");
            builder.AddAttribute(53, "Value", _surveyData);
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(surveyBuilder =>
            {
                surveyBuilder.OpenComponent<CascadingValue<SurveyQuestion>>(55);
                surveyBuilder.AddAttribute(56, "Name", "Question");
                surveyBuilder.AddAttribute(57, "Value", question);
                surveyBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(questionBuilder =>
                {
                    questionBuilder.OpenComponent<CascadingValue<bool>>(59);
                    questionBuilder.AddAttribute(60, "Name", "IsPreview");
                    questionBuilder.AddAttribute(61, "Value", _isSurveyPreview);
                    questionBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(previewBuilder =>
                    {
                        previewBuilder.OpenComponent<QuestionAndAnswer>(63);
                        previewBuilder.AddAttribute(64, "OnError", EventCallback.Factory.Create<string>(this, OnComponentError));
                        previewBuilder.AddAttribute(65, "DisplayOrder", displayOrder);
                        previewBuilder.CloseComponent();
                    }));
                    questionBuilder.CloseComponent();
                }));
                surveyBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the contact section, bound directly to _surveyData.SurveyContact. Name, company
        /// and email are read-only and show no validation messages. Job title, phone, address, city
        /// and ZIP are editable and show theirs. Each BuildTextField call starts 15 above the
        /// previous one, because the helper uses offsets 0 to 11.
        /// </summary>
        private void BuildContactForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "sr-survey__contact-form");

            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "col-12 sr-survey__contact-form-instructions");
            builder.AddContent(104, _surveyData.SurveyContact.ContactInfoConfirmation);
            builder.CloseElement();

            BuildTextField(builder, 110, ContactFieldClass, "First Name", _surveyData.SurveyContact.FirstName,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.FirstName = value),
                () => _surveyData.SurveyContact.FirstName, isReadOnly: true, showValidation: false);

            BuildTextField(builder, 125, ContactFieldClass, "Last Name", _surveyData.SurveyContact.LastName,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.LastName = value),
                () => _surveyData.SurveyContact.LastName, isReadOnly: true, showValidation: false);

            // Example of the spacing: Job Title starts at 140 and uses 140 to 151, clear of
            // Company Name at 155.
            BuildTextField(builder, 140, ContactFieldClass, "Job Title", _surveyData.SurveyContact.JobTitle,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.JobTitle = value),
                () => _surveyData.SurveyContact.JobTitle, isReadOnly: false, showValidation: true);

            BuildTextField(builder, 155, ContactFieldClass, "Company Name", _surveyData.SurveyContact.CompanyName,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.CompanyName = value),
                () => _surveyData.SurveyContact.CompanyName, isReadOnly: true, showValidation: false);

            BuildTextField(builder, 170, ContactFieldClass, "Phone", _surveyData.SurveyContact.Phone,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.Phone = value),
                () => _surveyData.SurveyContact.Phone, isReadOnly: false, showValidation: true);

            BuildTextField(builder, 185, ContactFieldClass, "Email (Corporate)", _surveyData.SurveyContact.Email,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.Email = value),
                () => _surveyData.SurveyContact.Email, isReadOnly: true, showValidation: false);

            // Address spans the full row; its range of 200 to 211 ends before the State block at
            // 240.
            BuildTextField(builder, 200, "col-12 sr-survey__contact-form-field", "Address", _surveyData.SurveyContact.Address,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.Address = value),
                () => _surveyData.SurveyContact.Address, isReadOnly: false, showValidation: true);

            builder.OpenElement(240, "div");
            builder.AddAttribute(241, "class", ContactFieldClass);
            builder.OpenElement(242, "label");
            builder.AddMarkupContent(243, "<span>State</span>");
            // When the selected country has states, State is a dropdown that stores the
            // Abbreviation and shows the StateName. Otherwise, for example after choosing a
            // country other than the US or Canada, it becomes a free-text box.
            if (FilteredStates.Count > 0)
            {
                builder.OpenComponent<RadzenDropDown<string>>(244);
                builder.AddAttribute(245, "TextProperty", "StateName");
                builder.AddAttribute(246, "ValueProperty", "Abbreviation");
                builder.AddAttribute(247, "Data", FilteredStates);
                builder.AddAttribute(248, "Placeholder", _surveyData.SurveyContact.State);
                builder.AddAttribute(249, "class", DropDownClass);
                builder.AddAttribute(250, "Value", _surveyData.SurveyContact.State);
                builder.AddAttribute(251, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.State = value));
                builder.AddAttribute(252, "ValueExpression", (Expression<Func<string>>)(() => _surveyData.SurveyContact.State));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<InputText>(253);
                builder.AddAttribute(254, "class", TextBoxClass);
                builder.AddAttribute(255, "Value", _surveyData.SurveyContact.State);
                builder.AddAttribute(256, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.State = value));
                builder.AddAttribute(257, "ValueExpression", (Expression<Func<string>>)(() => _surveyData.SurveyContact.State));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            BuildTextField(builder, 260, ContactFieldClass, "City", _surveyData.SurveyContact.City,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.City = value),
                () => _surveyData.SurveyContact.City, isReadOnly: false, showValidation: true);

            BuildTextField(builder, 275, ContactFieldClass, "ZIP", _surveyData.SurveyContact.Zip,
                EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.Zip = value),
                () => _surveyData.SurveyContact.Zip, isReadOnly: false, showValidation: true);

            builder.OpenElement(290, "div");
            builder.AddAttribute(291, "class", ContactFieldClass);
            builder.OpenElement(292, "label");
            builder.AddMarkupContent(293, "<span>Country</span>");
            // Country options come from the contact's AvailableCountries, with Abbreviation as the
            // stored value. The Change callback rebuilds the state list for the chosen country.
            builder.OpenComponent<RadzenDropDown<string>>(294);
            builder.AddAttribute(295, "TextProperty", "Name");
            builder.AddAttribute(296, "ValueProperty", "Abbreviation");
            builder.AddAttribute(297, "Data", _surveyData.SurveyContact.AvailableCountries);
            builder.AddAttribute(298, "Placeholder", _surveyData.SurveyContact.Country);
            builder.AddAttribute(299, "Change", EventCallback.Factory.Create<object>(this, OnCountryChange));
            builder.AddAttribute(300, "class", DropDownClass);
            builder.AddAttribute(301, "Value", _surveyData.SurveyContact.Country);
            builder.AddAttribute(302, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _surveyData.SurveyContact.Country = value));
            builder.AddAttribute(303, "ValueExpression", (Expression<Func<string>>)(() => _surveyData.SurveyContact.Country));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(310, "<div class=\"col-12 sr-survey__required\"><strong>* = Required question</strong></div>");

            // While a submit is in progress, the Submit button is replaced by a spinner, so it
            // cannot be clicked again.
            if (_isSubmitting)
            {
                builder.AddMarkupContent(311, "<div class=\"sr-survey__contact-form-submit\"><p>Please wait...</p><img src=\"/Images/loadingwheel.gif\" alt=\"Spinner\" style=\"width:48px;height:48px;\"></div>");
            }
            else
            {
                builder.OpenElement(312, "div");
                builder.AddAttribute(313, "class", "sr-survey__contact-form-submit");
                builder.OpenElement(314, "button");
                builder.AddAttribute(315, "type", "submit");
                builder.AddAttribute(316, "class", "btn");
                // Both this click handler and the form submit fire: MoveToUnanswered scrolls to
                // the first missing required answer, while the EditForm's OnSubmit runs
                // HandleValidSubmit.
                builder.AddAttribute(317, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MoveToUnanswered));
                builder.AddContent(318, "Submit");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Emits a labelled InputText bound through the given value, callback and expression, which
        /// together form the two-way binding that InputText needs. It uses sequence to sequence +
        /// 11, skipping +6 when the field is editable and +10 and +11 without validation, so
        /// callers space their start values at least 12 apart.
        /// </summary>
        private static void BuildTextField(RenderTreeBuilder builder, int sequence, string fieldClass, string label,
            string value, EventCallback<string> valueChanged, Expression<Func<string>> valueExpression,
            bool isReadOnly, bool showValidation)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", fieldClass);
            builder.OpenElement(sequence + 2, "label");
            // The label is inserted as raw markup; every caller passes fixed text.
            builder.AddMarkupContent(sequence + 3, $"<span>{label}</span>");
            builder.OpenComponent<InputText>(sequence + 4);
            builder.AddAttribute(sequence + 5, "class", TextBoxClass);
            if (isReadOnly)
            {
                builder.AddAttribute(sequence + 6, "readonly", "readonly");
            }
            builder.AddAttribute(sequence + 7, "Value", value);
            builder.AddAttribute(sequence + 8, "ValueChanged", valueChanged);
            // ValueExpression identifies the bound field to the EditContext, and the same
            // expression tells ValidationMessage which field's messages to show.
            builder.AddAttribute(sequence + 9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            if (showValidation)
            {
                builder.OpenComponent<ValidationMessage<string>>(sequence + 10);
                builder.AddAttribute(sequence + 11, "For", valueExpression);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The shared loading step after verification, the skip flag or a preview start. On any
        /// error it re-renders and stops before touching _surveyData, which may still be null.
        /// Otherwise it counts pages for multi-page surveys and clears the loading flag.
        /// </summary>
        private async Task ReCAPTCHASuccess()
        {

            if (_isSurveyPreview)
            {
                await LoadPreview();
            }
            else
            {
                await LoadSurvey();
            }

            if (ErrorMessages.Any())
            {
                await InvokeAsync(StateHasChanged);
                return;
            }

            //If this is a multi-page survey, set it up so the pages are rendered correctly
            if (_surveyData.IsMultiPage)
            {
                // Uses the same ordering and grouping as BuildMultiPageQuestions, so the count
                // matches the steps rendered. Example: page numbers 1, 1, 2 and 3 give 3.
                TotalPages = _surveyData.SurveyQuestions.OrderBy(sq => sq.DisplayOrder).GroupBy(q => q.PageNumber).Count();

            }

            var contact = _surveyData.SurveyContact;

            var match = contact.AvailableCountries
                       .SingleOrDefault( c => c.Abbreviation == contact.Country);

            _isLoading = false;
            
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Fetches the queued survey, applies its colour through JS, and starts a survey session
        /// only when either tracking id is missing; when both ids exist, the stored ones are kept.
        /// A failure at either service call copies its messages into ErrorMessages and returns,
        /// which ReCAPTCHASuccess then detects.
        /// </summary>
        private async Task LoadSurvey()
        {
            var response = await SurveyService.GetSurveyAsync(DocumentQueueId);

            if (!response.Success)
            {
                ErrorMessages = response.Messages;
                _isLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            _surveyData = response.Payload;

            string color = await ContentService.GetSurveyColor(_surveyData.SurveyId);
            await JsRuntime.InvokeVoidAsync("window.interopFunctions.updateColorStyle", color);


            //begin the survey
            if (_surveyData.SdtSurveyId == null || _surveyData.SurveyHistoryId == null)
            {
                // The begin request carries the identifiers from the loaded survey; the returned
                // SurveyHistoryId is later needed by HandleValidSubmit.
                var beginSurveyResponse = await SurveyService.BeginSurveyAsync(new BeginSurveyRequest
                {
                    SurveyId = _surveyData.SurveyId,
                    CampaignId = _surveyData.CampaignId,
                    ContactId = _surveyData.ContactId,
                    CampaignContactQueueId = _surveyData.CampaignContactQueueId,
                    CampaignContactTargetId = _surveyData.CampaignContactTargetId,
                    DocumentQueueId = _surveyData.DocumentQueueId,
                    CompanyId = _surveyData.SurveyContact.CompanyId
                });

                if (!beginSurveyResponse.Success)
                {
                    ErrorMessages = beginSurveyResponse.Messages;
                    _isLoading = false;
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                _surveyData.SurveyHistoryId = beginSurveyResponse.Payload.SurveyHistoryId;
                _surveyData.SdtSurveyId = beginSurveyResponse.Payload.SdtSurveyId;
            }

            // Overwrites the loaded country with "UNITED STATES"; OnCountryChange lower-cases this
            // to match _unitedStates.
            _surveyData.SurveyContact.Country = _unitedStates.ToUpper();
        }

        /// <summary>
        /// The preview counterpart of LoadSurvey. It loads by CampaignId from PreviewService,
        /// starts no session and sets no colour, but fills in the default confirmation text when
        /// the preview has none.
        /// </summary>
        private async Task LoadPreview()
        {
            var response = await PreviewService.GetSurveyAsync(CampaignId.Value);

            if (!response.Success)
            {
                ErrorMessages = response.Messages;
                _isLoading = false;
                await InvokeAsync(StateHasChanged);
                return;
            }

            _surveyData = response.Payload;

            if (string.IsNullOrEmpty(_surveyData.SurveyContact.ContactInfoConfirmation))
            {
                _surveyData.SurveyContact.ContactInfoConfirmation = _contactInfoConfirmation;
            }

            _surveyData.SurveyContact.Country = _unitedStates.ToUpper();
        }

        /// <summary>
        /// EventCallback target for child question components. It appends instead of replacing and
        /// re-renders, so the message shows under the form.
        /// </summary>
        private async Task OnComponentError(string message)
        {
            ErrorMessages.Add(message);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Counts required questions with no answer, treating a required CheckBox question with no
        /// selected box as unanswered. If any exist, it scrolls the page to the first of them by
        /// DisplayOrder.
        /// </summary>
        private async Task MoveToUnanswered()
        {
            // First check if there are unanswered required questions. For required CheckBox questions, treat
            // unchecked boxes as unanswered.
            var unansweredRequired = _surveyData.SurveyQuestions
                                        .Where(q => (q.SurveyAnswer is null && q.IsRequired)
                                        || (q.QuestionType == nameof(QuestionType.CheckBox)
                                            && q.SurveyAnswer.CheckBoxAnswers.All(x => x.IsSelected == false)
                                            && q.IsRequired == true))
                                        .Count();

            if (unansweredRequired > 0)
            {
                // Takes the smallest DisplayOrder among the unanswered required questions, using
                // the same rule as the count above.
                int firstUnansweredRequired = _surveyData.SurveyQuestions
                                    .OrderBy(q => q.DisplayOrder)
                                    .Where(q => q.IsRequired && (q.SurveyAnswer is null ||
                                        (q.QuestionType == nameof(QuestionType.CheckBox)
                                        && q.SurveyAnswer.CheckBoxAnswers.All(x => x.IsSelected == false))))
                                    .Select(q => q.DisplayOrder)
                                    .OrderBy(q => q)
                                    .FirstOrDefault();

                //Sometimes the question with Display Order = 0 is not on the survey but
                    //the "real" survey starts at 1.
                if (_surveyData.SurveyQuestions.Any(q => q.DisplayOrder == 0))
                {
                    // Shifts to the 1-based numbering used when questions are displayed. Example:
                    // with orders 0 to 4 and order 2 unanswered, the page scrolls to question "3".
                    firstUnansweredRequired++;
                }

                // The JS helper receives the question number as a string.
                await JsRuntime.InvokeVoidAsync("window.interopFunctions.scrollToQuestion",
                    firstUnansweredRequired.ToString());

                return;
            }
        }

        /// <summary>
        /// Runs on every form submit. A validation failure stops here, with messages shown by the
        /// validators. A preview navigates to the thank-you page without saving. A live survey
        /// shows the spinner and sends the contact details and answers. It navigates on success, or
        /// appends a generic error on failure.
        /// </summary>
        private async Task HandleValidSubmit(EditContext editContext)
        {
            SurveyViewModel model = (SurveyViewModel)editContext.Model;

            // Validate triggers the validator components registered in the form and returns false
            // if any validation messages result.
            if(!editContext.Validate())
            {
                return;
            }




            var thankYouUrl = $"/surveys/{model.SurveyId}/thank-you";

            //don't want to fully submit if in preview mode
            if (_isSurveyPreview)
            {
                NavigationManager.NavigateTo(thankYouUrl);
                return;
            }

            // Set and rendered before the await, so the Submit button is swapped for the spinner
            // while the request runs.
            _isSubmitting = true;
            await InvokeAsync(StateHasChanged);

            // SurveyHistoryId must be set by this point; for live surveys, LoadSurvey either kept
            // an existing one or obtained it from BeginSurveyAsync.
            var response = await SurveyService.CompleteSurveyAsync(new()
            {
                SurveyId = model.SurveyId,
                CampaignId = model.CampaignId,
                DocumentQueueId = model.DocumentQueueId,
                SurveyHistoryId = model.SurveyHistoryId!.Value,
                SurveyContact = model.SurveyContact,
                SurveyQuestions = model.SurveyQuestions
            });

            if (!response.Success)
            {
                //Normal error handling
                _isSubmitting = false;
                // The message contains an anchor, which renders as a link because ErrorMessages
                // are output as markup.
                ErrorMessages.Add("Oops! We're sorry. Something went wrong on our end. We are currently trying to fix the problem. In the meantime, you can try to refresh or contact <a href='mailto:info@survey-support.example'>info@survey-support.example</a>");
                await InvokeAsync(StateHasChanged);
                return;
            }

            // Submitted successfully, clear any error messages.
            ErrorMessages.Clear();
            NavigationManager.NavigateTo(thankYouUrl);
        }

        //Handle multi-page surveys
        public void OnNextClick()
        {
            // Checks only the questions on the current page. Every required one must have a
            // non-null SurveyAnswer before CurrentIndex advances; otherwise the error line is
            // shown and the page stays.
            DisplayError = false;

            // CurrentIndex is zero-based while the IndexKeys keys start at 1, so the page is taken
            // by position with ElementAt. Example: CurrentIndex 0 reads the first page added,
            // keyed 1.
            bool allRequiredQuestionsAnswered = IndexKeys.ElementAt(CurrentIndex).Value
                    .All(q => !q.IsRequired || q.SurveyAnswer is not null);

            if (allRequiredQuestionsAnswered)
            {
                ++CurrentIndex;
                return;
            }

            DisplayError = true;
        }


        /// <summary>
        /// Called from the reCAPTCHA script through the DotNetObjectReference passed in
        /// OnAfterRenderAsync. It shows the loading screen while the token is checked by the
        /// service, loads the survey when the check succeeds, and returns a list of messages to the
        /// script either way.
        /// </summary>
        [JSInvokable]
        public async Task<List<string>> VerifyReCAPTCHAToken(string token)
        {
            Logger.LogInformation("Received token to verify.");
            //Temporarily set loading to true so we clear the screen and don't risk any multiple clicks
            _isLoading = true;
            await InvokeAsync(StateHasChanged);

            var verifyResult = await SurveyService.VerifyReCAPTCHAToken(token);

            if (verifyResult.Success)
            {
                await ReCAPTCHASuccess();
                _isLoading = false;
                await InvokeAsync(StateHasChanged);
                return new List<string> { "Verification successful." };
            }

            _isLoading = false;
            await InvokeAsync(StateHasChanged);
            return verifyResult.Messages;
        }

        /// <summary>
        /// Clears the chosen state and rebuilds FilteredStates for the selected country. The value
        /// is lower-cased and trimmed, so "US", " us " and "UNITED STATES" all select US states and
        /// "CA" selects Canadian ones. Anything else empties the list, which turns the State field
        /// into a text box.
        /// </summary>
        private async Task OnCountryChange()
        {
            var country = _surveyData.SurveyContact.Country.ToLower().Trim();

            //Clear a pre-selected state. This will get reset based on if it's a valid state in the selected country.
            _surveyData.SurveyContact.State = "";

            if (country.Trim().Equals(_unitedStates) || country.Trim().Equals(_us))
                FilteredStates = AvailableStates.Where(x => x.Country == "US").ToList();
            else if (country.Trim().Equals(_canada))
                FilteredStates = AvailableStates.Where(x => x.Country == "CA").ToList();
            else
            {
                FilteredStates = new List<State>();
            }

            await InvokeAsync(StateHasChanged);
        }

        
    }
}
