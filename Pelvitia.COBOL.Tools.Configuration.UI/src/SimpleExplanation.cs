using System.Drawing;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    /// <summary>
    /// The panel under the grid that explains the key of the current row.
    /// </summary>
    internal class SimpleExplanation : UserControl
    {
        private readonly Label keywordLabel = new Label();
        private readonly TextBox explanationTextBox = new TextBox();
        private string keyword;

        public SimpleExplanation()
        {
            keywordLabel.Dock = DockStyle.Top;
            keywordLabel.Height = 20;
            keywordLabel.Font = new Font(Font, FontStyle.Bold);
            explanationTextBox.Dock = DockStyle.Fill;
            explanationTextBox.Multiline = true;
            explanationTextBox.ReadOnly = true;
            explanationTextBox.BorderStyle = BorderStyle.None;
            explanationTextBox.BackColor = SystemColors.Window;
            explanationTextBox.ScrollBars = ScrollBars.Vertical;
            BackColor = SystemColors.Window;
            Controls.Add(explanationTextBox);
            Controls.Add(keywordLabel);
        }

        /// <summary>
        /// Gets or sets whether the keyword is a runtime environment variable rather than a key
        /// of the SQL settings. Set it before the keyword.
        /// </summary>
        public bool IsEnvironmentSettings { get; set; }

        /// <summary>
        /// Gets or sets the key explained.
        /// </summary>
        public string Keyword
        {
            get
            {
                return keyword;
            }
            set
            {
                keyword = value;
                keywordLabel.Text = value;
                explanationTextBox.Text = Explanation.GetString(value, IsEnvironmentSettings) ?? string.Empty;
            }
        }

        /// <summary>
        /// Shows no key.
        /// </summary>
        public void Clear()
        {
            keyword = null;
            keywordLabel.Text = string.Empty;
            explanationTextBox.Text = string.Empty;
        }
    }
}
