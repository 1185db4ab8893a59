/*
 * Persists task, export and client settings as JSON with Newtonsoft.Json. SaveTaskModel merges the
 * serialized task into the JSON already at the path through ResetJson, so top-level keys unknown
 * to TaskModel survive a save. GetTaskModel reads the file back and records its path. GetTaskPath
 * creates the dataBase folders under the current directory and builds the group folder and the
 * file path. Export and app settings are written and read as whole files under Config.ConfigDir.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using static System.Net.WebRequestMethods;

namespace LRCJQ
{
    public class JsonDealCls
    {
        /// <summary>
        /// 截取json
        /// </summary>
        /// <param name="strJson"></param>
        /// <returns></returns>
        public static JObject GetJsonObject(string strJson)
        {
            // Unwraps one pair of outer square brackets, so "[{...}]" parses as its single object.
            // A two-element array becomes "{..},{..}", which JObject.Parse rejects. An empty
            // string throws at strJson[0].
            strJson = strJson.Trim();
            if (strJson[0] == '[' && strJson[^1] == ']')
                strJson = strJson.Substring(1, strJson.Length - 2);

            return JObject.Parse(strJson);
        }

        /// <summary>
        /// json转类型
        /// </summary>
        /// <param name="strJson"></param>
        /// <param name="strErr"></param>
        /// <returns></returns>
        public static JObject JsonToObject(string strJson, out string strErr)
        {
            // Any exception, including one from a parse error or null input, is turned into an
            // empty JObject with the message in strErr. On success strErr is "".
            try
            {
                strErr = "";
                return GetJsonObject(strJson);
            }
            catch (Exception ex)
            {
                strErr = ex.Message;

                return new JObject();

            }

        }

        /// <summary>
        /// 任务保存
        /// </summary>
        /// <param name="taskModel"></param>
        /// <param name="taskPath"></param>
        public static void SaveTaskModel(TaskModel taskModel, string taskPath)
        {
            // An empty path returns without writing anything.
            if (string.IsNullOrEmpty(taskPath))
            {
                return;
            }
            var newJson = JsonConvert.SerializeObject(taskModel);
            // Only the last escaped CRLF in the serialized JSON is double-escaped. After a reload,
            // that one value holds the literal characters \r\n instead of a line break.
            newJson = ReplaceLastOccurrence(newJson, @"\r\n", @"\\r\\n");
            string resJson;
            // OpenOrCreate creates an empty file on the first save, which is then treated as "{}".
            // The reader is closed before the StreamWriter below truncates and rewrites the same
            // path.
            using (var sr = new StreamReader(new FileStream(taskPath, FileMode.OpenOrCreate)))
            {
                var tJson = sr.ReadToEnd();
                if (tJson.Trim() == "") tJson = "{}";
                resJson = ResetJson(tJson, newJson);
            }
            using var sw = new StreamWriter(taskPath, false);
            sw.Write(resJson);
            sw.Flush();
        }
        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="taskPath"></param>
        /// <returns></returns>
        public static TaskModel GetTaskModel(string taskPath)
        {
            // An empty path gives a fresh TaskModel.New(), and so does a file that deserializes to
            // null. A missing file makes the StreamReader throw.
            if (string.IsNullOrEmpty(taskPath))
            {
                return TaskModel.New();
            }

            using var sr = new StreamReader(taskPath);
            var c = sr.ReadToEnd();
            var taskModel = JsonConvert.DeserializeObject<TaskModel>(c);
            if (taskModel != null)
            {
                taskModel.TaskFilePath = taskPath;
                return taskModel;

            }
            return TaskModel.New();
        }
        /// <summary>
        /// 获取任务路径
        /// </summary>
        /// <param name="strGroupName"></param>
        /// <param name="strTaskName"></param>
        /// <param name="isAutoTaskName"></param>
        /// <returns></returns>
        public static Tuple<string, string> GetTaskPath(string strGroupName, string strTaskName, bool isAutoTaskName)
        {
            // For example, group "" with task "t1" and isAutoTaskName false gives dataBase/Task/t1
            // and dataBase/Task/t1/t1.json. With isAutoTaskName true, the file name is a new GUID
            // on each call.
            var AddTask_path = Path.Combine(Environment.CurrentDirectory, "dataBase", "Task");
            var AddData_path = Path.Combine(Environment.CurrentDirectory, "dataBase", "Data");
            var AddExcel_Path = Path.Combine(Environment.CurrentDirectory, "dataBase", "Excel");

            if (!Directory.Exists(AddTask_path))
            {
                Directory.CreateDirectory(AddTask_path);
            }
            if (!Directory.Exists(AddData_path))
            {
                Directory.CreateDirectory(AddData_path);
            }
            if (!Directory.Exists(AddExcel_Path))
            {
                Directory.CreateDirectory(AddExcel_Path);
            }

            if (string.IsNullOrEmpty(strGroupName))
                strGroupName = strTaskName;
            // Placeholders in the group name, such as {time}, are evaluated, so the folder name
            // can differ between calls.
            strGroupName = FormatClass.FormatStr(strGroupName);

            var groupPath = Path.Combine(AddTask_path, strGroupName);
            Directory.CreateDirectory(groupPath);

            var taskPath = Path.Combine(groupPath, isAutoTaskName ? $"{Guid.NewGuid()}.json" : $"{strTaskName}.json");
            return new(groupPath, taskPath);
        }

        /// <summary>
        /// 获取速采设置
        /// </summary>
        public static ExportModel GetExportModels()
        {
            // A missing file yields a default ExportModel rather than null.
            var path = Path.Combine(Config.ConfigDir, "ExportModels.json");
            return System.IO.File.Exists(path) ? JsonConvert.DeserializeObject<ExportModel>(System.IO.File.ReadAllText(path)) : new ExportModel();
        }

        public static void SaveExportModels(ExportModel exportModel)
        {
            System.IO.File.WriteAllText(Path.Combine(Config.ConfigDir, "ExportModels.json"), JsonConvert.SerializeObject(exportModel));
        }

        /// <summary>
        /// 获取客户端设置
        /// </summary>
        /// <returns></returns>
        public static AppModel GetAppModel()
        {
            // A missing file yields a default AppModel.
            var path = Path.Combine(Config.ConfigDir, "AppModel.json");
            return System.IO.File.Exists(path) ? JsonConvert.DeserializeObject<AppModel>(System.IO.File.ReadAllText(path)) : new AppModel();
        }

        public static void SaveAppModel(AppModel appModel)
        {
            System.IO.File.WriteAllText(Path.Combine(Config.ConfigDir, "AppModel.json"), JsonConvert.SerializeObject(appModel));
        }



        /// <summary>
        /// 替换json
        /// </summary>
        /// <param name="originJson"></param>
        /// <param name="newContent"></param>
        /// <returns></returns>
        static string ResetJson(string originJson, string newContent)
        {
            // This is a shallow merge: each top-level property of the new object replaces the old
            // one whole, and nested objects are not merged. Keys found only in the old file are
            // kept. Afterwards every JSON null anywhere becomes "". Errors are rethrown to
            // SaveTaskModel.
            var strOutJson = "";
            try
            {
                JObject newobj = GetJsonObject(newContent);

                JObject oldobj = GetJsonObject(originJson);
                foreach (var jToken in newobj)
                {
                    oldobj[jToken.Key!] = jToken.Value;
                }
                foreach (var v in oldobj.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.Null).ToList())
                    v.Value = "";
                strOutJson = JsonConvert.SerializeObject(oldobj);

            }
            catch (Exception ex)
            {
                var lastex = ex.ToString();
                throw;
            }
            return strOutJson;
        }



        /// <summary>
        /// For example, ("a-b-c", "-", "+") returns "a-b+c". When Find is absent, Source comes back
        /// unchanged.
        /// </summary>
        static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int place = Source.LastIndexOf(Find);

            if (place == -1)
                return Source;

            return Source.Remove(place, Find.Length).Insert(place, Replace);
        }
    }
}
