/*
 * Small text helpers: one case-insensitive regex replacement step, a string extension giving a
 * 32-character MD5 through FormatClass, and wrappers over console and debug output.
 */
using System.Text.RegularExpressions;

namespace LRCJQ
{
    /// <summary>
    /// 正则替换（HTML与UBB互转的一步）
    /// </summary>
    public class UBBCode
    {
        private readonly Regex regex;
        private readonly string replacement;

        public UBBCode(string pattern, string replacement)
        {
            // Matching ignores case, so one pattern matches a tag whatever its letter case.
            regex = new Regex(pattern, RegexOptions.IgnoreCase);
            this.replacement = replacement;
        }

        /// <summary>
        /// Replaces every match in str; the replacement may use $1-style group references.
        /// </summary>
        public string convert(string str) => regex.Replace(str, replacement);
    }

    public static class StringExtensions
    {
        /// <summary>
        /// 32位小写MD5
        /// </summary>
        public static string MD5Encrypt(this string str) => FormatClass.GetMd5Hash(str, 32);
    }

    /// <summary>
    /// 不阻塞的提示信息
    /// </summary>
    public class MessageShow
    {
        public static void Show(string message) => Console.WriteLine(message);
    }

    public class debug
    {
        public static void PrintLine(object message) => System.Diagnostics.Debug.WriteLine(message);
    }
}
