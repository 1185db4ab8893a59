// The page script of a task's run panel (RunTaskControl): its browser runs it on the loaded page before each script.
(function () {
    if (window.appCollection) return;
    // Stop() marks the tab's window name, which stays while the tab goes from page to page.
    var stopMark = 'appCollection.stop', message = null;
    function stopped() { var v = window.name === stopMark; if (v) window.name = ''; return v; }

    window.appCollection = {
        // The loaded page's text, URL-encoded. While there is none (no web page, the placeholder page, an empty
        // page) it is "Error", or "Stop" once after Stop().
        GetRequiredData: function () {
            var body = document.body, text = /^https?:$/.test(location.protocol) && body && !document.getElementById('catching') ? body.innerText.trim() : '';
            if (text) { stopped(); return encodeURIComponent(text); }
            return stopped() ? 'Stop' : 'Error';
        },
        Stop: function () { window.name = stopMark; }
    };

    // A simulated run starts from a clean state.
    window.py = { CopyTestTask: function () { stopped(); message = null; return true; } };

    // Carries out the message sent to the page: "SimulationReset|<url>" puts the url's page in place of this one
    // at once (read by the next GetRequiredData).
    window.qq_dispatcher = function () {
        var m = message, i = m ? m.indexOf('|') : -1;
        message = null;
        if (i < 0 || m.slice(0, i) !== 'SimulationReset') return false;
        var url = m.slice(i + 1), request = new XMLHttpRequest();
        try {
            request.open('GET', url, false);
            request.send();
        } catch (e) {
            location.href = url;  // a page that may not read the url loads it instead
            return true;
        }
        document.open();
        document.write(request.responseText);
        document.close();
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
