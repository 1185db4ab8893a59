/*
 * Sends login credentials to the collector API through RestSharp and interprets the numeric status
 * in the JSON reply. Both overloads build their client from a DeepClone of HttpManager's
 * apiOptions. Both send an MD5 of the machine code, a fixed string and the password, plus the raw
 * machine code and the client version. The two-argument form returns only a bool. The platform
 * form returns "ok" or a message and, on status 1 or -22, saves the user name and password in
 * LoginResStaticWebData.
 */
using LRCJQ.Net;
using Newtonsoft.Json;
using RestSharp;

namespace LRCJQ
{
    public partial class LoginCls
    {
        /// <summary>
        /// 登录方法
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="sPwd"></param>
        /// <returns></returns>
        public async Task<bool> Login(string userName, string sPwd)
        {
            // Returns false when the reply has no content or carries one of the listed negative
            // statuses. Any other reply that deserializes returns true, including status codes not
            // listed.
            bool lastResult = false;
            var options = ObjectHelper.DeepClone<RestClientOptions>(HttpManager.Instance.apiOptions);
            using (var client = new RestClient(options))
            {
                var request = new RestRequest("collector/kaijia", Method.Post);
                // The hash input joins the machine code, the fixed string and the password in that
                // order. The same password therefore produces a different value on another
                // machine.
                string machineCode = MachineCode.GetMachineCode(), pwdmd5 = (machineCode + "YOUR_PASSWORD_SALT" + sPwd).MD5Encrypt();
                request.AddParameter("username", userName);
                request.AddParameter("password", pwdmd5);
                request.AddParameter("machinecode", machineCode);
                request.AddParameter("action", "login");
                request.AddParameter("version", HttpManager.Instance.Version);

                RestResponse response = await client.ExecuteAsync(request);
                ReturnModel _rModel = null!;
                // An empty Content, for example after a failed request, leaves _rModel null, so
                // neither branch below sets true.
                if (!string.IsNullOrEmpty(response.Content))
                {
                    _rModel = JsonConvert.DeserializeObject<ReturnModel>(response.Content)!;

                }

                if ((_rModel?.status == -99) ||
                    (_rModel?.status == -3) ||
                   (_rModel?.status == -9) ||
                   (_rModel?.status == -1) ||
                   (_rModel?.status == -17) ||
                   (_rModel?.status == -2))

                {
                    lastResult = false;
                }
                else if (_rModel != null)
                {
                    lastResult = true;
                }
            }
            return lastResult;
        }

        /// <summary>
        /// Status 1 or -22 returns "ok" and saves the credentials. -99 returns kefu_qq, or "-99" if
        /// that is null. -8 and -3 return notify. -9, -1 and -17 return notify or the status
        /// number. -2 or an empty reply returns the network message. A status matched by no branch
        /// returns the initial "ok" without saving credentials.
        /// </summary>
        public async Task<string> Login(string userName, string sPwd, string platform)
        {
            string lastResult = "ok";
            var options = ObjectHelper.DeepClone<RestClientOptions>(HttpManager.Instance.apiOptions);
            using (var client = new RestClient(options))
            {
                var request = new RestRequest("collector/kaijia", Method.Post);
                string machineCode = MachineCode.GetMachineCode(), pwdmd5 = (machineCode + "YOUR_PASSWORD_SALT" + sPwd).MD5Encrypt();
                request.AddParameter("username", userName);
                request.AddParameter("password", pwdmd5);
                request.AddParameter("platform", platform);
                request.AddParameter("machinecode", machineCode);
                request.AddParameter("action", "login");
                request.AddParameter("version", HttpManager.Instance.Version);

                RestResponse response = await client.ExecuteAsync(request);
                ReturnModel _rModel = null!;
                if (!string.IsNullOrEmpty(response.Content))
                {
                    _rModel = JsonConvert.DeserializeObject<ReturnModel>(response.Content)!;

                }

                if (_rModel?.status == 1 || _rModel?.status == -22)
                {
                    LoginResStaticWebData.Loginusername = userName;
                    LoginResStaticWebData.Loginpassword = sPwd;
                    lastResult = "ok";
                }
                else if (_rModel?.status == -99)
                {
                    lastResult = _rModel.kefu_qq?? "-99";
                }
                else if (_rModel?.status == -8 || _rModel?.status == -22)
                {
                    lastResult = _rModel.notify??"";
                }
                else if (_rModel?.status == -3)
                {
                    lastResult = _rModel.notify??"";
                }
                else if (_rModel?.status == -3 ||
                 (_rModel?.status == -9) ||
                   (_rModel?.status == -1) ||
                   (_rModel?.status == -17))
                {
                    lastResult = _rModel.notify ?? _rModel.status.ToString();
                }
                else if (_rModel?.status == -2)
                {
                    lastResult = Notify.NotifyMsg.Network;
                }
                else if(string.IsNullOrEmpty(response.Content))
                {
                    lastResult = Notify.NotifyMsg.Network;
                }
            }
            return lastResult;
        }
    }
}
