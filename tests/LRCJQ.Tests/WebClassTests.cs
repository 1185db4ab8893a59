/*
 * Runs WebClass against pages loaded in a shared browser and reads the results back with
 * JavaScript in the same frame. BrowserFixture.Load navigates and returns the frame. The "browser"
 * collection shares one fixture and runs these tests one after another, so each test reloads its
 * page to start from a fresh DOM. The checks cover finding, writing, clicking, highlighting,
 * script running and capturing elements by XPath.
 */
using CPF.Cef;
using LRCJQ;
using SkiaSharp;
using Xunit;

[Collection("browser")]
public class WebClassTests
{
    readonly BrowserFixture fx;

    public WebClassTests(BrowserFixture fx) { this.fx = fx; }

    [Fact]
    public async Task ReadsAndWritesElementsByXPath()
    {
        var frame = await fx.Load("/page");
        Assert.True(await WebClass.ElementExist(frame, "/html/body/ul/li[2]/a"));
        Assert.False(await WebClass.ElementExist(frame, "/html/body/ul/li[9]"));
        // The quote in a'b must survive being put into the page's script. The third argument
        // differs between the two writes, and the value lands in the input whose id is q.
        Assert.True(await WebClass.ElementWrite(frame, "/html/body/input", "a'b", "id"));
        Assert.True(await WebClass.ElementWrite(frame, "select", "b", "css"));
        // ElementSelect sets the select back to a after the previous write set b, so the final
        // value shows the later call took effect.
        Assert.True(await WebClass.ElementSelect(frame, "/html/body/select", "a"));
        Assert.Equal("a'b|a", await frame.ExecuteJavaScriptAsync("document.getElementById('q').value + '|' + document.querySelector('select').value"));

        var box = await WebClass.GetElementByXPath(frame, "//div[@id=\"box\"]");
        // The box is reported at x 10, y 20, 40 wide and 20 high, the same size the capture test
        // expects.
        Assert.Equal((10d, 20d, 40d, 20d), (box.x, box.y, box.width, box.height));
        Assert.StartsWith("<div id=\"box\"", WebClass.GetEleInfo(box, "outerHTML"));
        // A missing element gives null, not an empty box.
        Assert.Null(await WebClass.GetElementByXPath(frame, "//div[@id=\"none\"]"));
    }

    [Fact]
    public async Task ClicksElements()
    {
        var frame = await fx.Load("/page");
        Assert.True(await WebClass.ClickElement(frame, "/html/body/button"));
        Assert.True(await WebClass.MouseClickElement(frame, "/html/body/button"));
        Assert.True(await WebClass.ClickByXPath(frame, "/html/body/button"));
        // An empty XPath returns false instead of throwing.
        Assert.False(await WebClass.MouseClickElement(frame, ""));
        Assert.False(await WebClass.ClickElement(frame, "/html/body/p"));
        // one DOM click and two mouse clicks, each a native press at the button's centre
        Assert.Equal("3|[\"trueBUTTON\",\"trueBUTTON\"]", await frame.ExecuteJavaScriptAsync("document.querySelector('button').dataset.n + '|' + JSON.stringify(downs)"));

        // a button below the fold gets one real click from each mouse click
        frame = await fx.Load("/long");
        Assert.True(await WebClass.MouseClickElement(frame, "/html/body/button"));
        Assert.True(await WebClass.ClickByXPath(frame, "/html/body/button"));
        Assert.Equal("[true,true]", await frame.ExecuteJavaScriptAsync("JSON.stringify(clicks)"));
    }

    [Fact]
    public async Task FindsXPathsAndFramesAcrossFrames()
    {
        await fx.Load("/page");
        // The child step is appended as given, keeping [1] when it is written.
        Assert.Equal("/html/body/ol/li[2]/b[1]", await WebClass.GetXPathByXPath(fx.Browser, "/html/body/ol/li[2]", "b[1]"));
        Assert.Equal("/html/body/ol/li[2]/b", await WebClass.GetXPathByXPath(fx.Browser, "/html/body/ol/li[2]", "b"));
        // The ol list lives in the frame named fr, while the ul list is in the top frame, whose
        // name is empty.
        Assert.Equal("fr", (await WebClass.GetFrameElement(fx.Browser, "/html/body/ol/li")).Name);
        Assert.Equal("", (await WebClass.GetFrameElement(fx.Browser, "/html/body/ul/li")).Name);
    }

    [Fact]
    public async Task ListsAndHighlightsElements()
    {
        var frame = await fx.Load("/page");
        var items = await WebClass.GetElementList(frame, "/html/body/ul/li");
        // Each item's text is its outerHTML, and items come in document order, with lower items on
        // the page having a larger y.
        Assert.Equal(new[] { "<li><a href=\"#1\">one</a></li>", "<li><a href=\"#2\">two</a></li>", "<li><a href=\"#3\">three</a></li>" }, items.Select(i => i.text));
        Assert.True(items[1].y > items[0].y);
        // With a child XPath, the result is a single string, the first item's link text one, not a
        // list.
        Assert.Equal("one", await WebClass.GetElementList(frame, "/html/body/ul/li", "a"));
        Assert.Equal("", await WebClass.AutoCreateField(frame, "/html/body/ul/li"));

        // The numbered highlight marks the two options red then blue and returns 1. The plain
        // highlight then marks every li, and the call with a adds a red border to the links.
        Assert.Equal(1, await WebClass.SetHighlightNextpageBorder(frame, "/html/body/select/option"));
        WebClass.SetHighlightBorder(frame, "/html/body/ul/li");
        WebClass.SetHighlightBorder(frame, "/html/body/ul/li", "a");
        const string state = "[...document.querySelectorAll('li,option')].map(e => e.className).join() + '|' + document.querySelectorAll('a')[0].style.border";
        Assert.Equal("highlight-style,highlight-style,highlight-style,highlight-style-red,highlight-style-blue|3px solid red", await frame.ExecuteJavaScriptAsync(state));
        // a numbered highlight first clears both kinds
        Assert.Equal(1, await WebClass.SetHighlightNextpageBorder(frame, "/html/body/ul/li"));
        // After the second numbered call, the three li are red, blue and green and the options
        // have lost their classes, but the inline link border is kept.
        Assert.Equal("highlight-style-red,highlight-style-blue,highlight-style-green,,|3px solid red", await frame.ExecuteJavaScriptAsync(state));
        await WebClass.DelAllHighlightBorder(frame);
        // DelAllHighlightBorder removes every class and the inline border.
        Assert.Equal(",,,,|", await frame.ExecuteJavaScriptAsync(state));
    }

    [Fact]
    public async Task RunsScripts()
    {
        var frame = await fx.Load("/page");
        Assert.True(await WebClass.JsOperation(frame, "document.title = 'changed'"));
        // A script that throws gives false, and reading the title afterwards shows the first
        // script ran.
        Assert.False(await WebClass.JsOperation(frame, "throw new Error('x')"));
        Assert.Equal("changed", await frame.ExecuteJavaScriptAsync("document.title"));
    }

    [Fact]
    public async Task CapturesAnElementAsAPicture()
    {
        var frame = await fx.Load("/page");
        // The capture decodes to a bitmap sized to the box's 40 by 20, and its centre pixel is
        // red.
        var bytes = await WebClass.GetImgByteForCef(frame, "//div[@id=\"box\"]");
        using (var picture = SKBitmap.Decode(bytes))
        {
            Assert.Equal((40, 20), (picture.Width, picture.Height));
            Assert.Equal(SKColors.Red, picture.GetPixel(20, 10));
        }
        Assert.IsType<CPF.Drawing.Bitmap>(WebClass.ConvertBytesImage(bytes));
        // The same bytes wrapped as a base64 data URL also convert to a bitmap.
        Assert.IsType<CPF.Drawing.Bitmap>(WebClass.ConvertBase64ToImage("data:image/png;base64," + Convert.ToBase64String(bytes)));
    }
}
