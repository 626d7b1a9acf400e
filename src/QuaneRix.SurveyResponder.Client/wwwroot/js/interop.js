// The survey responder's own browser functions, called by the components through IJSRuntime.
window.interopFunctions = {
    reCAPTCHA: {
        scriptLoaded: null,

        // Loads the reCAPTCHA script once, then renders the widget into an empty #recaptcha_placeholder.
        init: function (dotNetObject, url, siteKey) {
            const recaptcha = window.interopFunctions.reCAPTCHA;
            recaptcha.scriptLoaded = recaptcha.scriptLoaded || new Promise(function (resolve, reject) {
                const script = document.createElement('script');
                script.src = url;
                script.async = true;
                script.onload = resolve;
                script.onerror = reject;
                document.head.appendChild(script);
            });
            return recaptcha.scriptLoaded.then(function () {
                grecaptcha.ready(function () { recaptcha.render(dotNetObject, siteKey); });
            });
        },

        render: function (dotNetObject, siteKey) {
            const placeholder = document.getElementById('recaptcha_placeholder');
            if (!placeholder || placeholder.childElementCount > 0) {
                return;
            }
            const widget = document.createElement('div');
            const messages = document.createElement('div');
            messages.className = 'sr-survey__recaptcha-messages';
            placeholder.append(widget, messages);
            grecaptcha.render(widget, {
                sitekey: siteKey,
                callback: function (token) {
                    dotNetObject.invokeMethodAsync('VerifyReCAPTCHAToken', token).then(function (result) {
                        // A refused token redraws the page's placeholder: draw the widget there again to retry.
                        window.interopFunctions.reCAPTCHA.render(dotNetObject, siteKey);
                        const shown = document.querySelector('#recaptcha_placeholder .sr-survey__recaptcha-messages');
                        if (shown) {
                            shown.textContent = (result || []).join(' ');
                        }
                    });
                }
            });
        }
    },

    updateColorStyle: function (color) {
        if (color) {
            document.documentElement.style.setProperty('--survey-color', color);
        }
    },

    scrollToQuestion: function (n) {
        const question = document.getElementById('question-' + n);
        if (question) {
            question.scrollIntoView({ behavior: 'smooth', block: 'start' });
        }
    },

    // Unchecks box answerId and answers true when more than max boxes of the question are checked.
    checkSelectionLimit: function (max, questionId, answerId) {
        const boxes = document.querySelectorAll('input[type=checkbox][name="' + questionId + '"]');
        const checked = Array.prototype.filter.call(boxes, function (box) { return box.checked; }).length;
        if (checked <= max) {
            return false;
        }
        document.getElementById(answerId).checked = false;
        return true;
    }
};
