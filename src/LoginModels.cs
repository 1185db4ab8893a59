using System.Reflection;

namespace LRCJQ
{
    /// <summary>The sign-in server's answer.</summary>
    public class ReturnModel
    {
        public int status { get; set; }
        /// <summary>Support contact, sent with status -99.</summary>
        public string kefu_qq { get; set; }
        /// <summary>The server's notice, sent with a refusal.</summary>
        public string notify { get; set; }
    }

    /// <summary>The credentials of the session signed in.</summary>
    public static class LoginResStaticWebData
    {
        public static string Loginusername;
        public static string Loginpassword;
    }

    public static class Notify
    {
        public static class NotifyMsg
        {
            public const string Network = "网络连接失败，请检查网络后重试";
        }
    }

    public static class ObjectHelper
    {
        /// <summary>A new T holding each public settable property of the source, so that changing the copy leaves the source as it was.</summary>
        public static T DeepClone<T>(T source) where T : new()
        {
            var copy = new T();
            foreach (var p in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    p.SetValue(copy, p.GetValue(source));
            return copy;
        }
    }

    public enum AnimationType { Rotate }

    /// <summary>The busy overlay of the login window: started before the login request, hidden after a failed one.</summary>
    public class LoadingAllert
    {
        public static LoadingAllert Default { get; } = new LoadingAllert();

        public AnimationType Animation { get; private set; }

        /// <summary>How much the window behind is blurred.</summary>
        public float Blur { get; set; }

        public bool IsShown { get; private set; }

        public LoadingAllert SetAnimation(AnimationType animation)
        {
            Animation = animation;
            return this;
        }

        public void Start() => IsShown = true;

        public static void Hide() => Default.IsShown = false;
    }
}

namespace LRCJQ.Models
{
    /// <summary>A remembered login: the two check boxes ("True"/"False"), the credentials and the machine's network address.</summary>
    public class SetModel
    {
        public string Id { get; set; }
        public string AutomaticLogin { get; set; }
        public string RememberPassword { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string LocalMac { get; set; }
    }
}
