// The page script of a task's run panel (RunTaskControl): its browser runs it over each page it loads.
(function () {
    if (window.appCollection) return;
    var stopKey = 'appCollection.stop', message = null;
    function store() { try { return window.sessionStorage; } catch (e) { return null; } }
    function take(key) { var s = store(), v = s && s.getItem(key); if (v) s.removeItem(key); return v; }

    window.appCollection = {
        // The loaded page's text, URL-encoded. While there is none (a blank page, the placeholder page, a page
        // being left) it is "Error", or "Stop" once after Stop().
        GetRequiredData: function () {
            var body = document.body, text = body && !window.leaving && !document.getElementById('catching') ? body.innerText.trim() : '';
            if (text) { take(stopKey); return encodeURIComponent(text); }
            return take(stopKey) ? 'Stop' : 'Error';
        },
        Stop: function () { var s = store(); if (s) s.setItem(stopKey, '1'); }
    };

    // A simulated run starts from a clean state.
    window.py = { CopyTestTask: function () { take(stopKey); message = null; return true; } };

    // Carries out the message sent to the page: "SimulationReset|<url>" loads the url.
    window.qq_dispatcher = function () {
        var m = message, i = m ? m.indexOf('|') : -1;
        message = null;
        if (i < 0 || m.slice(0, i) !== 'SimulationReset') return false;
        window.leaving = true;
        location.href = m.slice(i + 1);
        return true;
    };

    window.platform = {
        // The message comes URL-encoded (spaces as '+').
        encodeTransfer: function (text) {
            message = decodeURIComponent(text.replace(/\+/g, ' '));
            return window.qq_dispatcher();
        }
    };

    // $(selector).click() where the page has no jQuery of its own.
    if (!window.$) window.$ = function (selector) {
        var found = Array.prototype.slice.call(document.querySelectorAll(selector));
        return { click: function () { found.forEach(function (e) { e.click(); }); return this; } };
    };
})();
