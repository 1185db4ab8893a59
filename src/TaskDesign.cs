using CPF;

namespace LRCJQ
{
    /// <summary>
    /// The task designer an element sits in, with the task data and the page file it designs. The
    /// program has one designer; its page file has no name until one is given.
    /// </summary>
    public class TaskDesign
    {
        static readonly TaskDesign designer = new TaskDesign();
        public DesignData TaskData { get; } = new DesignData();

        public static TaskDesign QueryWindow(UIElement element) => designer;

        public class DesignData
        {
            public PageFile taskPage { get; set; } = new PageFile();
        }

        public class PageFile
        {
            public string FileName { get; set; } = "";
        }
    }
}
