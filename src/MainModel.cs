/*
 * Lets page script pass a string to .NET: SaveWebData hands it to every OnSaveWebData subscriber.
 */
using CPF;
using System;
using CPF.Cef;
using CPF.Controls;
using System.Data.SQLite;
using System.Web;

namespace LRCJQ
{
    public class MainModel : CpfObject
    {
        public static event Action<string> OnSaveWebData;

        [JSFunction]
        public void SaveWebData(string str)
        {
            OnSaveWebData?.Invoke(str);
        }
    }

}
