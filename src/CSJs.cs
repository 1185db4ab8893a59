/*
 * Holds script text as static members of CSJs: seven string properties, a public CSPlayer field
 * and seven private jsText fields. Every property getter returns an empty string and every setter
 * has an empty body, so a value assigned to a property is never read back. The static constructor
 * sets each field to an empty string once, and the class is used through its static members alone.
 */
namespace LRCJQ
{
    public class CSJs
    {
        /// <summary>
        /// Assigning CSRecorder runs but stores nothing, so the next read still gives an empty
        /// string; the six properties below behave the same way.
        /// </summary>
        public static string CSRecorder
        {
            get
            {
                return "";
            }
            set
            {

            }
        }
        public static string ReadListXPathJs
        {
            get
            {
                return "";
            }
            set
            {

            }
        }
        public static string ReadXPathJs
        {
            get
            {
                return "";
            }
            set
            {

            }
        }
        public static string ReadXPathJs_NextLink
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        public static string AutoCreateRowXPath
        {
            get
            {
                return "";
            }
            set
            {

            }
        }
        public static string AutoCreateContentXPath
        {
            get
            {
                return "";
            }
            set
            {

            }
        }
        public static string AutoCreatePageXPath
        {
            get
            {
                return "";
            }
            set
            {

            }
        }

        /// <summary>
        /// This is a plain field, unlike the properties, so a value stored here is kept and seen by
        /// later readers.
        /// </summary>
        public static string CSPlayer;
        static string jsText1;
        static string jsText2;
        static string jsText3;
        static string jsText4;
        static string jsText5;
        static string jsText6;
        static string jsText7;
        public CSJs()
        {

        }
        /// <summary>
        /// Runs once, before CSJs is first used, so CSPlayer reads as an empty string rather than
        /// null from the start.
        /// </summary>
        static CSJs()
        {
            CSPlayer = "";
            jsText1 = "";
            jsText2 = "";
            jsText3 = "";
            jsText4 = "";
            jsText5 = "";
            jsText6 = "";
            jsText7 = "";
        }
    }
}
