/*
 * Application-level state holding one UserModel, created along with the AppModel.
 */
namespace LRCJQ
{
    public class AppModel
    {
        public UserModel userModel = new UserModel();
    }
}
