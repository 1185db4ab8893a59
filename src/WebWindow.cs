/*
 * Holds the state of a window that hosts an embedded Chromium browser and runs a task: browser and
 * input controls, task model and file paths, a data access object and parsing patterns. StartRun
 * refuses to begin until initialisation is flagged, and uses the isRun flag so only one run starts
 * until StopRun clears it. Closing the window disposes the browser.
 */
using CPF.Controls;
using System;
using System.Collections.Generic;
using CPF;
using CPF.Drawing;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Web;
using HtmlAgilityPack;
using RestSharp;
using Newtonsoft.Json;
using System.IO.Compression;

namespace LRCJQ
{
    public partial class WebWindow : Window
    {
        bool init;
        bool isInit;
        public WebBrowserEx webBrowser1;
        private TextBoxSingle txturl;
        private RunTaskControl runTaskControl;
        TaskModel taskModel;
        string taskModelPath;
        string dataFlowFile;
        public SqliteDal sdal;
        bool zdyResult;
        Dictionary<string, object> dicObject = new Dictionary<string, object>();
        bool loadFinished;
        int loadFinished_i;
        /// <summary>
        /// Chromium command-line switches that disable proxy use for the embedded browser.
        /// </summary>
        string[] chromiumArgs = new string[] { "--no-proxy-server", "--proxy-bypass-list=127.0.0.1", "--proxy-server=\"direct://\"", "--proxy-bypass-list=*" };

        System.Text.RegularExpressions.Regex regex_InputData = new System.Text.RegularExpressions.Regex(@"(由数组项目(0|[1-9][0-9]*)转换得到)|(唯一词后第[1-9][0-9]*个)|(从后数第[1-9][0-9]*个)|(在文本的草稿区中搜索某文本的首次出现位置)");
        /// <summary>
        /// Matches a brace-wrapped single digit or a nonzero integer, optionally negative: "{0}",
        /// "{3}" and "{-12}" match, while "{-0}" and "{007}" do not.
        /// </summary>
        System.Text.RegularExpressions.Regex regexPost = new System.Text.RegularExpressions.Regex(@"\{-?[1-9][0-9]*}|\{[0-9]}");

        bool isRun { get; set; }

        protected override void OnClosing(ClosingEventArgs e)
        {
            // Errors from the base handler or from disposing the browser are swallowed, so closing
            // is not interrupted.
            try {
                base.OnClosing(e);
                webBrowser1.Dispose();
            }
            catch {}
        }

        bool IsUseScale()
        {
            return webBrowser1.UseScale;
        }

        public void StartRun()
        {
            try
            {
                if (!isInit)
                {
                    Program.ShowMessage("程序未初始化完成，请稍后再启动任务");
                    return;
                }

                // While isRun is set, repeated calls do nothing. Because StartRunAsync is not
                // awaited, this catch only sees exceptions thrown before it first yields.
                if (!isRun)
                {
                    isRun = true;
                    StartRunAsync();
                }
            }
            catch (Exception err) {
                Program.ShowMessage($"启动任务，出现错误：{err.Message}");
            }
        }

        //停止任务
        public void StopRun()
        {
            // Only clears the flag; nothing here cancels work already started, and a later
            // StartRun may start again.
            isRun = false;
        }
    }
}
