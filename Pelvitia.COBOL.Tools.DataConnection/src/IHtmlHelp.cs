namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// The product's help, shown by keyword. The configuration program owns it and its dialogs,
    /// the connection string dialogs included, reach it through their owner.
    /// </summary>
    public interface IHtmlHelp
    {
        /// <summary>
        /// Gets whether the help file is installed.
        /// </summary>
        bool IsInstalled { get; }

        /// <summary>
        /// Shows the topic of an F1 keyword.
        /// </summary>
        void DisplayTopicFromF1Keyword(string keyword);

        /// <summary>
        /// Shows the topic of an F1 keyword; the second argument is not used.
        /// </summary>
        [System.Obsolete("Use DisplayTopicFromF1Keyword(string).")]
        void DisplayTopicFromF1Keyword(string keyword, bool unused);

        /// <summary>
        /// Shows the index of the help.
        /// </summary>
        void ShowIndex();

        /// <summary>
        /// Shows the search page of the help.
        /// </summary>
        void ShowSearch();
    }

    /// <summary>
    /// A window that owns the help; a dialog asks its owner for it.
    /// </summary>
    public interface IHtmlHelpOwner
    {
        IHtmlHelp GetHelp();
    }
}
