using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// A connection string builder control for one ADO.NET provider. The dialog imports every
    /// export of this contract through MEF, from this assembly and from the DLLs in the
    /// subfolders of Extensions, and picks the one whose ProviderName matches.
    /// </summary>
    public interface ICobolConnectionStringBuilderUI
    {
        /// <summary>
        /// Hands the control its dialog; the control then builds its provider's builder.
        /// </summary>
        void SetSite(ICobolConnectionStringBuilderUISite site);

        /// <summary>
        /// Gets or sets the connection string being built.
        /// </summary>
        string ConnectionString { get; set; }

        /// <summary>
        /// Opens a connection with the current string; a failure is thrown to the dialog.
        /// </summary>
        void TestConnection();

        /// <summary>
        /// Tells whether the dialog enables its Advanced button for this control.
        /// </summary>
        bool EnableAdvancedSettings();

        /// <summary>
        /// Lets the control commit pending edits before the dialog closes with OK.
        /// </summary>
        void OnApply();

        /// <summary>
        /// Gets the factory of the provider the string is built for.
        /// </summary>
        DbProviderFactory GetProviderFactory();

        /// <summary>
        /// Gets the help keyword of the control's topic.
        /// </summary>
        string HelpF1Keyword { get; }

        /// <summary>
        /// Shows the control's help topic; true when a topic was shown.
        /// </summary>
        bool OnHelp();

        /// <summary>
        /// Gets the control the dialog places in its builder panel.
        /// </summary>
        Control GetControl();
    }

    /// <summary>
    /// The dialog that hosts a connection string builder control.
    /// </summary>
    public interface ICobolConnectionStringBuilderUISite
    {
        /// <summary>
        /// Called by the control whenever its connection string changes.
        /// </summary>
        void NotifyConnectionStringChanged();

        /// <summary>
        /// Gets the DbProviderFactories row of the provider the string is built for.
        /// </summary>
        DataRow CurrentDataProvider { get; }

        /// <summary>
        /// Gets the title of the dialog, the caption of the control's messages.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Shows the help topic of the control's HelpF1Keyword; true when a topic was shown.
        /// </summary>
        bool DisplayHelpTopic();
    }

    /// <summary>
    /// The MEF metadata of an ICobolConnectionStringBuilderUI export, given by
    /// [ExportMetadata("ProviderName", "invariant name of the provider")].
    /// </summary>
    public interface ICobolConnectionStringBuilderUIMetadata
    {
        string ProviderName { get; }
    }
}
