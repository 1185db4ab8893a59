/*
 * Independent string helpers: numeric and character-class checks, an HTML preview of a DataTable,
 * filename cleaning, truncation, XPath string literals, \x escaping and unescaping, word masking,
 * HTML and UBB conversion, and insertion at a percentage position. The only shared state is the
 * Random behind RandomSequence.
 */
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace LRCJQ
{
    public class StrDeal
    {
        private static Random random = new Random();

        /// <summary>
        /// 判断字符串是否为整数
        /// </summary>
        /// <param name="value">原字符串</param>
        /// <returns></returns>
        public static bool IsNumeric(string value)
        {
            // Accepts an optional leading minus followed only by characters for which
            // char.IsNumber is true, which includes non-ASCII numerals. "-12" is true, while "-"
            // and "1.5" are false.
            if (value.Length == 0 || value == "-")
            {
                return false;
            }

            int i = 0;
            if (value[0] == '-')
            {
                i = 1;
            }

            for (; i < value.Length; i++)
            {
                if (!char.IsNumber(value[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Headers, cell values and the column names placed in class attributes are all
        /// HTML-encoded. A table with no rows returns "" even if it has columns.
        /// </summary>
        public static string ConvertPreviewHtml(DataTable tbl)
        {
            if (tbl.Rows.Count < 1)
            {
                return "";
            }

            StringBuilder result = new StringBuilder();
            result.Append("<table class=\"w-full text-xs text-left text-gray-500 dark:text-gray-400\" >");
            result.Append(
                "<thead class=\"text-xs text-gray-700 uppercase bg-gray-50 dark:bg-gray-700 dark:text-gray-400\"><tr>");
            for (var i = 0; i < tbl.Columns.Count; i++)
            {
                result.Append($"<th scope=\"col\" class=\"px-6 py-3 border\">{System.Web.HttpUtility.HtmlEncode(tbl.Columns[i].ColumnName)}</th>");
            }

            result.Append("</tr></thead>");
            result.Append("<tbody>");
            for (var i = 0; i < tbl.Rows.Count; i++)
            {
                result.Append("<tr class=\"border-t\">");
                for (var j = 0; j < tbl.Columns.Count; j++)
                {
                    result.Append($"<td class=\"px-6 py-3 {System.Web.HttpUtility.HtmlEncode(tbl.Columns[j].ColumnName)} border h-[47px]\">");
                    result.Append(System.Web.HttpUtility.HtmlEncode(tbl.Rows[i][tbl.Columns[j]].ToString()));
                    result.Append("</td>");
                }
                result.Append("</tr>");
            }
            result.Append("</tbody></table>");
            return result.ToString();
        }

        /// <summary>
        /// Returns true only for a non-empty string with no ASCII letter, digit, underscore or CJK
        /// ideograph in U+4E00–U+9FA5. So "--" is true, while "a-" and "" are false.
        /// </summary>
        public static bool CheckedField(string content)
        {
            if (content.Length == 0)
                return false;
            var number = content[0] - '0';
            if (number == 1 || number == 2 || number == 3 || number == 4 || number == 5 ||
                number == 6 || number == 7 || number == 8 || number == 9 || number == 0)
            {
                return false;
            }
            var smallLetter = content[0] - 'a';
            if (smallLetter is 1 or 2 or 3 or 4 or 5 or 6 or 7 or 8 or 9 or 10 or 11 or 12 or 13 or 14 or 15 or 16 or 17 or 18 or 19 or 20 or 21 or 22 or 23 or 24 or 25)
            {
                return false;
            }
            var bigLetter = content[0] - 'A';
            if (bigLetter is 1 or 2 or 3 or 4 or 5 or 6 or 7 or 8 or 9 or 10 or 11 or 12 or 13 or 14 or 15 or 16 or 17 or 18 or 19 or 20 or 21 or 22 or 23 or 24 or 25)
            {
                return false;
            }
            var specialSymbol = 0;
            foreach (var ch in content)
            {
                if ((ch >= '\u4e00' && ch <= '\u9fa5') || ch is >= 'A' and <= 'Z' or >= 'a' and <= 'z' || (ch >= '0' && ch <= '9') || ch == '_')
                {
                    ++specialSymbol;
                    break;
                }
            }
            return specialSymbol == 0;
        }

        /// <summary>
        /// Removes the nine characters \ / : * ? &lt; &gt; | and ". For example, "a/b:c?" becomes
        /// "abc".
        /// </summary>
        public static string ConvertFileName(string strFileName)
        {
            strFileName = strFileName.Replace(@"\", "");
            strFileName = strFileName.Replace("/", "");
            strFileName = strFileName.Replace(":", "");
            strFileName = strFileName.Replace("*", "");
            strFileName = strFileName.Replace("?", "");
            strFileName = strFileName.Replace("<", "");
            strFileName = strFileName.Replace(">", "");
            strFileName = strFileName.Replace("|", "");
            strFileName = strFileName.Replace(@"""", "");
            return strFileName;
        }
        /// <summary>
        /// 截取字符串(oldStr原字符串，maxLength最大长度，endWith需要省略的符号)
        /// </summary>
        /// <param name="oldStr"></param>
        /// <param name="maxLength"></param>
        /// <param name="endWith"></param>
        /// <returns></returns>
        public static string StringTruncat(string oldStr, int maxLength, string endWith = "..")
        {
            // The ending is added after maxLength characters, so the result can be longer than
            // maxLength: ("abcdef", 4) gives "abcd..". A negative maxLength makes Substring throw.
            if (oldStr == null)
                return null;

            int length = oldStr.Length;
            if (length > maxLength)
            {
                return oldStr.Substring(0, maxLength) + endWith;
            }
            return oldStr;
        }

        /// <summary>
        /// 对xpath的string值做包裹防止其内部有’符号而出现语法错误。
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string EncaseXpathString(string input)
        {
            //包含反斜杠
            if (input.Contains("\\") && !input.Contains("\""))
            {
                //返回双引号包括的字符串
                return "\"" + input + "\"";
            }
            else
            {
                //包含引号和双引号
                if (input.Contains("\'") && input.Contains("\""))
                {
                    //返回concat字符串
                    //先把双引号给包起来。
                    string[] arraySplit = input.Split(new[] { "\"" }, StringSplitOptions.None);
                    // For text holding both quote kinds, the input is split on double quotes and
                    // each double quote is put back on the piece before it. Each single quote is
                    // then emitted as a separate "'" argument. For example, a'b"c becomes
                    // concat('a', "'", 'b"','c').
                    for (int i = 0; i < arraySplit.Length; i++)
                    {
                        if (i != arraySplit.Length - 1)
                            arraySplit[i] += "\"";
                    }
                    //再把引号给包起来。                  
                    for (int i = 0; i < arraySplit.Length; i++)
                    {
                        if (arraySplit[i].Contains("\'"))
                        {
                            var arraySplit_Child = arraySplit[i].Split(new[] { "\'" }, StringSplitOptions.None);
                            arraySplit[i] = "\'" + String.Join("\', \"'\", \'", arraySplit_Child) + "\'";
                        }
                        else
                            arraySplit[i] = "\'" + arraySplit[i] + "\'";
                    }
                    var concatinput = String.Join(",", arraySplit);
                    return "concat(" + concatinput + ")";
                }
                else
                {
                    //不在双引号配对或者单引号配队的情况下。
                    if (input.Contains("\""))
                    {
                        return "\'" + input + "\'";
                    }
                    else
                        return "\"" + input + "\"";
                }
            }
        }

        /// <summary>
        /// The values are independent draws in [0, int.MaxValue), so duplicates can occur. A
        /// negative length makes the array allocation throw.
        /// </summary>
        public static int[] RandomSequence(int length)
        {
            int[] result = new int[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = random.Next();
            }
            return result;
        }

        /// <summary>
        /// Accepts only ASCII 0–9 (codes 48–57), with no sign. The empty string returns true.
        /// </summary>
        public static bool isInterger(string str)
        {
            for (int index = 0; index < str.Length; ++index)
            { 
                if (!(str[index] > 47 && str[index] < 58))
                { 
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts ASCII digits, ASCII letters and CJK ideographs U+4E00–U+9FA5. "_" is rejected,
        /// and the empty string returns true.
        /// </summary>
        public static bool isIntergerOrLetter(string content)
        {
            for (int index = 0; index < content.Length; ++index)
            {
                if (!(content[index] > 47 && content[index] < 58))
                {
                    if (!((content[index] >= '\u4e00' && content[index] <= '\u9fa5')
                        || ((content[index] >= '0' && content[index] <= '9') 
                        || (content[index] >= 'a' && content[index] <= 'z') 
                        || (content[index] >= 'A' && content[index] <= 'Z'))))
                    { 
                        return false;
                    }
                }
               
            }
            return true;
        }
        /// <summary>
        /// The C# escapes make the class exclude U+0000–U+0080. Each other UTF-16 unit becomes
        /// \xHH\xLL, high byte first, in uppercase hex; for example, U+4E2D becomes \x4E\x2D. Each
        /// surrogate half is escaped separately.
        /// </summary>
        public static string ToUnicodeString(string str)
        {
            return Regex.Replace(str, "[^\x00-\x80]", delegate (Match match)
            {
                byte[] bytes = Encoding.Unicode.GetBytes(match.Value);
                return "\\x" + BitConverter.ToString(new byte[]
                {
                    bytes[1],
                    bytes[0]
                }).Replace("-", "\\x");
            });
        }
        /// <summary>
        /// Every pair of \xHH sequences becomes one UTF-16 unit, first pair member as the high
        /// byte. This includes pairs that were written literally, so "\x00\x41" becomes "A".
        /// </summary>
        public static string FromUnicodeString(string str)
        {
            return Regex.Replace(str, @"\\x(?<1>[0-9A-Fa-f]{2})\\x(?<2>[0-9A-Fa-f]{2})", delegate (Match match)
            {
                int high = int.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
                int low = int.Parse(match.Groups[2].Value, NumberStyles.HexNumber);
                byte[] bytes = new byte[]
                {
                (byte)low,
                (byte)high
                };
                return Encoding.Unicode.GetString(bytes);
            });
        }
        /// <summary>
        /// Each entry is regex-escaped and every occurrence is replaced with "**" in list order. An
        /// empty entry matches between every character and scatters "**" throughout.
        /// </summary>
        public static string ReplaceWordLib(string text, string[] arrRows, int iMaxNum)
        {
                for (int i = 0; i < arrRows.Length; i++)
                {
                    string pattern = arrRows[i];
                    text = Regex.Replace(text, Regex.Escape(pattern), "**");
                }
            return text;
        }
        /// <summary>
        /// Converts b to strong to [b] and i to em to [i], drops attributes, maps u to [u] and
        /// strike or del to [s], then removes all other tags with their surrounding CRLFs. For
        /// example, "&lt;b class=x&gt;hi&lt;/b&gt;&lt;br/&gt;" becomes "[b]hi[/b]".
        /// </summary>
        public static string HtmlToUBB(string _Html)
        {
            if ((_Html == null) || (_Html == ""))
                return "";
            else
            {
                string str = _Html;

                UBBCode regObj = new UBBCode(@"<(\/?)b(\s[^>]*)?\/?>", @"<$1strong$2>");
                str = regObj.convert(str);
                regObj = new UBBCode(@"<(\/?)strong(\s[^>]*)?\/?>", @"[$1b]");
                str = regObj.convert(str);
                regObj = new UBBCode(@"<(\/?)i(\s[^>]*)?\/?>", @"<$1em$2>");
                str = regObj.convert(str);
                regObj = new UBBCode(@"<(\/?)em(\s[^>]*)?\/?>", @"[$1i]");
                str = regObj.convert(str);
                regObj = new UBBCode(@"<(\/?)u(\s[^>]*)?\/?>", @"[$1u]");
                str = regObj.convert(str);
                regObj = new UBBCode(@"<(\/?)strike(\s[^>]*)?\/?>", @"[$1s]");
                str = regObj.convert(str);
                regObj = new UBBCode(@"<(\/?)del(\s[^>]*)?\/?>", @"[$1s]");
                str = regObj.convert(str);
                regObj = new UBBCode(@"(\r\n)*<(\/?)((?![ibus]\b)[a-z]+)(\s[^>]*)?\/?>(\r\n)*", @"");
                str = regObj.convert(str);
                return str.Trim();

            }
        }
        /// <summary>
        /// Both literal backslash sequences and real line breaks become &lt;br/&gt;. CRLF is
        /// replaced before LF so each CRLF yields a single &lt;br/&gt;.
        /// </summary>
        public static string UBBToHtml(string sDetail)
        {
            sDetail = sDetail.Replace(@"\r\n", @"<br/>");
            sDetail = sDetail.Replace("\r\n", "<br/>");
            sDetail = sDetail.Replace(@"\n", @"<br/>");
            sDetail = sDetail.Replace("\n", "<br/>");
            sDetail = sDetail.Replace("[/i]", "</em>");
            sDetail = sDetail.Replace("[i]", "<em>");
            sDetail = sDetail.Replace("[/b]", "</strong>");
            sDetail = sDetail.Replace("[b]", "<strong>");
            sDetail = sDetail.Replace("[/u]", "</u>");
            sDetail = sDetail.Replace("[u]", "<u>");
            sDetail = sDetail.Replace("[/s]", "</del>");
            sDetail = sDetail.Replace("[s]", "<del>");
            return sDetail.Trim();
        }

        /// <summary>
        /// nIndex is a percentage of the trimmed length, optionally counted without tags, and
        /// Convert.ToInt32 rounds halves to even. For "&lt;p&gt;abcdefghij&lt;/p&gt;", "X", 50 and
        /// true: the length is 10 and the index 5. The tag at 0 adds 3, so X goes at 8, giving
        /// "&lt;p&gt;abcdeXfghij&lt;/p&gt;". A computed index of 1 or less prepends.
        /// </summary>
        public static string InsertStr(string strSource, string strInsert, int nIndex, bool bIsDisableHtmlIn)
        {

            Regex regEx = new Regex(@"<[^>]*>", RegexOptions.IgnoreCase);
            int nHtmlFlagLen = 0;
            string strOut = strSource.Trim();

            int nSourceLen = bIsDisableHtmlIn ? regEx.Replace(strOut, "").Length : strOut.Length;
            nIndex = Convert.ToInt32(nSourceLen * (nIndex * 0.01));

            if (nIndex <= 1)
            {
                return strInsert + strOut;
            }

            if (nSourceLen <= 1)
            {
                return strOut + strInsert;
            }

            Match match = regEx.Match(strOut);
            if (bIsDisableHtmlIn)
            {
                while (match.Success)
                {
                    if (match.Index <= nIndex + nHtmlFlagLen)
                    {
                        nHtmlFlagLen += match.Value.Length;
                    }
                    match = match.NextMatch();
                }
            }

            return strOut.Substring(0, nIndex + nHtmlFlagLen) + strInsert + strOut.Substring(nIndex + nHtmlFlagLen);
        }

    }
}
