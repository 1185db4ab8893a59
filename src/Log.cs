/*
 * Writes info messages to the trace listeners under the "Info" category.
 */
namespace LRCJQ
{
    /// <summary>
    /// 运行日志
    /// </summary>
    public static class Log
    {
        public static void Info(string message) => System.Diagnostics.Trace.WriteLine(message, "Info");
    }
}
