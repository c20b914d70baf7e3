/*
 * Moves settings between the form's grid tables, the loaded .NET configuration object and files on
 * disk. It imports one section of a profile file into the environment table, exports entry and SQL
 * settings as profile files, opens and saves the config file, and writes edited tables back into
 * configuration sections. Edits flow in a fixed order: from the grid into DataTables (CommitCell),
 * from the tables into configuration collections (UpdateConfig), then to disk (SaveConfigFile), so
 * every save and export path runs the first two steps before writing. Tree node fields such as
 * sqlSettingsNode also act as presence flags: a null node means its section is absent, and
 * UpdateConfig skips it. Remove and rename operations keep tables, tree nodes and cross-references
 * (@SQL_SERVER, option keys in server tables) consistent before pushing them into the config
 * object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Pelvitia.COBOL.Configuration;
using Pelvitia.COBOL.Tools.Configuration;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;
using System.ComponentModel;
using System.Data.Odbc;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	partial class MainForm
	{

		//============================================================================================
		private void Import(String importFileName)
		{
			// Imports one section of a profile file into the environment table. A file with
			// several sections lets the user pick one. A single section is taken as it is, and a
			// file with no sections does nothing. Keys already in the table but absent from the
			// file are kept.
			string section = null;
			PrivateProfile prof = null;
			try
			{
				prof = new Pelvitia.COBOL.Tools.Configuration.PrivateProfile(false, false);
				prof.Open(importFileName);
			}
			catch (Exception ex)
			{
				string message = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotImportMessage, importFileName) + "\n"
					+ Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
				MessageBox.Show(this, message, Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Section names ending in ".ENTRY", compared in upper case, are left out of the list.
			// The "$$$Default$$$" section is listed under the localized default-section name and
			// placed first.
			if (prof.Count > 1)
			{
				SelectDialog dlg = new SelectDialog();
				foreach (string entry in prof.Keys)
				{
					if (entry == "$$$Default$$$")
					{
						dlg.Insert(0, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.defaultSection);
					}
					else if (!entry.ToUpper().EndsWith(".ENTRY"))
					{
						dlg.Add(entry);
					}
				}
				// The wait cursor is reset before the modal dialog and set again before the merge.
				ResetWaitCursor();
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					section = dlg.SelectedSection;
					// The chosen display name is mapped back to the "$$$Default$$$" key so the
					// profile can be indexed with it.
					if (section == Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.defaultSection)
					{
						section = "$$$Default$$$";
					}
				}
				else
				{
					return;
				}
			}
			else if (prof.Count == 1)
			{
				section = prof.Sections[0];
			}
			else
			{
				return;
			}

			SetWaitCursor();

			// Rows.Find searches by the table's primary key, the setting key. For example,
			// importing PATH=x when a PATH row exists changes only that row's Value; an unknown
			// key adds a row.
			DataTable envTable = GetTable(environmentSettingsNode.FullPath);
			foreach (string key in prof[section])
			{
				DataRow row = envTable.Rows.Find(key);
				if (row != null)
				{
					row["Value"] = prof[section][key];
				}
				else
				{
					envTable.Rows.Add(key, prof[section][key]);
				}
			}
			// Selecting the environment node shows the merged table.
			treeView1.SelectedNode = environmentSettingsNode;
			// Entry and ODBC information are appended only when their nodes do not exist yet, so
			// an import never replaces settings that are already loaded.
			if (entrySettingsNode == null)
			{
				AppendEntry(envTable, importFileName, prof, section);
			}
			if (sqlSettingsNode == null)
			{
				AppendOdbcInf(envTable, importFileName);
			}
			// UpdateConfig runs after the merge so the config object holds the imported values.
			SetDirty(true);
			UpdateConfig();
		}

		//============================================================================================
		private void ImportEntry()
		{
			// Cancelling the dialog changes nothing. SetDirty(true) is called only when
			// AddNewEntryInfoFromEntryFile reports success.
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.entFileFilter + "|" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.allFileFilter;
			if (openFileDlg.ShowDialog(this) == DialogResult.OK)
			{
				if (AddNewEntryInfoFromEntryFile(openFileDlg.FileName))
				{
					SetDirty(true);
				}
			}
		}

		//============================================================================================
		private void ImportOdbc()
		{
			// Works like ImportEntry, but for ODBC information files read by
			// AddNewSqlInfoFromOdbcInfFile.
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.infFileFilter + "|" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.allFileFilter;
			if (openFileDlg.ShowDialog(this) == DialogResult.OK)
			{
				if (AddNewSqlInfoFromOdbcInfFile(openFileDlg.FileName))
				{
					SetDirty(true);
				}
			}
		}

		//============================================================================================
		private void ExportEntry()
		{
			// The filter lists entry files first and all files second. The return value of the
			// export is not used here.
			SaveFileDialog saveFileDlg = new SaveFileDialog();
			saveFileDlg.Filter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.entFileFilter + "|" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.allFileFilter;
			if (saveFileDlg.ShowDialog(this) == DialogResult.OK)
			{
				ExportEntryInfoToEntryFile(saveFileDlg.FileName);
			}
		}

		//============================================================================================
		private void ExportOdbc()
		{
			// Works like ExportEntry, but uses the information-file filter and the SQL export.
			SaveFileDialog saveFileDlg = new SaveFileDialog();
			saveFileDlg.Filter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.infFileFilter + "|" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.allFileFilter;
			if (saveFileDlg.ShowDialog(this) == DialogResult.OK)
			{
				ExportSqlInfoToOdbcInfFile(saveFileDlg.FileName);
			}
		}

		//============================================================================================
		private bool ExportEntryInfoToEntryFile(string fileName)
		{
			// The file is written as AddNewEntryInfoFromEntryFile reads it: an ENTRY section of
			// key=value lines, in the encoding PrivateProfile reads by default.
			return WriteProfile(fileName, delegate(StreamWriter writer)
			{
				// One key=value line is written per entry, in the collection's key order. An empty
				// collection gives a file holding only the section header.
				writer.WriteLine("[ENTRY]");
				EntryKeyValueElementCollection entries = PelvitiaCobol.Runtime.EntrySettings.Entries;
				foreach (string key in entries.AllKeys)
				{
					writer.WriteLine(key + "=" + entries[key].Value);
				}
			});
		}

		//============================================================================================
		private bool ExportSqlInfoToOdbcInfFile(string fileName)
		{
			// The file is written as AddNewSqlInfoFromOdbcInfFile reads it. SERVER LIST names the
			// server sections, so the option sections after them are not read as servers.
			return WriteProfile(fileName, delegate(StreamWriter writer)
			{
				// Server names are written with empty values. The same collection is then walked a
				// second time to write one section per server holding its information.
				SqlSettingsSectionGroup sqlSettings = PelvitiaCobol.Runtime.SqlSettings;
				writer.WriteLine("[SERVER LIST]");
				foreach (SqlServerElement server in sqlSettings.ServerList.Servers)
				{
					writer.WriteLine(server.Name + "=");
				}
				foreach (SqlServerElement server in sqlSettings.ServerList.Servers)
				{
					WriteProfileSection(writer, server.Name, server.Informations);
				}
				WriteProfileSection(writer, "SQL_DEFAULT_INF", sqlSettings.SqlDefaultInf.Informations);
				WriteProfileSection(writer, "CONNECTION_SCOPE", sqlSettings.ConnectionScope.Informations);
				// CONNECTION_POOLING is written only when it has entries. SQL_DEFAULT_INF and
				// CONNECTION_SCOPE are written even when empty, as bare headers.
				if (sqlSettings.ConnectionPooling.Informations.Count > 0)
				{
					WriteProfileSection(writer, "CONNECTION_POOLING", sqlSettings.ConnectionPooling.Informations);
				}
				foreach (SqlOptionElement option in sqlSettings.SqlOptionInf.Options)
				{
					WriteProfileSection(writer, option.Name, option.Informations);
				}
			});
		}

		//============================================================================================
		private bool WriteProfile(string fileName, Action<StreamWriter> write)
		{
			// The grid's pending edit and the tables reach the config object first, as a save does.
			SetWaitCursor();
			CommitCell();
			UpdateConfig();
			try
			{
				// The file is created or truncated, since append is false. The using block
				// disposes the writer even when the callback throws. Any failure shows the
				// cannot-save message and returns false; success returns true.
				using (StreamWriter writer = new StreamWriter(fileName, false, System.Text.Encoding.Default))
				{
					write(writer);
				}
			}
			catch (Exception ex)
			{
				ResetWaitCursor();
				string message = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotSaveMessage, fileName) + "\n" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
				MessageBox.Show(this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			ResetWaitCursor();
			return true;
		}

		//============================================================================================
		private static void WriteProfileSection(StreamWriter writer, string section, KeyValueConfigurationCollection collection)
		{
			// Writes one "[section]" header followed by the collection's key=value lines. Nothing
			// separates this section from the next.
			writer.WriteLine("[" + section + "]");
			foreach (string key in collection.AllKeys)
			{
				writer.WriteLine(key + "=" + collection[key].Value);
			}
		}

		//============================================================================================
		private void OpenConfigFile(string inputFileName, bool closeIfFail)
		{
			// The three-argument form resets the cursor itself before showing an error, and this
			// wrapper resets it again afterwards.
			SetWaitCursor();
			OpenConfigFile(inputFileName, closeIfFail, false);
			ResetWaitCursor();
		}

		//============================================================================================
		private void OpenConfigFile(string inputFileName, bool closeIfFail, bool reopen)
		{
			// Init runs before the open is attempted, so it runs even when the open then fails.
			Init();

			try
			{
				// ConfigurationUserLevel.None reads the mapped file as an application
				// configuration, with no user-level files merged in.
				var map = new ExeConfigurationFileMap();
				map.ExeConfigFilename = Path.GetFullPath(inputFileName);
				config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
			}
			catch (Exception ex)
			{
				ResetWaitCursor();
				string message = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotOpenMessage, inputFileName);
				message += "\n" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
				MessageBox.Show(this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// With closeIfFail set, the form closes after the error message; otherwise the
				// form stays open.
				if (closeIfFail)
				{
					Close();
				}
				return;
			}

			// The full path: a relative name resolves against the starting directory, which
			// /Workdir: changes afterwards.
			configFileName = Path.GetFullPath(inputFileName);
			// The update time is stored in UTC at the moment of opening; an in-place save sets it
			// again.
			configLastUpdateTime = DateTime.UtcNow;

			// With reopen set, as after saving under a new name, only config and the file name
			// change. The tree, tables and view built earlier stay, because they already hold the
			// saved data.
			if (!reopen)
			{
				Setup(false);
				CommitDataSet();
				FirstView();
			}
		}

		//============================================================================================
		private bool Confirm()
		{
			// Asks about unsaved changes and returns true when the caller should stop: the user
			// pressed Cancel, cancelled the Save As dialog, or the save threw. It returns false
			// when nothing was dirty, the user chose No, or the save succeeded.
			bool waitCanceled = false;
			if (dirty)
			{
				Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults result = Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.SaveOK;

				string message = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.confirmMessage, configFileName == null ? Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.untitled : configFileName);
				DialogResult dlgResult = MessageBox.Show(this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				// The answer becomes a QuerySaveResults value first. Yes on a document never
				// saved, where configFileName is null, becomes ForceSaveAs so that there is a path
				// to write to.
				switch (dlgResult)
				{
				case DialogResult.Yes:
					if (configFileName == null)
					{
						result = Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.ForceSaveAs;
					}
					break;
				case DialogResult.No:
					result = Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.Continue;
					break;
				case DialogResult.Cancel:
					result = Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.Canceled;
					break;
				}

				switch (result)
				{
				// Follows the same order as Save: commit the grid edit, push the tables into
				// config, then save over the current file.
				case Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.SaveOK:
					SetWaitCursor();
					CommitCell();
					UpdateConfig();
					try
					{
						SaveConfigFile(configFileName);
					}
					catch (Exception ex)
					{
						ResetWaitCursor();
						string message2 = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotSaveMessage, configFileName) + "\n" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
						MessageBox.Show(this, message2, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
						// The break inside the catch leaves the switch. This skips SetDirty(false)
						// and the later cursor reset; the catch has already reset the cursor.
						waitCanceled = true;
						break;
					}
					SetDirty(false);
					ResetWaitCursor();
					break;
				case Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.ForceSaveAs:
					{
						// The dialog is shown without an owner and without the saveAs_FileOk
						// handler, so here the ".config" extension is not appended.
						SaveFileDialog saveFileDlg = new SaveFileDialog();
						saveFileDlg.FileName = configFileName;
						saveFileDlg.Filter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.configFileFilter;
						if (saveFileDlg.ShowDialog() == DialogResult.OK)
						{
							SetWaitCursor();
							CommitCell();
							UpdateConfig();
							try
							{
								SaveConfigFile(saveFileDlg.FileName);
							}
							catch (Exception ex)
							{
								ResetWaitCursor();
								string message2 = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotSaveMessage, configFileName) + "\n"
									+ Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
								MessageBox.Show(this, message2, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
								waitCanceled = true;
								break;
							}
							ResetWaitCursor();
						}
						else
						{
							waitCanceled = true;
						}
						break;
					}
				case Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.Continue:
					waitCanceled = false;
					break;
				case Pelvitia.COBOL.Tools.Configuration.UI.QuerySaveResults.Canceled:
					waitCanceled = true;
					break;
				}
			}
			return waitCanceled;
		}

		//============================================================================================
		private void CommitCell()
		{
			// When the current cell is on the new-row placeholder, the current cell is cleared
			// instead of committing an edit. Otherwise an open edit is committed to the bound row.
			if (dataGridView1.CurrentCell != null && dataGridView1.CurrentCell.RowIndex == dataGridView1.NewRowIndex)
			{
				dataGridView1.CurrentCell = null;
			}
			else
			{
				if (dataGridView1.IsCurrentCellInEditMode)
				{
					dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			}
		}

		//============================================================================================
		public event CancelEventHandler QueryEdit;
		/// <summary>
		/// Save raises this event and stops when a handler sets Cancel. With no subscribers nothing
		/// happens and Cancel stays false.
		/// </summary>
		private void OnQueryEdit(object sender, CancelEventArgs e)
		{
			if (QueryEdit != null)
			{
				QueryEdit(sender, e);
			}
		}

		//============================================================================================
		private void SaveConfigFile(string fileName)
		{
			// Callers have already run UpdateConfig, so rows deleted in the grid have reached
			// config before CommitDataSet accepts them.
			CommitDataSet();

			// A null name means the current file. For an in-place save, the file is first copied
			// to a ".bak" file, overwriting any older backup; for example, app.config is copied to
			// app.config.bak. A failed copy is ignored and the save goes on.
			if (fileName == null || IsSamePath(fileName, config.FilePath))
			{
				try
				{
					File.Copy(config.FilePath, config.FilePath + ".bak", true);
				}
				catch
				{
				}
				config.Save();
				DeleteTempConfigFile();
				this.configLastUpdateTime = DateTime.UtcNow;
			}
			else
			{
				// After writing the new file, the method reopens it with reopen set. config and
				// configFileName then point at the new file while the view stays as it is.
				config.SaveAs(fileName);
				DeleteTempConfigFile();
				OpenConfigFile(fileName, false, true);
			}
		}

		//============================================================================================
		private void CommitDataSet()
		{
			// AcceptChanges can rebuild the grid's bound rows and lose the selection. The cell
			// address is saved here and put back afterwards, so the user stays on the same cell.
			// Mono's grid rebuilds them without RowsAdded, which gives each row its editors, and
			// ends the cell's edit, which .NET's keeps: the rows get their editors again and the
			// edit goes on, in the control typed into, with the caret where it was.
			Point currentCell = dataGridView1.CurrentCellAddress;
			// The loop walks down through the child controls that contain focus until it reaches
			// the focused control, because the editing control can be a container whose inner box
			// holds the caret. Both selection values fall back to 0 when that control is neither a
			// ComboBox nor a text box.
			bool editing = dataGridView1.IsCurrentCellInEditMode;
			Control typing = editing ? dataGridView1.EditingControl : null;
			while (typing != null && !typing.Focused)
			{
				typing = typing.Controls.Cast<Control>().FirstOrDefault(control => control.ContainsFocus);
			}
			ComboBox list = typing as ComboBox;
			TextBoxBase text = typing as TextBoxBase;
			int start = list != null ? list.SelectionStart : text != null ? text.SelectionStart : 0;
			int length = list != null ? list.SelectionLength : text != null ? text.SelectionLength : 0;

			// AcceptChanges drops rows in the Deleted state and marks every other row Unchanged.
			configDataSet.AcceptChanges();
			dataGridView1_RowsAdded(dataGridView1, new DataGridViewRowsAddedEventArgs(0, dataGridView1.RowCount));

			// An address of -1 means there was no current cell, and in that case nothing is
			// restored.
			if (currentCell.X != -1 && currentCell.Y != -1 && dataGridView1.Rows[currentCell.Y] != null && dataGridView1.Rows[currentCell.Y].Cells[currentCell.X] != null)
			{
				dataGridView1.CurrentCell = dataGridView1.Rows[currentCell.Y].Cells[currentCell.X];
				if (editing && !dataGridView1.IsCurrentCellInEditMode)
				{
					dataGridView1.BeginEdit(false);
					if (typing != null)
					{
						typing.Select();
						if (list != null)
						{
							list.Select(start, length);
						}
						if (text != null)
						{
							text.Select(start, length);
						}
					}
				}
			}
		}

		//============================================================================================
		private void Save()
		{
			// With no config loaded, Save does nothing. An untitled document is passed to SaveAs.
			if (config != null)
			{
				if (configFileName == null)
				{
					SaveAs();
				}
				else
				{
					CancelEventArgs arg = new System.ComponentModel.CancelEventArgs();
					// A QueryEdit handler can cancel the save before anything is committed.
					OnQueryEdit(this, arg);
					if (arg.Cancel)
					{
						return;
					}
					SetWaitCursor();
					CommitCell();
					UpdateConfig();
					try
					{
						// SaveConfigFile(null) saves over config.FilePath. If it throws,
						// SetDirty(false) is not reached and the dirty state remains.
						SaveConfigFile(null);
					}
					catch (Exception ex)
					{
						ResetWaitCursor();
						string message = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotSaveMessage, configFileName) + "\n" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
						MessageBox.Show(this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					SetDirty(false);
					ResetWaitCursor();
				}
			}
		}

		//============================================================================================
		private void SaveAs()
		{
			if (config != null)
			{
				SaveFileDialog saveFileDlg = new SaveFileDialog();
				saveFileDlg.FileName = configFileName;
				saveFileDlg.Filter = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.configFileFilter;
				// The overwrite question is asked in saveAs_FileOk after the extension is fixed,
				// so the dialog's own prompt is turned off to avoid a second question.
				saveFileDlg.OverwritePrompt = false;
				saveFileDlg.FileOk += new System.ComponentModel.CancelEventHandler(saveAs_FileOk);

				if (saveFileDlg.ShowDialog() == DialogResult.OK)
				{
					SetWaitCursor();
					CommitCell();
					UpdateConfig();
					try
					{
						SaveConfigFile(saveFileDlg.FileName);
					}
					catch (Exception ex)
					{
						ResetWaitCursor();
						string message = String.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.cannotSaveMessage, configFileName);
						message += "\n" + Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.detailMessage + ex.Message;
						MessageBox.Show(this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					// configFileName takes the chosen name only after a successful save. A failed
					// save leaves both the name and the dirty state unchanged.
					configFileName = saveFileDlg.FileName;
					SetDirty(false);
					ResetWaitCursor();
				}
			}
		}

		//============================================================================================
		private static bool IsSamePath(string path1, string path2)
		{
			// Both paths are resolved against the current directory and compared ordinally,
			// ignoring case. For example, "App.config" matches "C:\Work\app.config" when the
			// current directory is C:\Work.
			string fullPath1 = Path.GetFullPath(path1);
			string fullPath2 = Path.GetFullPath(path2);
			return fullPath1.Equals(fullPath2, StringComparison.OrdinalIgnoreCase);
		}

		//============================================================================================
		private void saveAs_FileOk(object sender, CancelEventArgs e)
		{
			// Runs when the user confirms the dialog. A name without a ".config" extension,
			// compared ignoring case, gets one appended: "runtime" becomes "runtime.config", while
			// "RUNTIME.CONFIG" stays as it is. For an existing file, answering No cancels the OK
			// and keeps the dialog open.
			FileDialog dlg = (FileDialog)sender;
			if (string.Compare(Path.GetExtension(dlg.FileName), ".config", true) != 0)
			{
				dlg.FileName += ".config";
			}
			if (File.Exists(dlg.FileName))
			{
				string message = string.Format(Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.overwritePromptMessage, dlg.FileName);
				if (MessageBox.Show(message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				{
					e.Cancel = true;
				}
			}
		}

		//============================================================================================
		private void UpdateConfig()
		{
			// Pushes all tables into the form's own config field.
			UpdateConfig(config);
		}

		//============================================================================================
		private void UpdateConfig(System.Configuration.Configuration config)
		{
			// A null configuration, as before any file is opened, is left untouched.
			if (config == null)
			{
				return;
			}
			// Each table is written back only when its tree node exists, so a section that is not
			// shown keeps what the config object holds; the Remove methods empty a deleted one.
			PelvitiaCobolSectionGroup group = PelvitiaCobolSectionGroup.GetSectionGroup(config);
			if (appSettingsNode != null)
			{
				UpdateCollection(GetTable(appSettingsNode.FullPath), config.AppSettings.Settings);
			}
			if (connectionStringsNode != null)
			{
				UpdateCollection(GetTable(connectionStringsNode.FullPath), config.ConnectionStrings.ConnectionStrings);
			}
			if (this.environmentSettingsNode != null)
			{
				UpdateCollection(GetTable(environmentSettingsNode.FullPath), group.Runtime.EnvironmentSettings.Variables);
			}
			if (entrySettingsNode != null)
			{
				UpdateCollection(GetTable(entrySettingsNode.FullPath), group.Runtime.EntrySettings.Entries);
			}
			if (sqlSettingsNode != null)
			{
				SqlSettingsSectionGroup sqlSettings = group.Runtime.SqlSettings;
				if (sqlServerListNode != null)
				{
					// The server list is updated before the per-server tables so that a server
					// added in the grid already has an element when its information is written.
					// The element is looked up by node.Name.
					UpdateCollection(GetTable(sqlServerListNode.FullPath), sqlSettings.ServerList.Servers);
					foreach (TreeNode sqlInfoNode in sqlServerListNode.Nodes)
					{
						UpdateCollection(GetTable(sqlInfoNode.FullPath), sqlSettings.ServerList.Servers[sqlInfoNode.Name].Informations);
					}
				}
				if (sqlConnectionScopeNode != null)
				{
					UpdateCollection(GetTable(sqlConnectionScopeNode.FullPath), sqlSettings.ConnectionScope.Informations);
				}
				if (sqlConnectionPoolingNode != null)
				{
					UpdateCollection(GetTable(sqlConnectionPoolingNode.FullPath), sqlSettings.ConnectionPooling.Informations);
				}
				if (sqlDefaultInfNode != null)
				{
					UpdateCollection(GetTable(sqlDefaultInfNode.FullPath), sqlSettings.SqlDefaultInf.Informations);
				}
				if (sqlOptionInfNode != null)
				{
					// Options follow the same order: the list first, then each option's
					// information, with the element looked up by node.Name.
					UpdateCollection(GetTable(sqlOptionInfNode.FullPath), sqlSettings.SqlOptionInf.Options);
					foreach (TreeNode sqlOptionNode in sqlOptionInfNode.Nodes)
					{
						UpdateCollection(GetTable(sqlOptionNode.FullPath), sqlSettings.SqlOptionInf.Options[sqlOptionNode.Name].Informations);
					}
				}
			}
		}

		//============================================================================================
		private static void UpdateCollection(DataTable table, KeyValueConfigurationCollection collection)
		{
			// Keys with no matching table row are removed from the collection. Rows.Find requires
			// the table's primary key to be the key column.
			foreach (string key in collection.AllKeys)
			{
				if (table.Rows.Find(key) == null)
				{
					collection.Remove(key);
				}
			}
			// Deleted rows are skipped because reading their fields throws. A row that is present
			// is added when its key is new and written otherwise, even unchanged: Mono's
			// modified-only save writes a section only with the elements written into it.
			foreach (DataRow row in table.Rows)
			{
				if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
				{
					string key = row["Key"].ToString();
					string value = row["Value"].ToString();
					KeyValueConfigurationElement element = collection[key];
					if (element == null)
					{
						collection.Add(key, value);
					}
					else
					{
						element.Value = value;
					}
				}
			}
		}

		//============================================================================================
		private static void UpdateCollection(DataTable table, EntryKeyValueElementCollection collection)
		{
			// Uses the same two passes as the key-value overload, but removes by element instead
			// of by key.
			foreach (string key in collection.AllKeys)
			{
				if (table.Rows.Find(key) == null)
				{
					EntryKeyValueElement element = collection[key];
					collection.Remove(element);
				}
			}
			foreach (DataRow row in table.Rows)
			{
				if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
				{
					string key = row["Key"].ToString();
					string value = row["Value"].ToString();
					EntryKeyValueElement element = collection[key];
					if (element == null)
					{
						collection.Add(key, value);
					}
					else
					{
						element.Value = value;
					}
				}
			}
		}

		//============================================================================================
		private static void UpdateCollection(DataTable table, ConnectionStringSettingsCollection collection)
		{
			// The names are gathered into a list first, so the collection is not changed while it
			// is being enumerated.
			List<string> names = new List<string>();
			foreach (ConnectionStringSettings element in collection)
			{
				// Entries inherited from machine.config are not the file's: the grid does not list
				// them and they stay.
				if (element.ElementInformation.Properties["name"].ValueOrigin != PropertyValueOrigin.Inherited)
				{
					names.Add(element.Name);
				}
			}
			foreach (string name in names)
			{
				if (table.Rows.Find(name) == null)
				{
					collection.Remove(name);
				}
			}
			// A new name gets a new ConnectionStringSettings. An existing element keeps its object
			// and has its provider and connection string replaced.
			foreach (DataRow row in table.Rows)
			{
				if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
				{
					string name = row["Name"].ToString();
					string providerName = row["ProviderName"].ToString();
					string connectionstring = row["ConnectionString"].ToString();
					ConnectionStringSettings element = collection[name];
					if (element == null)
					{
						element = new ConnectionStringSettings(name, connectionstring, providerName);
						collection.Add(element);
					}
					else
					{
						element.ProviderName = providerName;
						element.ConnectionString = connectionstring;
					}
				}
			}
		}

		//============================================================================================
		private static void UpdateCollection(DataTable table, SqlServerElementCollection collection)
		{
			// Uses the same two passes for servers, keyed by Name. Type and Description are copied
			// onto existing elements.
			foreach (string name in collection.AllNames)
			{
				if (table.Rows.Find(name) == null)
				{
					SqlServerElement element = collection[name];
					collection.Remove(element);
				}
			}
			foreach (DataRow row in table.Rows)
			{
				if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
				{
					string name = row["Name"].ToString();
					string type = row["Type"].ToString();
					string description = row["Description"].ToString();
					SqlServerElement element = collection[name];
					if (element == null)
					{
						collection.Add(name, type, description);
					}
					else
					{
						element.Type = type;
						element.Description = description;
					}
				}
			}
		}

		//============================================================================================
		private static void UpdateCollection(DataTable table, SqlOptionElementCollection collection)
		{
			// Uses the same two passes for options. Only Description is copied onto existing
			// elements.
			foreach (string name in collection.AllNames)
			{
				if (table.Rows.Find(name) == null)
				{
					SqlOptionElement element = collection[name];
					collection.Remove(element);
				}
			}
			foreach (DataRow row in table.Rows)
			{
				if ((row.RowState & DataRowState.Deleted) != DataRowState.Deleted)
				{
					string name = row["Name"].ToString();
					string description = row["Description"].ToString();
					SqlOptionElement element = collection[name];
					if (element == null)
					{
						collection.Add(name, description);
					}
					else
					{
						element.Description = description;
					}
				}
			}
		}

		//----------------------------------------------------------------------------------
		private void AddNew()
		{
			// In the server-list and option-list grids, a new row also needs its own node and
			// table. The name is generated first, and AddNewSqlInfo or AddNewSqlOptionInfo creates
			// them. The row with that name then becomes current and is edited with its text
			// selected. Other grids move to the new-row placeholder instead.
			if (sqlServerListNode != null && dataGridView1.DataSource as DataTable == GetTable(sqlServerListNode.FullPath))
			{
				string newInfo = GetDefaultKeyName(dataGridView1.DataSource as DataTable, sqlServerListNode);
				AddNewSqlInfo(newInfo, dataGridView1.Focused);
				foreach (DataGridViewRow row in dataGridView1.Rows)
				{
					if ((row.Cells[0].Value as string) == newInfo)
					{
						dataGridView1.CurrentCell = row.Cells[0];
						dataGridView1.BeginEdit(true);
						return;
					}
				}
			}
			else if (sqlOptionInfNode != null && dataGridView1.DataSource as DataTable == GetTable(sqlOptionInfNode.FullPath))
			{
				string newInfo = GetDefaultKeyName(dataGridView1.DataSource as DataTable, sqlOptionInfNode);
				AddNewSqlOptionInfo(newInfo, dataGridView1.Focused);
				foreach (DataGridViewRow row in dataGridView1.Rows)
				{
					if ((row.Cells[0].Value as string) == newInfo)
					{
						dataGridView1.CurrentCell = row.Cells[0];
						dataGridView1.BeginEdit(true);
						return;
					}
				}
			}
			else
			{
				dataGridView1.CurrentCell = dataGridView1.Rows[dataGridView1.NewRowIndex].Cells[0];
				dataGridView1.BeginEdit(true);
			}
		}

		//============================================================================================
		private string GetDefaultKeyName(DataTable table, TreeNode selectedNode)
		{
			// Returns the base name plus the first unused number, starting at 1. The base name is
			// the first column's name for app settings and connection strings, fixed words for
			// entries, servers and options, NEWINFO for SQL information tables, and NEWENV
			// otherwise. For example, with SERVER1 and SERVER2 present the result is SERVER3.
			// Rows.Contains checks the primary key.
			if (table == null)
			{
				return null;
			}

			string result = null;
			string baseName = null;
			if (selectedNode == appSettingsNode || selectedNode == connectionStringsNode)
			{
				baseName = table.Columns[0].ColumnName;
			}
			else if (selectedNode == entrySettingsNode)
			{
				baseName = "ENTRY";
			}
			else if (selectedNode == sqlServerListNode)
			{
				baseName = "SERVER";
			}
			else if (selectedNode == sqlOptionInfNode)
			{
				baseName = "OPTION";
			}
			else if (sqlServerListNode != null && selectedNode.Parent == sqlServerListNode
				|| sqlOptionInfNode != null && selectedNode.Parent == sqlOptionInfNode
				|| selectedNode == sqlConnectionPoolingNode
				|| selectedNode == sqlConnectionScopeNode
				|| selectedNode == sqlDefaultInfNode)
			{
				baseName = "NEWINFO";
			}
			else
			{
				baseName = "NEWENV";
			}
			int i = 0;
			while (i >= 0)
			{
				i++;
				result = baseName + i;
				if (!table.Rows.Contains(result))
				{
					break;
				}
			}
			return result;
		}

		//============================================================================================
		private void RemoveEntryInfo()
		{
			// Removes the table, the tree node and every config entry. entrySettingsNode becomes
			// null before UpdateConfig runs, so UpdateConfig skips the table and the emptied
			// collection is kept.
			if (entrySettingsNode == null)
			{
				return;
			}
			if (ContainsTable(entrySettingsNode.FullPath))
			{
				RemoveTable(entrySettingsNode.FullPath);
			}
			runtimeNode.Nodes.Remove(entrySettingsNode);
			entrySettingsNode = null;
			PelvitiaCobol.Runtime.EntrySettings.Entries.Clear();
			UpdateConfig();
			SetDirty(true);
		}

		//============================================================================================
		private void RemoveSqlInfo(string name)
		{
			// A null name removes all SQL settings; a non-null name removes that one server.
			if (name == null)
			{
				// The selection moves off the SQL branch before its nodes are removed: to the
				// entry node, or to the environment node when there are no entries.
				treeView1.SelectedNode = ((entrySettingsNode != null) ? entrySettingsNode : environmentSettingsNode);
				// The tables of the server and option child nodes are removed first, then the
				// table of each direct child.
				foreach (TreeNode node in sqlSettingsNode.Nodes)
				{
					if (node == sqlServerListNode)
					{
						foreach (TreeNode node1 in node.Nodes)
						{
							if (ContainsTable(node1.FullPath))
							{
								RemoveTable(node1.FullPath);
							}
						}
					}
					else if (node == sqlOptionInfNode)
					{
						foreach (TreeNode node1 in node.Nodes)
						{
							if (ContainsTable(node1.FullPath))
							{
								RemoveTable(node1.FullPath);
							}
						}
					}
					if (ContainsTable(node.FullPath))
					{
						RemoveTable(node.FullPath);
					}
				}
				// Every SQL node field is set to null so that later code, UpdateConfig included,
				// treats the SQL settings as absent. The config collections are cleared to match.
				runtimeNode.Nodes.Remove(sqlSettingsNode);
				sqlSettingsNode = null;
				sqlServerListNode = null;
				sqlDefaultInfNode = null;
				sqlOptionInfNode = null;
				sqlConnectionScopeNode = null;
				sqlConnectionPoolingNode = null;
				SqlSettingsSectionGroup sqlSettings = PelvitiaCobol.Runtime.SqlSettings;
				sqlSettings.ServerList.Servers.Clear();
				sqlSettings.SqlDefaultInf.Informations.Clear();
				sqlSettings.ConnectionScope.Informations.Clear();
				sqlSettings.ConnectionPooling.Informations.Clear();
				sqlSettings.SqlOptionInf.Options.Clear();
				SetDirty(true);
			}
			else
			{
				// The server row, its information table and its tree node are removed in that
				// order. The node text must match the name exactly.
				DataRow removedRow = GetTable(sqlServerListNode.FullPath).Rows.Find(name);
				if (removedRow != null)
				{
					GetTable(sqlServerListNode.FullPath).Rows.Remove(removedRow);
				}
				if (GetTable(sqlServerListNode.FullPath).Rows.Count == 0)
				{
					// ただ1つだけの場合は、ノードごと削除する
					RemoveSqlInfo(null);
					return;
				}
				string removeNodePath = sqlServerListNode.FullPath + treeView1.PathSeparator;
				if (ContainsTable(removeNodePath + name))
				{
					RemoveTable(removeNodePath + name);
				}
				foreach (TreeNode node in sqlServerListNode.Nodes)
				{
					if (node.Text == name)
					{
						sqlServerListNode.Nodes.Remove(node);
						break;
					}
				}
				// The loop body runs at most once and uses the first remaining server. If
				// @SQL_SERVER named the removed server, it now names this one; for example,
				// removing SRV1 with SRV2 left turns SRV1 into SRV2.
				foreach (TreeNode node in sqlServerListNode.Nodes)
				{
					ModifyServerNameOfSqlDefaultInf(name, node.Text);
					break;
				}
				UpdateConfig();
				SetDirty(true);
			}
		}

		//============================================================================================
		private void RemoveSqlOptionInfo(string name)
		{
			// Removes one option together with its table and its node.
			if (name == null)
			{
				throw new ArgumentNullException();
			}
			DataRow removedRow = GetTable(sqlOptionInfNode.FullPath).Rows.Find(name);
			if (removedRow != null)
			{
				GetTable(sqlOptionInfNode.FullPath).Rows.Remove(removedRow);
			}
			string removeNodePath = sqlOptionInfNode.FullPath + treeView1.PathSeparator;
			if (ContainsTable(removeNodePath + name))
			{
				RemoveTable(removeNodePath + name);
			}
			foreach (TreeNode node in sqlOptionInfNode.Nodes)
			{
				if (node.Text == name)
				{
					sqlOptionInfNode.Nodes.Remove(node);
					break;
				}
			}
			// Removing the last option removes the whole option branch. The selection moves to the
			// next sibling node, or to the previous one when none follows; then the branch's table
			// and node are removed and the config's options are cleared.
			if (sqlOptionInfNode.Nodes.Count == 0)
			{
				if (sqlOptionInfNode.NextNode != null)
				{
					treeView1.SelectedNode = sqlOptionInfNode.NextNode;
				}
				else
				{
					treeView1.SelectedNode = sqlOptionInfNode.PrevNode;
				}
				RemoveTable(sqlOptionInfNode.FullPath);
				sqlSettingsNode.Nodes.Remove(sqlOptionInfNode);
				sqlOptionInfNode = null;
				PelvitiaCobol.Runtime.SqlSettings.SqlOptionInf.Options.Clear();
			}
			// Server-table values that referred to the removed option are set to an empty string.
			ModifyOptionNameOfSQLInfo(name, "");
			UpdateConfig();
			SetDirty(true);
		}

		//============================================================================================
		private void RenameSqlInfo(string oldName, string newName)
		{
			// Nothing happens when the two names are equal or no row has oldName.
			if (oldName == newName)
			{
				return;
			}
			DataRow row = GetTable(sqlServerListNode.FullPath).Rows.Find(oldName);
			if (row == null)
			{
				return;
			}

			row["Name"] = newName;
			// The description follows the name only while it still equals the old name, as for a
			// server created as SERVER1 with description SERVER1.
			if (row["Description"].ToString() == oldName)
			{
				row["Description"] = newName;
			}
			// MakeTableName on the new path renames the information table, so GetTable finds it
			// under the renamed node.
			DataTable table = GetTable(sqlServerListNode.FullPath + treeView1.PathSeparator + oldName);
			table.TableName = MakeTableName(sqlServerListNode.FullPath + treeView1.PathSeparator + newName);
			foreach (TreeNode node in sqlServerListNode.Nodes)
			{
				if (node.Name == oldName)
				{
					node.Name = newName;
					node.Text = newName;
					break;
				}
			}
			ModifyServerNameOfSqlDefaultInf(oldName, newName);
			UpdateConfig();
			SetDirty(true);
		}

		//============================================================================================
		private void ModifyServerNameOfSqlDefaultInf(string oldName, string newName)
		{
			// Only the @SQL_SERVER row is changed, and only when its value matches oldName
			// ignoring case. This method requires sqlDefaultInfNode to be set.
			DataRow sqlDefaultInfRow = GetTable(sqlDefaultInfNode.FullPath).Rows.Find("@SQL_SERVER");
			if (sqlDefaultInfRow != null && string.Compare(sqlDefaultInfRow["Value"].ToString(), oldName, true) == 0)
			{
				sqlDefaultInfRow["Value"] = newName;
			}
		}

		//============================================================================================
		private void RenameSqlOptionInfo(string oldName, string newName)
		{
			// Renames an option in the same steps as RenameSqlInfo, then updates the server tables
			// that refer to it.
			if (oldName == newName)
			{
				return;
			}
			DataRow row = GetTable(sqlOptionInfNode.FullPath).Rows.Find(oldName);
			if (row == null)
			{
				return;
			}

			row["Name"] = newName;
			if (row["Description"].ToString() == oldName)
			{
				row["Description"] = newName;
			}
			DataTable table = GetTable(sqlOptionInfNode.FullPath + treeView1.PathSeparator + oldName);
			table.TableName = MakeTableName(sqlOptionInfNode.FullPath + treeView1.PathSeparator + newName);
			foreach (TreeNode node in sqlOptionInfNode.Nodes)
			{
				if (node.Name == oldName)
				{
					node.Name = newName;
					node.Text = newName;
					break;
				}
			}
			ModifyOptionNameOfSQLInfo(oldName, newName);
			UpdateConfig();
			SetDirty(true);
		}

		//============================================================================================
		private void ModifyOptionNameOfSQLInfo(String oldName, String newName)
		{
			// Each server's information table is checked for the keys in sqlOptionKeys. Values
			// equal to oldName, ignoring case, become newName.
			if (sqlServerListNode != null)
			{
				foreach (TreeNode node in sqlServerListNode.Nodes)
				{
					DataTable dataTable = GetTable(node.FullPath);
					if (dataTable != null)
					{
						foreach (string optionKey in sqlOptionKeys)
						{
							DataRow optionRow = dataTable.Rows.Find(optionKey);
							if (optionRow != null && string.Compare(optionRow["Value"].ToString(), oldName, true) == 0)
							{
								optionRow["Value"] = newName;
							}
						}
					}
				}
			}
		}

		//============================================================================================
		private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
		{
			// Image index 0 becomes 1, for both the normal and the selected image; other indices
			// stay unchanged.
			if (e.Node.ImageIndex == 0)
			{
				e.Node.ImageIndex = 1;
			}
			if (e.Node.SelectedImageIndex == 0)
			{
				e.Node.SelectedImageIndex = 1;
			}
			if (e.Node.IsSelected)
			{
				UpdateMenuStatus();	// No event triggers here
			}
		}

		//============================================================================================
		private void treeView1_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			// Reverses the expand handler: image index 1 returns to 0.
			if (e.Node.ImageIndex == 1)
			{
				e.Node.ImageIndex = 0;
			}
			if (e.Node.SelectedImageIndex == 1)
			{
				e.Node.SelectedImageIndex = 0;
			}
			if (e.Node.IsSelected)
			{
				UpdateMenuStatus();	// No event triggers here
			}
		}
	}
}
