using System;
using System.IO;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// The product's help: the help file in the application folder, shown through Windows Forms'
    /// Help (the HTML Help viewer on Windows). Its windows close with the program.
    /// </summary>
    internal static class HtmlHelp
    {
        /// <summary>
        /// Gets the help of a window. The help collection and filter name the same documents in
        /// the product's help viewer; this help shows them from the help file.
        /// </summary>
        public static IHtmlHelp GetHelp(Control owner, string collection, string filter, string file)
        {
            return new HelpFile(owner, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
        }

        /// <summary>
        /// Closes the help windows; those Help opened close with the program.
        /// </summary>
        public static void CloseHelp()
        {
        }

        private sealed class HelpFile : IHtmlHelp
        {
            private readonly Control owner;
            private readonly string path;

            public HelpFile(Control owner, string path)
            {
                this.owner = owner;
                this.path = path;
            }

            public bool IsInstalled
            {
                get { return File.Exists(path); }
            }

            // The owner has already told the user when the file is missing, so nothing is shown
            // then.
            public void DisplayTopicFromF1Keyword(string keyword)
            {
                if (IsInstalled)
                {
                    Help.ShowHelp(owner, path, HelpNavigator.KeywordIndex, keyword);
                }
            }

            public void DisplayTopicFromF1Keyword(string keyword, bool unused)
            {
                DisplayTopicFromF1Keyword(keyword);
            }

            public void ShowIndex()
            {
                if (IsInstalled)
                {
                    Help.ShowHelpIndex(owner, path);
                }
            }

            public void ShowSearch()
            {
                if (IsInstalled)
                {
                    Help.ShowHelp(owner, path, HelpNavigator.Find, string.Empty);
                }
            }
        }
    }
}
