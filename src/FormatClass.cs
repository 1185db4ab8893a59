/*
 * Expands the strings of a crawler task. FormatVar fills {name} placeholders from a list of
 * variables. FormartStartUrls turns a tagged start-URL spec into a concrete URL list. FormatStr
 * evaluates inline functions such as random ranges, timestamps, hashes, Base64, AES and URL
 * encoding, and dates. FormartStartUrls branches on a leading {startUrl}, {startText} or
 * {startFile} tag. The text and file forms run each entry through FormatStr and then call
 * FormartStartUrls again with a {startUrl} prefix. That way those forms, like the plain {startUrl}
 * form, end in ConvertNumList, which expands bracketed numeric ranges into one URL per value.
 * ConvertDateTimeToInt supplies the millisecond timestamps behind {time} and {i}.
 */
using LRCJQ.BigData;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ObrarioCrawler.helper;

namespace LRCJQ
{
    public class FormatClass
    {
        /// <summary>
        /// Single generator shared by all FormatStr calls; it supplies the numbers for {min~max}
        /// placeholders.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// 从字典中拿出对应变量
        /// </summary>
        /// <param name="str"></param>
        /// <param name="variables"></param>
        /// <returns></returns>
        public static string FormatVar(string str, List<TaskModel.Variable> variables)
        {
            // Collects every {name} in str, then replaces every "{name}" with the VarValue of each
            // variable whose VarName matches exactly. For example, "a{p}b" with p=1 gives "a1b". A
            // name with no matching variable keeps its braces. When two variables share a name,
            // the first one's value wins, because the later Replace calls no longer find "{name}".
            try
            {
                string reStr = str;

                List<string> matches = new List<string>();
                // The lookbehind and lookahead keep the braces out of m.Value, and the lazy .+?
                // stops at the first closing brace. So "{a}{b}" yields "a" and "b", while "{}"
                // yields nothing.
                Regex regex = new Regex(@"(?<={).+?(?=})");
                if (regex.IsMatch(reStr))
                {
                    foreach (Match m in regex.Matches(reStr))
                    {
                        matches.Add(m.Value);
                    }
                    foreach (string varName in matches)
                    {
                        IEnumerable<TaskModel.Variable> rvars = variables.Where(a => a.VarName == varName).ToList();
                        if (rvars != null)
                        {
                            foreach (TaskModel.Variable item in rvars)
                            {
                                if (item != null)
                                {
                                    string realVarName = "{" + varName + "}";
                                    // The Replace works on reStr, which already holds values
                                    // substituted earlier. A substituted value that itself
                                    // contains "{x}" is expanded only if x was also captured from
                                    // the original string.
                                    reStr = reStr.Replace(realVarName, item.VarValue);
                                }
                            }
                        }
                    }
                    return reStr;
                }
                else
                {
                    return str;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return null!;
        }

        /// <summary>
        /// 格式化初始
        /// </summary>
        /// <param name="StartUrls"></param>
        /// <returns></returns>
        public static List<string> FormartStartUrls(string StartUrls)
        {
            // An empty spec gives an empty list, and so does a spec that starts with none of the
            // three tags. Every occurrence of the tag is removed, not only the leading one. For
            // example, "{startText}a||b" drops the empty entry, runs FormatStr on "a" and "b", and
            // recurses with "{startUrl}a|b|".
            List<string> urls = new List<string>();

            if (StartUrls.Length == 0)
                return urls;

            string strReStartUrls = string.Empty;
            if (StartUrls.StartsWith("{startUrl}"))
            {
                strReStartUrls = StartUrls.Replace("{startUrl}", "");
                // On this path entries go straight to range expansion without FormatStr. A
                // placeholder such as {time} given directly after {startUrl} therefore stays
                // literal.
                urls = ConvertNumList(strReStartUrls.Split('|').ToList());
                return urls;
            }
            else if (StartUrls.StartsWith("{startText}"))
            {
                var strReplace = StartUrls.Replace("{startText}", "");
                var tStartText = ConvertList(strReplace.Split('|').ToList());
                foreach (var t in tStartText)
                {
                    // The trailing pipe leaves an empty last entry after the recursive split, and
                    // ConvertNumList discards it.
                    strReStartUrls += string.Format("{0}|", FormatStr(t));
                }
                urls = FormartStartUrls("{startUrl}" + strReStartUrls);
            }
            else if (StartUrls.StartsWith("{startFile}"))
            {
                strReStartUrls = StartUrls.Replace("{startFile}", "");
                if (strReStartUrls.Length > 0)
                {
                    var list = ConvertFileList(strReStartUrls.Split('|').ToList());
                    strReStartUrls = "";
                    foreach (var t in list)
                    {
                        strReStartUrls += string.Format("{0}|", FormatStr(t));
                    }
                    urls = FormartStartUrls("{startUrl}" + strReStartUrls);
                }
            }
            return urls;
        }

        /// <summary>
        /// 变量替换
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<string> ConvertList(List<string> list)
        {
            // Returns the non-null, non-empty entries in their original order. Whitespace-only
            // entries are kept. A null or empty input list gives an empty list.
            List<string> reList = new List<string>();
            if (list != null && list.Count > 0)
            {
                foreach (string var in list)
                {
                    if (!string.IsNullOrEmpty(var))
                    {
                        reList.Add(var);
                    }
                }
            }

            return reList;
        }

        /// <summary>
        /// Expands an entry that contains a bracketed range into one string per value. Entries
        /// without a bracket of the form [x-y] are copied unchanged, and empty entries are dropped.
        /// Only the first bracket in an entry is expanded, but every identical copy of that bracket
        /// text receives the value.
        /// </summary>
        public static List<string> ConvertNumList(List<string> list)
        {
            List<string> reList = new List<string>();
            if (list != null && list.Count > 0)
            {
                bool isNum = false;
                foreach (string var in list)
                {
                    string tmpVar = "";
                    if (!string.IsNullOrEmpty(var))
                    {
                        // The bracket may hold letters, digits, underscores and hyphens but needs
                        // at least one inner hyphen. "p[1-3].html" matches; "p[13].html" does not,
                        // so it is copied unchanged.
                        isNum = Regex.IsMatch(var, @"\[[0-9A-Za-z_-]+-[0-9A-Za-z_-]+\]");
                        if (isNum)
                        {
                            var sepPage = string.Empty;
                            Match match = Regex.Match(var, @"\[[0-9A-Za-z_-]+-[0-9A-Za-z_-]+\]");
                            if (match.Success)
                            {
                                sepPage = match.Value;
                            }

                            Match matchnum = Regex.Match(var, @"\d+");
                            if (match.Success)
                            {
                                sepPage = match.Value;
                            }
                            // The bracket text becomes the marker [val], so each value is later
                            // spliced in with a plain Replace.
                            tmpVar = var.Replace(sepPage, "[val]");
                            if (Regex.IsMatch(sepPage, @"\[a-[0-9]+-[A-Za-z]+\]"))
                            {
                                List<char> charList = new List<char>();
                                for (char i = sepPage[sepPage.IndexOf("a-") + 2]; i <= sepPage[sepPage.LastIndexOf("A") + 1]; i++)
                                {
                                    charList.Add(i);
                                }
                                var endNum = sepPage[7] - '0' + 1;
                                foreach (var i in charList)
                                {
                                    for (int j = sepPage[sepPage.LastIndexOf('0') - 1] - '0'; j < endNum; j++)
                                    {
                                        if (j < 10)
                                        {
                                            reList.Add(tmpVar.Replace("[val]", "0" + j.ToString() + i));
                                        }
                                        else
                                        {
                                            reList.Add(tmpVar.Replace("[val]", j.ToString() + i.ToString()));
                                        }
                                    }
                                }
                                continue;
                            }
                            else if (Regex.IsMatch(sepPage, @"\[A-[0-9]+-[A-Za-z]+\]"))
                            {
                                List<char> charList = new List<char>();
                                for (char i = sepPage[sepPage.IndexOf("A-") + 2]; i <= sepPage[sepPage.LastIndexOf("A") + 4]; i++)
                                {
                                    charList.Add(i);
                                }
                                var endNum = sepPage[7] - '0' + 1;
                                foreach (var i in charList)
                                {
                                    for (int j = sepPage[sepPage.LastIndexOf('0') - 1] - '0'; j < endNum; j++)
                                    {
                                        if (j < 10)
                                        {
                                            reList.Add(tmpVar.Replace("[val]", "0" + j.ToString() + i));
                                        }
                                        else
                                        {
                                            reList.Add(tmpVar.Replace("[val]", j.ToString() + i.ToString()));
                                        }
                                    }
                                }
                                continue;
                            }
                            else if (Regex.IsMatch(sepPage, @"\[[0-9]+-[0-9]+-[0-9]+\]"))
                            {
                                string[] arr = sepPage.Replace("[", "").Replace("]", "").Split('-');
                                for (int d = Convert.ToInt32(arr[1]); d <= Convert.ToInt32(arr[2]); d += Convert.ToInt32(arr[0]))
                                {
                                    reList.Add(tmpVar.Replace("[val]", d.ToString()));
                                }
                            }
                            else if (Regex.IsMatch(sepPage, @"\[[0-9]+\-[0-9]+\]"))
                            {
                                // Two-number form [begin-end], inclusive and without zero padding.
                                // For "[10-12]" the last hyphen is at index 3, so Substring(1,2)
                                // gives "10" and Substring(4,2) gives "12". The result is 10, 11
                                // and 12 in place of [val].
                                int BeginPage = Convert.ToInt32(sepPage.Substring(1, sepPage.LastIndexOf("-") - 1));
                                int EndPage = Convert.ToInt32(sepPage.Substring(sepPage.LastIndexOf("-") + 1, sepPage.Length - sepPage.LastIndexOf("-") - 2));
                                for (int j = BeginPage; j <= EndPage; j++)
                                {
                                    reList.Add(tmpVar.Replace("[val]", j.ToString()));
                                }
                            }
                            else if (Regex.IsMatch(sepPage, @"\[[A-Z]+\-[0-9]+\]"))
                            {
                                int BeginPage = Convert.ToInt32(sepPage.Substring(1, sepPage.LastIndexOf("-") - 1));
                                int EndPage = Convert.ToInt32(sepPage.Substring(sepPage.LastIndexOf("-") + 1, sepPage.Length - sepPage.LastIndexOf("-") - 2));

                                var lastIndex = tmpVar.LastIndexOf('/') + 1;

                                var temp = sepPage.Substring(1, sepPage.LastIndexOf("-") - 1);

                                for (int i = lastIndex + temp.Length; i >= lastIndex; i--)
                                {
                                    string url = tmpVar;
                                    if (i == lastIndex + temp.Length)
                                    {
                                        for (int j = BeginPage; j <= EndPage; j++)
                                        {
                                            string firstPart = j.ToString();
                                            if (j < 10)
                                            {
                                                firstPart = "0" + j.ToString();
                                            }
                                            string rurl = url.Remove(i, temp.Length);
                                            rurl = rurl.Insert(i, firstPart);
                                            reList.Add(rurl);
                                        }
                                    }
                                    else
                                    {
                                        for (int j = BeginPage; j <= EndPage; j++)
                                        {
                                            string firstPart = j.ToString();
                                            if (j < 10)
                                            {
                                                firstPart = "0" + j.ToString();
                                            }
                                            List<string> codeList = new List<string>();
                                            for (int k = (lastIndex + temp.Length - (i - lastIndex)); k < lastIndex + temp.Length; k++)
                                            {
                                                if (url[k] >= '2' && url[k] <= '8')
                                                {
                                                    codeList.Add(((char)(url[k] + 1)).ToString());
                                                }
                                                else if (url[k] == '9')
                                                {
                                                    codeList.Add("0");
                                                }
                                                else if (url[k] == '1')
                                                {
                                                    codeList.Add("2");
                                                }
                                            }
                                            string nextPart = string.Join("", codeList.ToArray());
                                            string rurl = url.Remove(i, temp.Length);
                                            rurl = rurl.Insert(i, firstPart + nextPart);
                                            reList.Add(rurl);
                                        }
                                    }
                                }
                            }
                            else if (Regex.IsMatch(sepPage, @"\[[a-z]+\-[0-9]+\]"))
                            {
                                int BeginPage = Convert.ToInt32(sepPage.Substring(1, sepPage.LastIndexOf("-") - 1));
                                int EndPage = Convert.ToInt32(sepPage.Substring(sepPage.LastIndexOf("-") + 1, sepPage.Length - sepPage.LastIndexOf("-") - 2));

                                var lastIndex = tmpVar.LastIndexOf('/') + 1;

                                var temp = sepPage.Substring(1, sepPage.LastIndexOf("-") - 1);

                                for (int i = lastIndex + temp.Length; i >= lastIndex; i--)
                                {
                                    string url = tmpVar;
                                    if (i == lastIndex + temp.Length)
                                    {
                                        for (int j = BeginPage; j <= EndPage; j++)
                                        {
                                            string firstPart = j.ToString();
                                            if (j < 10)
                                            {
                                                firstPart = "0" + j.ToString();
                                            }
                                            string rurl = url.Remove(i, temp.Length);
                                            rurl = rurl.Insert(i, firstPart);
                                            reList.Add(rurl);
                                        }
                                    }
                                    else
                                    {
                                        for (int j = BeginPage; j <= EndPage; j++)
                                        {
                                            string firstPart = j.ToString();
                                            if (j < 10)
                                            {
                                                firstPart = "0" + j.ToString();
                                            }
                                            List<string> codeList = new List<string>();
                                            for (int k = (lastIndex + temp.Length - (i - lastIndex)); k < lastIndex + temp.Length; k++)
                                            {
                                                if (url[k] >= '2' && url[k] <= '8')
                                                {
                                                    codeList.Add(((char)(url[k] + 1)).ToString());
                                                }
                                                else if (url[k] == '9')
                                                {
                                                    codeList.Add("0");
                                                }
                                                else if (url[k] == '1')
                                                {
                                                    codeList.Add("2");
                                                }
                                            }
                                            string nextPart = string.Join("", codeList.ToArray());
                                            string rurl = url.Remove(i, temp.Length);
                                            rurl = rurl.Insert(i, firstPart + nextPart);
                                            reList.Add(rurl);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An entry with no bracketed range is kept verbatim.
                            reList.Add(var);
                        }
                    }
                }
            }

            return reList;
        }

        /// <summary>
        /// 替换出list文件
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<string> ConvertFileList(List<string> list)
        {
            var res = new List<string>();
            if (list is { Count: > 0 })
            {

                foreach (var origin in list)
                {
                    var start = origin;
                    if (start.StartsWith("file://"))
                    {
                        start = start.Replace("file://", "");
                        if (File.Exists(start))
                        {
                            // This using declaration disposes the reader when the enclosing if
                            // block ends, after all lines are collected.
                            using var sr = new StreamReader(start);
                            var c = sr.ReadToEnd();
                            var tl = c.Replace("\r", "").Split("\n");
                            if (tl is { Length: > 0 })
                            {
                                foreach (var vURL in tl)
                                {
                                    if (vURL != null && vURL.Length > 0)
                                    {
                                        res.Add(vURL);
                                    }
                                }
                            }

                        }
                    }
                    else
                        res.Add(origin);
                }
            }
            return res;
        }

        /// <summary>
        /// url在转码前先转换
        /// </summary>
        /// <param name="str"></param>
        /// <param name="strEncoding"></param>
        /// <returns></returns>
        public static string ReplaceUrlEncode(string str, string strEncoding)
        {
            // Percent-encodes every byte of str in the named encoding, including letters and
            // digits, as lowercase hex. For example, "ab" becomes "%61%62". An unknown encoding
            // name makes Encoding.GetEncoding throw.
            StringBuilder sb = new StringBuilder();
            byte[] byStr = Encoding.GetEncoding(strEncoding).GetBytes(str); //默认是System.Text.Encoding.Default.GetBytes(str)
            for (int i = 0; i < byStr.Length; i++)
            {
                sb.Append(@"%" + byStr[i].ToString("x2"));
            }

            return (sb.ToString());
        }

        /// <summary>
        /// 计算MD5
        /// </summary>
        /// <param name="input"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        internal static string GetMd5Hash(string input, int length)
        {
            using System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            // The hash covers the input's bytes in Encoding.Default, which is UTF-8 on .NET Core
            // and later.
            byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }
            string hash = sb.ToString();
            // Length 16 returns the middle 16 hex characters, starting at offset 8 of the 32. Any
            // other length returns all 32 characters.
            return length == 16 ? hash.Substring(8, 16) : hash;
        }

        /// <summary>
        /// 格式化字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string FormatStr(string str)
        {
            // Evaluates placeholders in a fixed order: random ranges, {time}, {i}, md5, base64,
            // AES encrypt, AES decrypt, base64 decode, URL decode, URL encode, M5, Now, Date. Each
            // pass rematches from the start after every replacement until none are left. Because
            // of this order, "{md5:{time}}" first becomes "{md5:<timestamp>}" and then the hash of
            // that number. An empty string is returned unchanged.
            if (str.Length > 0)
            {
                // Captured once, so every {time} in a single call gets the same millisecond value.
                long t = ConvertDateTimeToInt(DateTime.Now);
                Match match = Regex.Match(str, @"\{\d+~\d+\}");
                while (match.Success)
                {
                    char[] splitChar = new char[] { '{', '}', '~' };
                    string[] strSplit = match.Value.Split(splitChar);
                    // Both bounds are inclusive because Next's upper bound is exclusive: {3~5}
                    // gives 3, 4 or 5. Replace swaps every identical occurrence at once, so two
                    // "{3~5}" in one string get the same number. A lower bound above the upper
                    // bound makes Next throw.
                    int nTo = random.Next(Int32.Parse(strSplit[1]), Int32.Parse(strSplit[2]) + 1);
                    str = str.Replace(match.Value, nTo.ToString());
                    match = Regex.Match(str, @"\{\d+~\d+\}");
                }
                match = Regex.Match(str, @"\{time\}");
                while (match.Success)
                {
                    str = str.Replace(match.Value, t.ToString());
                    match = Regex.Match(str, @"\{time\}");
                }
                match = Regex.Match(str, @"\{i\}");
                while (match.Success)
                {
                    // Gives each {i} a distinct, increasing value. For example, with t=1000 and
                    // three {i} in the same millisecond, they become 1001, 1002 and 1003. The
                    // counter jumps to the current time only once the clock is more than one
                    // millisecond past t.
                    if (ConvertDateTimeToInt(DateTime.Now) > t + 1)
                    {
                        t = ConvertDateTimeToInt(DateTime.Now);
                    }
                    else
                    {
                        t += 1;
                    }
                    // Unlike the other passes, this replaces only the occurrence at the match
                    // position. That is what lets each {i} receive its own value.
                    str = str.Remove(match.Index, match.Length).Insert(match.Index, t.ToString());
                    match = Regex.Match(str, @"\{i\}");
                }

                match = Regex.Match(str, @"\{md5(.+?)\}");
                while (match.Success)
                {
                    // Substring(5) skips "{md5" plus one separator character, so "{md5:abc}"
                    // hashes "abc". The lazy group ends the argument at the first closing brace.
                    string rest = match.Value.Substring(5);

                    string argument = rest.Substring(0, rest.Length - 1);

                    string lastResult = GetMd5Hash(argument, 32);
                    str = str.Replace(match.Value, lastResult);
                    match = Regex.Match(str, @"\{md5(.+?)\}");
                }
                match = Regex.Match(str, @"\{base64(?!d:)(.+?)\}");
                while (match.Success)
                {
                    // "{base64" is seven characters, so no separator is skipped: "{base64abc}"
                    // encodes "abc". The (?!d:) lookahead leaves "{base64d:" forms for the decode
                    // pass.
                    string rest = match.Value.Substring(7);
                    string argument = rest.Substring(0, rest.Length - 1);

                    string lastResult = Convert.ToBase64String(Encoding.Default.GetBytes(argument));
                    str = str.Replace(match.Value, lastResult);
                    match = Regex.Match(str, @"\{base64(?!d:)(.+?)\}");
                }
                match = Regex.Match(str, @"\{AESEncrypt(\{.+?\}.*?)\}");
                while (match.Success)
                {
                    // The argument has the form "{key}text". The key is the text inside the first
                    // braces, and the text is everything after them. The key goes through
                    // RSACodeClass.ConvertHex before Encrypt.
                    string rest = match.Value.Substring(11);
                    string argument = rest.Substring(0, rest.Length - 1);
                    Match matchkey = Regex.Match(argument, @"(?<={).+?(?=})");
                    if (matchkey.Success)
                    {
                        using SKCEncryptClass encre = new SKCEncryptClass();
                        // Skips the key plus its two braces. For "{k1}hello", the text encrypted
                        // is "hello".
                        string lastResult = encre.Encrypt(argument.Substring(matchkey.Value.Length + 2), RSACodeClass.ConvertHex(matchkey.Value));
                        str = str.Replace(match.Value, lastResult);
                    }
                    match = Regex.Match(str, @"\{AESEncrypt(\{.+?\}.*?)\}");
                }
                match = Regex.Match(str, @"\{AESDecrypt(\{.+?\}.*?)\}");
                while (match.Success)
                {
                    string rest = match.Value.Substring(11);
                    string argument = rest.Substring(0, rest.Length - 1);
                    Match matchkey = Regex.Match(argument, @"(?<={).+?(?=})");
                    if (matchkey.Success)
                    {
                        using SKCEncryptClass encre = new SKCEncryptClass();
                        string lastResult = encre.Decrypt(argument.Substring(matchkey.Value.Length + 2), RSACodeClass.ConvertHex(matchkey.Value));
                        str = str.Replace(match.Value, lastResult);
                    }
                    match = Regex.Match(str, @"\{AESDecrypt(\{.+?\}.*?)\}");
                }
                match = Regex.Match(str, @"\{base64d(.+?)\}");
                while (match.Success)
                {
                    // Substring(9) skips "{base64d" and one separator, so "{base64d:YWJj}" decodes
                    // "YWJj". The bytes are read back with Encoding.Default. Invalid Base64 makes
                    // FromBase64String throw.
                    string rest = match.Value.Substring(9);
                    string argument = rest.Substring(0, rest.Length - 1);

                    byte[] buffer = Convert.FromBase64String(argument);
                    string lastResult = Encoding.Default.GetString(buffer);
                    str = str.Replace(match.Value, lastResult);
                    match = Regex.Match(str, @"\{base64d(.+?)\}");
                }
                match = Regex.Match(str, @"\{URLDecode(.+?)\}");
                while (match.Success)
                {
                    string rest = match.Value.Substring(10);
                    string argument = rest.Substring(0, rest.Length - 1);
                    // gb2312 is used unless the argument contains "(name)". That name selects the
                    // encoding and is removed from the text, so "{URLDecode(utf-8)a%20b}" decodes
                    // "a%20b" as UTF-8.
                    string enco = @"gb2312";
                    Match matchenco = Regex.Match(argument, @"(?<=\()(.+?)(?=\))");
                    if (matchenco.Success)
                    {
                        argument = argument.Replace("(" + matchenco.Value + ")", "");
                        enco = matchenco.Value;
                    }
                    string lastResult = System.Web.HttpUtility.UrlDecode(argument, Encoding.GetEncoding(enco));

                    str = str.Replace(match.Value, lastResult);
                    match = Regex.Match(str, @"\{URLDecode(.+?)\}");
                }
                match = Regex.Match(str, @"\{URLEncode(.+?)\}");
                while (match.Success)
                {
                    string rest = match.Value.Substring(10);
                    string argument = rest.Substring(0, rest.Length - 1);
                    string enco = @"gb2312";
                    Match matchenco = Regex.Match(argument, @"(?<=\()(.+?)(?=\))");
                    if (matchenco.Success)
                    {
                        argument = argument.Replace("(" + matchenco.Value + ")", "");
                        enco = matchenco.Value;
                    }

                    // HttpUtility.UrlEncode writes spaces as "+". With "{URLEncode(utf-8)a b}",
                    // the result is "a+b".
                    string lastResult = System.Web.HttpUtility.UrlEncode(argument, Encoding.GetEncoding(enco));

                    str = str.Replace(match.Value, lastResult);
                    match = Regex.Match(str, @"\{URLEncode(.+?)\}");
                }
                match = Regex.Match(str, @"\{M5(.+?)\}");
                while (match.Success)
                {
                    // Substring(4) skips "{M5" and one separator. The result is the same
                    // 32-character lowercase hex MD5 as the md5 placeholder.
                    string rest = match.Value.Substring(4);
                    string argument = rest.Substring(0, rest.Length - 1);
                    using System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] data = md5.ComputeHash(Encoding.Default.GetBytes(argument));
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < data.Length; i++)
                    {
                        sb.Append(data[i].ToString("x2"));
                    }
                    str = str.Replace(match.Value, sb.ToString());
                    match = Regex.Match(str, @"\{M5(.+?)\}");
                }

                match = Regex.Match(str, @"\{Now(.+?)\}");
                while (match.Success)
                {
                    // Skips "{Now" and one separator, then treats the rest as a DateTime format
                    // string. For example, "{Now:yyyyMMdd}" formats the current time with
                    // "yyyyMMdd".
                    string rest = match.Value.Substring(5);
                    string argument = rest.Substring(0, rest.Length - 1);
                    DateTime now = DateTime.Now;
                    str = str.Replace(match.Value, now.ToString(argument));
                    match = Regex.Match(str, @"\{Now(.+?)\}");
                }
                match = Regex.Match(str, @"\{Date(.+?)\}");
                while (match.Success)
                {
                    // The captured text is ignored, and the current short date is written. Bare
                    // "{Date}" is not matched because the group needs at least one character.
                    str = str.Replace(match.Value, DateTime.Now.ToString("d"));
                    match = Regex.Match(str, @"\{Date(.+?)\}");

                }

            }
            return str;
        }

        /// <summary>
        ///  dateTime转换为整型 
        /// </summary>
        /// <param name="time">int类型连续数字</param>
        /// <returns></returns>
        ///
        public static long ConvertDateTimeToInt(DateTime time)
        {

            // The epoch is converted to local time, so the difference for a local DateTime such as
            // DateTime.Now equals Unix time. Ticks are 100 ns, so dividing by 10000 gives the
            // 13-digit millisecond value.
            DateTime startTime = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), TimeZoneInfo.Local);
            return (time.Ticks - startTime.Ticks) / 10000;   //除10000调整为13位      
        }

        /// <summary>
        /// Matches runs of characters other than ASCII letters, digits and CJK ideographs
        /// U+4E00–U+9FA5.
        /// </summary>
        static Regex re1 = new Regex(@"[^0-9a-zA-Z\u4e00-\u9fa5]+");

        /// <summary>
        /// Encodes UTF-8 without a byte-order mark, whereas FormatStr's {base64} uses
        /// Encoding.Default.
        /// </summary>
        private static string ToBase64(string text)
        {
            UTF8Encoding encoding = new UTF8Encoding(false);
            var bytes = encoding.GetBytes(text);
            return Convert.ToBase64String(bytes);
        }
    }
}
