namespace LRCJQ
{
    public partial class LoginCls
    {
        /// <summary>The main window once it is made (message boxes read its skin state).</summary>
        public MainWindow LocalMainWindow { get; set; }
    }
}
