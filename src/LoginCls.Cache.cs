using System.Net.NetworkInformation;
using LRCJQ.Models;
using Newtonsoft.Json;

namespace LRCJQ
{
    public partial class LoginCls
    {
        public static LoginCls Instance { get; } = new LoginCls();

        /// <summary>The last client version, kept here for the main window.</summary>
        public string LastVersion { get; set; }

        static string LoginCachePath => Path.Combine(Config.ConfigDir, "LoginCache.json");

        /// <summary>The remembered logins, newest first; the login window reads its check boxes from the first.</summary>
        public static Task<IEnumerable<SetModel>> GetLoginCache() => Task.FromResult(GetLocalHashSet());

        /// <summary>The remembered logins, each with the network address of the machine it was made on.</summary>
        public static IEnumerable<SetModel> GetLocalHashSet() => File.Exists(LoginCachePath)
            ? JsonConvert.DeserializeObject<List<SetModel>>(File.ReadAllText(LoginCachePath)) ?? new List<SetModel>()
            : new List<SetModel>();

        /// <summary>
        /// Remembers a login in place of an earlier one of the same user, stamped with the address of
        /// the first network interface, which the login window looks it up by.
        /// </summary>
        public static void SaveLoginCache(SetModel setModel)
        {
            setModel.LocalMac = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault()?.GetPhysicalAddress().ToString();
            var list = GetLocalHashSet().Where(t => t.Username != setModel.Username).Prepend(setModel).ToList();
            File.WriteAllText(LoginCachePath, JsonConvert.SerializeObject(list, Formatting.Indented));
        }
    }
}
