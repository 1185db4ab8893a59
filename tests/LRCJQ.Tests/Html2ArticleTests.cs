/*
 * Checks Html2Article.GetArticle on small built pages: a dated page with a title and repeated
 * paragraphs, an empty string, markup without a body, and an attribute-heavy page with no date.
 */
using LRCJQ;
using Xunit;

public class Html2ArticleTests
{
    [Fact]
    public void GetArticle_ReadsTitleTimeAndBody()
    {
        var text = string.Concat(Enumerable.Repeat("这是正文的一句话，用来测试正文提取。", 20));
        var html = "<html><head><title>标题T</title></head><body><div>发布时间：2024年3月5日 10:20</div><div><p>" + text + "</p><p>" + text + "</p></div></body></html>";
        var a = Html2Article.GetArticle(html);
        Assert.Equal("标题T", a.Title);
        // The date text is parsed down to the minute.
        Assert.Equal(new DateTime(2024, 3, 5, 10, 20, 0), a.CreateTime);
        Assert.Contains("用来测试正文提取", a.Body);
        Assert.DoesNotContain("{", a.Body + a.BodyWithTag);
        Assert.Contains("<p>", a.BodyWithTag);
        // Empty input gives null, while markup without a body gives an article with an empty Body.
        Assert.Null(Html2Article.GetArticle(""));
        Assert.Equal("", Html2Article.GetArticle("<div>没有body的页面</div>").Body);
    }

    [Fact]
    public void GetArticle_ReadsTheBodyOfAPageWithLongTagsAndNoDate()
    {
        var a = Html2Article.GetArticle("<html><body><div class=\"content\" id=\"article\"><p>" + string.Concat(Enumerable.Repeat("普通文章的正文。", 30)) + "</p></div></body></html>");
        Assert.EndsWith("普通文章的正文。", a.Body);
        // With no date on the page, CreateTime falls on today.
        Assert.Equal(DateTime.Today, a.CreateTime.Date);
    }
}
