// Stand-in for Google's reCAPTCHA script, served by the stand-in survey back end: grecaptcha.ready(fn) and
// grecaptcha.render(element, { sitekey, callback }) draw an "I'm not a robot" check box; ticking it asks the
// server for a one-time token and hands it to the callback.
window.grecaptcha = {
    ready: function (fn) {
        fn();
    },

    render: function (element, options) {
        const label = document.createElement('label');
        const box = document.createElement('input');
        box.type = 'checkbox';
        label.append(box, " I'm not a robot");
        box.addEventListener('change', function () {
            box.disabled = true;
            fetch('recaptcha/token', { method: 'POST' })
                .then(function (response) { return response.text(); })
                .then(options.callback);
        });
        element.appendChild(label);
        return 0;
    }
};
