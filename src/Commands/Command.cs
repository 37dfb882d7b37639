using Unity_Common_Lib;

namespace Unity.Commands
{
    /// <summary>
    /// A command that can be typed in the main window or sent by the central server. Each
    /// subclass sets its fields in its constructor, and CommandManager registers one instance.
    /// </summary>
    public abstract class Command
    {
        protected string name;
        protected string keyword;
        protected string description;
        protected string tooltip;

        public string Name { get { return name; } }
        public string Keyword { get { return keyword; } }
        public string Description { get { return description; } }
        public string Tooltip { get { return tooltip; } }

        public abstract LOG_TYPE Execute(string[] args, out string result, string ext);
    }
}
