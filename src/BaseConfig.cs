namespace Obsalin
{
    /// <summary>
    /// Current is one shared instance per T and starts with that type's defaults. Replacing it
    /// changes only what is read after the swap.
    /// </summary>
    public class BaseConfig<T> where T : new()
    {
        public static T Current { get; set; } = new T();
    }

    /// <summary>
    /// The tool window's texts.
    /// </summary>
    public class CT : BaseConfig<CT>
    {
        /// <summary>
        /// BtnProses takes this text once, when the tool window is built, so a later change to
        /// Current does not reach that button.
        /// </summary>
        public string Start { get; set; } = "Start";
        public string Stop { get; set; } = "Stop";
        public string GetDetail { get; set; } = "Get detail";
        public string DetailDataNotFound { get; set; } = "Detail data not found";
        public string LinkToUserNotFound { get; set; } = "Link to user not found";
        public string DuplicateData { get; set; } = "Duplicate data";
        public string Completed { get; set; } = "Completed";
    }
}
