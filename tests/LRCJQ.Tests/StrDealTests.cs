/*
 * Checks StrDeal's string helpers against fixed inputs and outputs, and checks EncaseXpathString
 * by evaluating its result as a real XPath literal.
 */
using System.Data;
using System.Xml;
using LRCJQ;
using Xunit;

public class StrDealTests
{
    [Fact]
    public void Helpers_GiveTheirResults()
    {
        Assert.True(StrDeal.IsNumeric("-12"));
        Assert.False(StrDeal.IsNumeric("-"));
        Assert.True(StrDeal.isInterger("123"));
        Assert.True(StrDeal.isIntergerOrLetter("第一a1"));
        Assert.True(StrDeal.CheckedField("#$"));
        Assert.False(StrDeal.CheckedField("a#"));
        Assert.Equal("abcd.txt", StrDeal.ConvertFileName("a/b:c?\"d\".txt"));
        // A cut string gains two dots, and a string already at the limit is left as it is.
        Assert.Equal("abc..", StrDeal.StringTruncat("abcdef", 3));
        Assert.Equal("abc", StrDeal.StringTruncat("abc", 3));
        // 中 is code point 4E2D, written as two \x bytes; ASCII letters pass through unchanged.
        Assert.Equal("\\x4E\\x2Da", StrDeal.ToUnicodeString("中a"));
        Assert.Equal("中a", StrDeal.FromUnicodeString("\\x4E\\x2Da"));
        // The three-letter word becomes two asterisks, not one per letter.
        Assert.Equal("foo ** bar", StrDeal.ReplaceWordLib("foo bad bar", new[] { "bad" }, 0));
        // Leading spaces are dropped and X goes in at 50 percent of the ten letters. In the HTML
        // case tags are not counted, so X lands after abc, at the start of def.
        Assert.Equal("abcdeXfghij", StrDeal.InsertStr("  abcdefghij", "X", 50, true));
        Assert.Equal("<p>abc</p><p>Xdef</p>", StrDeal.InsertStr("<p>abc</p><p>def</p>", "X", 50, true));
        var t = new DataTable();
        t.Columns.Add("name");
        t.Rows.Add("v1");
        t.Rows.Add("<b>v2</b>");
        var html = StrDeal.ConvertPreviewHtml(t);
        Assert.Contains(">name</th>", html);
        Assert.Contains(">v1</td>", html);
        Assert.Contains(">&lt;b&gt;v2&lt;/b&gt;</td>", html);
    }

    [Fact]
    public void HtmlToUbb_AndBack()
    {
        Assert.Equal("[b]x[/b][i]y[/i]s", StrDeal.HtmlToUBB("<b>x</b><i>y</i><span>s</span><br/>"));
        // [b] and [i] become strong and em, and the newline becomes <br/>.
        Assert.Equal("<strong>x</strong><br/><em>y</em>", StrDeal.UBBToHtml("[b]x[/b]\n[i]y[/i]"));
    }

    [Theory]
    [InlineData("abc")]
    [InlineData("say \"hi\"")]
    [InlineData("it's")]
    [InlineData("a'b\"c'd")]
    public void EncaseXpathString_IsAValidXPathLiteral(string s)
    {
        var doc = new XmlDocument();
        doc.LoadXml("<r/>");
        // The mixed-quote case is the one a single pair of quotes cannot hold; the XPath engine
        // must read the literal back as the same string.
        Assert.Equal(s, doc.CreateNavigator().Evaluate("string(" + StrDeal.EncaseXpathString(s) + ")"));
    }
}
