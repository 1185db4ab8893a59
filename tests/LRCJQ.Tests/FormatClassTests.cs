/*
 * Checks FormatClass's expansion of start-URL lists and placeholder strings by comparing its
 * output with expected values. Time-dependent and random placeholders are checked by range or by
 * the set of results they give.
 */
using LRCJQ;
using Xunit;

public class FormatClassTests
{
    [Fact]
    public void FormartStartUrls_ExpandsRangesTextAndFile()
    {
        // Items are split at '|'. [1-3] expands to 1, 2, 3, and [2-1-5] gives 1, 3, 5, stepping by
        // 2 from 1 to 5.
        Assert.Equal(new[] { "http://a.com/l_1.html", "http://a.com/l_2.html", "http://a.com/l_3.html", "http://b.com/p1", "http://b.com/p3", "http://b.com/p5" },
            FormatClass.FormartStartUrls("{startUrl}http://a.com/l_[1-3].html|http://b.com/p[2-1-5]"));
        // With {startText}, placeholders inside each item are filled too: {base64abc} becomes
        // YWJj.
        Assert.Equal(new[] { "http://x.com/?q=YWJj", "http://y.com/1", "http://y.com/2" },
            FormatClass.FormartStartUrls("{startText}http://x.com/?q={base64abc}|http://y.com/[1-2]"));
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "urls.txt");
        File.WriteAllText(file, "http://f.com/a\r\nhttp://f.com/b[1-2]\r\n");
        // Each line of the file is expanded, including its ranges, and the empty text after the
        // last line break adds no URL.
        Assert.Equal(new[] { "http://f.com/a", "http://f.com/b1", "http://f.com/b2" }, FormatClass.FormartStartUrls("{startFile}file://" + file));
    }

    [Fact]
    public void FormatStr_FillsPlaceholders()
    {
        // The MD5 and URL-encoding hex come out lowercase, as the expected string shows.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72|YWJj|abc|%e4%b8%ad|中", FormatClass.FormatStr("{md5:abc}|{base64abc}|{base64d:YWJj}|{URLEncode(utf-8)中}|{URLDecode(utf-8)%E4%B8%AD}"));
        Assert.Equal(DateTime.Now.ToString("yyyy") + " " + DateTime.Now.ToString("d"), FormatClass.FormatStr("{Now:yyyy} {Date:d}"));
        // {1~2} picks from 1 to 2 inclusive; 100 draws are expected to produce both values.
        Assert.Equal(new[] { "1", "2" }, Enumerable.Range(0, 100).Select(_ => FormatClass.FormatStr("{1~2}")).Distinct().Order());
        // {time} is Unix time in milliseconds, within the last 5 s.
        var t = long.Parse(FormatClass.FormatStr("{time}"));
        Assert.InRange(t, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 5000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        // Each {i} in a string gets its own value.
        var ii = FormatClass.FormatStr("{i},{i}").Split(',');
        Assert.NotEqual(ii[0], ii[1]);
        // Encodes every character, including unreserved ones such as 'A' as %41.
        Assert.Equal("%0a%41", FormatClass.ReplaceUrlEncode("\nA", "utf-8"));
    }

    [Fact]
    public void FormatStr_AesRoundTrip()
    {
        // The braces after AESEncrypt hold the key in hex; decrypting with the same key gives back
        // the text, including the Chinese character.
        var cipher = FormatClass.FormatStr("{AESEncrypt{000102030405060708090a0b0c0d0e0f}hello 中}");
        Assert.NotEqual("hello 中", cipher);
        Assert.Equal("hello 中", FormatClass.FormatStr("{AESDecrypt{000102030405060708090a0b0c0d0e0f}" + cipher + "}"));
    }

    [Fact]
    public void FormatVar_ReplacesTaskVariables()
    {
        var vars = new List<TaskModel.Variable> { new TaskModel.Variable { VarName = "kw", VarValue = "abc" } };
        // Only declared variables are replaced; {other} stays as it is.
        Assert.Equal("http://x.com/s?q=abc&p={other}", FormatClass.FormatVar("http://x.com/s?q={kw}&p={other}", vars));
    }
}
