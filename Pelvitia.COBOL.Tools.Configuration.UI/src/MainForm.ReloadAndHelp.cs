/*
 * Keeps the editor's status bar, keyword explanation and help topics in step with the selected
 * tree node and grid row, and re-reads the configuration file when it changes on disk.
 * ReloadConfig opens the file again and passes the new sections to the Reload methods. Each one
 * compares the new collection with the current one and changes only DataTable rows that have no
 * pending edits. Keys that have disappeared are removed from the current collection as the
 * comparison goes. Only after every section is compared is config replaced, and then UpdateConfig,
 * CommitDataSet and the timestamp update run in that order. MainForm_Activated offers a reload
 * whenever the file's write time is newer than configLastUpdateTime.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using System.Data;
using System.Security.Permissions;
using Pelvitia.COBOL.Configuration;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	internal partial class MainForm : Form , IHtmlHelpOwner
	{
		/// <summary>
		/// Picks the status text by comparing the selected node against the known node fields by
		/// reference, and returns at the first match. Tab 1 always shows the read-only preview
		/// text. Tab 0 maps each section node, and each child of the server list or option node, to
		/// its own text. Any other tab index leaves the text as it is.
		/// </summary>
		private void UpdateStatusBarText()
		{
			if( tabControl1.SelectedIndex == 1 )
			{
				statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.readOnlyXMLPreviewStatus;
				return;
			}
			if( tabControl1.SelectedIndex == 0 )
			{
				TreeNode node = treeView1.SelectedNode;
				if( node == appSettingsNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.appSettingsStatus;
					return;
				}
				if( node == connectionStringsNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.connectionStringSettingsStatus;
					return;
				}
				if( node == sqlServerListNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlServerListStatus;
					return;
				}
				if( node == environmentSettingsNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.environmentSettingsStatus;
					return;
				}
				if( node == entrySettingsNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.entrySettingsStatus;
					return;
				}
				if( node == sqlDefaultInfNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlDefaultInfStatus;
					return;
				}
				if( node == sqlConnectionScopeNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlConnectionScopeStatus;
					return;
				}
				if( node == sqlConnectionPoolingNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlConnectionPoolingStatus;
					return;
				}
				if( node == sqlOptionInfNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlOptionInfStatus;
					return;
				}
				// The null check matters because a top-level node has a null Parent, which would
				// otherwise match a null sqlOptionInfNode and show the wrong text.
				if( sqlOptionInfNode != null && node.Parent == sqlOptionInfNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlOptionStatus;
					return;
				}
				if( sqlServerListNode != null && node.Parent == sqlServerListNode )
				{
					statusLabel.Text = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.sqlServerStatus;
					return;
				}
				// Nodes with no text of their own, such as the root or group nodes, clear the
				// status bar.
				statusLabel.Text = string.Empty;
			}
		}

		private void dataGridView1_CurrentCellChanged( object sender, EventArgs e )
		{
			ShowExplanation();
		}

		/// <summary>
		/// Passes the first cell of the current row to simpleExplanation as its keyword. If that
		/// cell's formatted value is not a string, the explanation shown before is kept.
		/// </summary>
		private void ShowExplanation()
		{
			TreeNode selectedNode = treeView1.SelectedNode;
			if( !CanExplanation( selectedNode ) )
			{
				simpleExplanation.Clear();
				return;
			}

			DataGridViewRow row = dataGridView1.CurrentRow;
			// CurrentRow can be null while a current cell still exists, so the row is found from
			// the cell's row index.
			if( row == null && dataGridView1.CurrentCell != null )
			{
				row = dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex];
			}
			if( row == null )
			{
				simpleExplanation.Clear();
				return;
			}
			string keyword = row.Cells[0].FormattedValue as string;
			if( keyword != null )
			{
				// The environment flag is set before Keyword, so it is already in place when the
				// keyword is assigned.
				simpleExplanation.IsEnvironmentSettings = ( selectedNode == environmentSettingsNode );
				simpleExplanation.Keyword = keyword;
			}
		}

		/// <summary>
		/// Returns false for null and for the listed container nodes. Every other node allows an
		/// explanation, including appSettings, environment, entry-free SQL sections, and the
		/// children of the server list and option nodes.
		/// </summary>
		private bool CanExplanation( TreeNode selectedNode )
		{
			return (
				( selectedNode != null ) &&
				( selectedNode != rootNode ) &&
				( selectedNode != connectionStringsNode ) &&
				( selectedNode != pelvitiacobolNode ) &&
				( selectedNode != runtimeNode ) &&
				( selectedNode != entrySettingsNode ) &&
				( selectedNode != sqlSettingsNode ) &&
				( selectedNode != sqlOptionInfNode ) &&
				( selectedNode != sqlServerListNode )
			);
		}

		/// <summary>
		/// Does nothing when no file is open or the file has not been written since the last load
		/// or dismissal, so the Reload menu on an unchanged file is a no-op.
		/// </summary>
		private void ReloadConfig()
		{
			if( configFileName == null )
			{
				return;
			}
			// Both sides are UTC: GetLastWriteTimeUtc here and DateTime.UtcNow when the timestamp
			// is set.
			if( configLastUpdateTime >= File.GetLastWriteTimeUtc( configFileName ) )
			{
				return;
			}
			System.Configuration.Configuration latest = null;
			try
			{
				ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
				fileMap.ExeConfigFilename = configFileName;
				latest = ConfigurationManager.OpenMappedExeConfiguration( fileMap, ConfigurationUserLevel.None );
			}
			catch( Exception ex )
			{
				// If the file can't be opened, the method shows the error and stops before any
				// table or config is touched. The timestamp stays old, so the next activation
				// prompts again.
				string message = ex.Message;
				MessageBox.Show( this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}

			// Every reload compares the new file against the collections of the current
			// configuration, so all reloads must run before config is replaced.
			// appSettings hidden by /AppSettings- is left unread, so the save writes it as the
			// reloaded file has it.
			if( appSettingsNode != null )
			{
				ReloadAppSettings( latest );
			}
			ReloadConnectionStringSettings( latest );
			// The runtime group is taken from the new file; the current side of each comparison
			// comes from PelvitiaCobol.Runtime.
			RuntimeSectionGroup runtime = PelvitiaCobolSectionGroup.GetSectionGroup( latest ).Runtime;
			ReloadEnvironmentSettings( runtime );
			ReloadEntrySettings( runtime );
			ReloadSqlSettings( runtime );

			// config is replaced only now, because ReloadAppSettings and
			// ReloadConnectionStringSettings read the old config as the current side.
			config = latest;

			UpdateConfig();
			CommitDataSet();
			// Stamping after the commit makes later activations prompt only for writes made after
			// this reload.
			configLastUpdateTime = DateTime.UtcNow;

			// The XML preview is regenerated only when its tab is showing.
			if( tabControl1.SelectedIndex == 1 )
			{
				XmlPreview();
			}
		}

		/// <summary>
		/// The table is looked up by the node's FullPath, which is the key every Reload method uses
		/// for its grid table.
		/// </summary>
		private void ReloadAppSettings( System.Configuration.Configuration reload )
		{
			DataTable table = GetTable( appSettingsNode.FullPath );
			ReloadKeyValueSettings( reload.AppSettings.Settings, config.AppSettings.Settings, table );
		}

		/// <summary>
		/// Brings table in line with latest in two passes. Rows are removed or overwritten only
		/// when their state is Unchanged, so rows the user has added, edited or deleted keep their
		/// edits. Example: current {A=1,B=2}, latest {A=5,C=3}, no edits: B's row is removed, B is
		/// dropped from current and the scan restarts; C gets a new row; A's Value becomes 5. Find
		/// and Contains need the table to have a primary key on the key column.
		/// </summary>
		private void ReloadKeyValueSettings( KeyValueConfigurationCollection latest, KeyValueConfigurationCollection current, DataTable table )
		{
			bool restart = true;
			while( restart )
			{
				restart = false;
				int count = current.Count;
				// Removing from current invalidates this enumerator, so after each removal that
				// shrinks the count, the loop breaks and scans again from the start. A Remove that
				// leaves the count unchanged lets the scan continue.
				foreach( KeyValueConfigurationElement element in current )
				{
					if( latest[(string)element.Key] == null )
					{
						if( table.Rows.Contains( element.Key ) )
						{
							DataRow row = table.Rows.Find( element.Key );
							// DataRowState is a flags enum; this test passes only for rows with no
							// pending change.
							if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
							{
								table.Rows.Remove( row );
							}
						}
						current.Remove( element.Key );
						if( count != current.Count )
						{
							restart = true;
							break;
						}
					}
				}
			}
			foreach( KeyValueConfigurationElement element in latest )
			{
				if( current[(string)element.Key] == null )
				{
					// If a row with this key already exists, for example one the user added by
					// hand, it is kept and no duplicate row is added.
					if( !table.Rows.Contains( element.Key ) )
					{
						table.Rows.Add( new object[] { element.Key, element.Value } );
					}
				}
				else if( current[(string)element.Key].Value != element.Value )
				{
					if( table.Rows.Contains( element.Key ) )
					{
						DataRow row = table.Rows.Find( element.Key );
						if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
						{
							row["Value"] = element.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same two-pass comparison as ReloadKeyValueSettings, keyed by Name. A change in either
		/// ProviderName or ConnectionString overwrites both columns of an unedited row. New rows
		/// take the column order Name, ProviderName, ConnectionString.
		/// </summary>
		private void ReloadConnectionStringSettings( System.Configuration.Configuration reload )
		{
			DataTable table = GetTable( connectionStringsNode.FullPath );
			ConnectionStringSettingsCollection latest = reload.ConnectionStrings.ConnectionStrings;
			ConnectionStringSettingsCollection current = config.ConnectionStrings.ConnectionStrings;
			bool restart = true;
			while( restart )
			{
				restart = false;
				int count = current.Count;
				foreach( ConnectionStringSettings setting in current )
				{
					if( latest[setting.Name] == null )
					{
						if( table.Rows.Contains( setting.Name ) )
						{
							DataRow row = table.Rows.Find( setting.Name );
							if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
							{
								table.Rows.Remove( row );
							}
						}
						current.Remove( setting.Name );
						if( count != current.Count )
						{
							restart = true;
							break;
						}
					}
				}
			}
			foreach( ConnectionStringSettings setting in latest )
			{
				if( current[setting.Name] == null )
				{
					if( !table.Rows.Contains( setting.Name ) )
					{
						table.Rows.Add( new object[] { setting.Name, setting.ProviderName, setting.ConnectionString } );
					}
				}
				else if( ( current[setting.Name].ProviderName != setting.ProviderName ) || ( current[setting.Name].ConnectionString != setting.ConnectionString ) )
				{
					if( table.Rows.Contains( setting.Name ) )
					{
						DataRow row = table.Rows.Find( setting.Name );
						if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
						{
							row["ProviderName"] = setting.ProviderName;
							row["ConnectionString"] = setting.ConnectionString;
						}
					}
				}
			}
		}

		private void ReloadEnvironmentSettings( RuntimeSectionGroup reload )
		{
			DataTable table = GetTable( environmentSettingsNode.FullPath );
			ReloadKeyValueSettings( reload.EnvironmentSettings.Variables, PelvitiaCobol.Runtime.EnvironmentSettings.Variables, table );
		}

		/// <summary>
		/// When there is no entry node yet, the node and its table are created only if the new file
		/// has entries; otherwise nothing is done. Removal goes by element rather than by key.
		/// </summary>
		private void ReloadEntrySettings( RuntimeSectionGroup reload )
		{
			DataTable table = null;
			EntryKeyValueElementCollection latest = reload.EntrySettings.Entries;
			EntryKeyValueElementCollection current = PelvitiaCobol.Runtime.EntrySettings.Entries;
			if( entrySettingsNode != null )
			{
				table = GetTable( entrySettingsNode.FullPath );
			}
			else if( latest.Count > 0 )
			{
				CreateEntrySettingsNode( reload.EntrySettings );
				table = CreateTable( entrySettingsNode.FullPath );
				// With a case-sensitive table, keys that differ only in case become separate rows
				// and separate primary-key values.
				table.CaseSensitive = true;
				SetTableSchema( table, EntryElement );
			}
			else
			{
				return;
			}
			bool restart = true;
			while( restart )
			{
				restart = false;
				int count = current.Count;
				foreach( EntryKeyValueElement element in current )
				{
					if( latest[element.Key] == null )
					{
						if( table.Rows.Contains( element.Key ) )
						{
							DataRow row = table.Rows.Find( element.Key );
							if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
							{
								table.Rows.Remove( row );
							}
						}
						current.Remove( element );
						if( count != current.Count )
						{
							restart = true;
							break;
						}
					}
				}
			}
			foreach( EntryKeyValueElement element in latest )
			{
				if( current[element.Key] == null )
				{
					if( !table.Rows.Contains( element.Key ) )
					{
						table.Rows.Add( new object[] { element.Key, element.Value } );
					}
				}
				else if( current[element.Key].Value != element.Value )
				{
					if( table.Rows.Contains( element.Key ) )
					{
						DataRow row = table.Rows.Find( element.Key );
						if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
						{
							row["Value"] = element.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// If there is no SQL settings node, one is created only when the new file lists at least
		/// one server. Otherwise all SQL sections are skipped, even if they now have entries.
		/// </summary>
		private void ReloadSqlSettings( RuntimeSectionGroup reload )
		{
			if( sqlSettingsNode == null )
			{
				if( reload.SqlSettings.ServerList.Servers.Count > 0 )
				{
					CreateSqlSettingsNode( reload.SqlSettings );
				}
				else
				{
					return;
				}
			}
			// The server list is handled first, before the other SQL sections.
			ReloadSqlServerList( reload );
			ReloadSqlDefaultInf( reload );
			ReloadSqlConnectionScope( reload );
			ReloadSqlConnectionPooling( reload );
			ReloadSqlOptionInf( reload );
		}

		/// <summary>
		/// Connection scope and default information use the same pattern: reuse the existing node's
		/// table, or create a node and table only when the new section has entries, then run the
		/// shared key/value comparison.
		/// </summary>
		private void ReloadSqlConnectionPooling( RuntimeSectionGroup reload )
		{
			DataTable table = null;
			KeyValueConfigurationCollection latest = reload.SqlSettings.ConnectionPooling.Informations;
			KeyValueConfigurationCollection current = PelvitiaCobol.Runtime.SqlSettings.ConnectionPooling.Informations;
			if( sqlConnectionPoolingNode != null )
			{
				table = GetTable( sqlConnectionPoolingNode.FullPath );
			}
			else if( latest.Count > 0 )
			{
				CreateSqlConnectionPoolingNode( reload.SqlSettings.ConnectionPooling );
				table = CreateTable( sqlConnectionPoolingNode.FullPath );
				SetTableSchema( table, KeyValueElement );
			}
			else
			{
				return;
			}
			ReloadKeyValueSettings( latest, current, table );
		}

		private void ReloadSqlConnectionScope( RuntimeSectionGroup reload )
		{
			DataTable table = null;
			KeyValueConfigurationCollection latest = reload.SqlSettings.ConnectionScope.Informations;
			KeyValueConfigurationCollection current = PelvitiaCobol.Runtime.SqlSettings.ConnectionScope.Informations;
			if( sqlConnectionScopeNode != null )
			{
				table = GetTable( sqlConnectionScopeNode.FullPath );
			}
			else if( latest.Count > 0 )
			{
				CreateSqlConnectionScopeNode( reload.SqlSettings.ConnectionScope );
				table = CreateTable( sqlConnectionScopeNode.FullPath );
				SetTableSchema( table, KeyValueElement );
			}
			else
			{
				return;
			}
			ReloadKeyValueSettings( latest, current, table );
		}

		private void ReloadSqlDefaultInf( RuntimeSectionGroup reload )
		{
			DataTable table = null;
			KeyValueConfigurationCollection latest = reload.SqlSettings.SqlDefaultInf.Informations;
			KeyValueConfigurationCollection current = PelvitiaCobol.Runtime.SqlSettings.SqlDefaultInf.Informations;
			if( sqlDefaultInfNode != null )
			{
				table = GetTable( sqlDefaultInfNode.FullPath );
			}
			else if( latest.Count > 0 )
			{
				CreateSqlDefaultInfNode( reload.SqlSettings.SqlDefaultInf );
				table = CreateTable( sqlDefaultInfNode.FullPath );
				SetTableSchema( table, KeyValueElement );
			}
			else
			{
				return;
			}
			ReloadKeyValueSettings( latest, current, table );
		}

		/// <summary>
		/// Compares servers by Name. Each server also owns a child node whose table holds its own
		/// key/value information. New servers get a row, a child node and a table filled from their
		/// information. Existing servers have Type and Description refreshed in an unedited row,
		/// and their information table is compared on its own.
		/// </summary>
		private void ReloadSqlServerList( RuntimeSectionGroup reload )
		{
			DataTable table = null;
			SqlServerElementCollection latest = reload.SqlSettings.ServerList.Servers;
			SqlServerElementCollection current = PelvitiaCobol.Runtime.SqlSettings.ServerList.Servers;
			if( sqlServerListNode != null )
			{
				table = GetTable( sqlServerListNode.FullPath );
			}
			else if( latest.Count > 0 )
			{
				CreateSqlServerListNode( reload.SqlSettings.ServerList );
				table = CreateTable( sqlServerListNode.FullPath );
				SetTableSchema( table, ServerElement );
			}
			else
			{
				return;
			}
			bool restart = true;
			while( restart )
			{
				restart = false;
				int count = current.Count;
				foreach( SqlServerElement element in current )
				{
					if( latest[element.Name] == null )
					{
						if( table.Rows.Contains( element.Name ) )
						{
							DataRow row = table.Rows.Find( element.Name );
							if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
							{
								// RemoveSqlInfo may itself shrink current. If it does, the scan
								// restarts here. If it doesn't, current.Remove below drops the
								// element and the same count test restarts the scan.
								RemoveSqlInfo( element.Name );
								if( count != current.Count )
								{
									restart = true;
									break;
								}
							}
						}
						current.Remove( element );
						if( count != current.Count )
						{
							restart = true;
							break;
						}
					}
				}
			}
			foreach( SqlServerElement element in latest )
			{
				if( current[element.Name] == null )
				{
					if( !table.Rows.Contains( element.Name ) )
					{
						table.Rows.Add( new object[] { element.Name, element.Type, element.Description } );
						TreeNode node = CreateSqlServerElementNode( element.Name );
						DataTable serverTable = CreateTable( node.FullPath );
						SetTableSchema( serverTable, KeyValueElement );
						FillTable( serverTable, element.Informations );
					}
				}
				else
				{
					if( current[element.Name].Type != element.Type || current[element.Name].Description != element.Description )
					{
						if( table.Rows.Contains( element.Name ) )
						{
							DataRow row = table.Rows.Find( element.Name );
							if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
							{
								row["Type"] = element.Type;
								row["Description"] = element.Description;
							}
						}
					}
					DataTable serverTable2 = null;
					KeyValueConfigurationCollection latest2 = element.Informations;
					KeyValueConfigurationCollection current2 = current[element.Name].Informations;
					// Only direct children of the server list node are searched, by node Name
					// equal to the server name.
					TreeNode node2 = FindNode( sqlServerListNode, element.Name );
					if( node2 != null )
					{
						serverTable2 = GetTable( node2.FullPath );
					}
					else if( latest2.Count > 0 )
					{
						node2 = CreateSqlServerElementNode( element.Name );
						serverTable2 = CreateTable( node2.FullPath );
						SetTableSchema( serverTable2, KeyValueElement );
						FillTable( serverTable2, latest2, false );
					}
					else
					{
						continue;
					}
					ReloadKeyValueSettings( latest2, current2, serverTable2 );
				}
			}
		}

		/// <summary>
		/// Same structure as ReloadSqlServerList, applied to options: rows hold Name and
		/// Description, each option has a child node with its own information table, and removal
		/// goes through RemoveSqlOptionInfo.
		/// </summary>
		private void ReloadSqlOptionInf( RuntimeSectionGroup reload )
		{
			DataTable table = null;
			SqlOptionElementCollection latest = reload.SqlSettings.SqlOptionInf.Options;
			SqlOptionElementCollection current = PelvitiaCobol.Runtime.SqlSettings.SqlOptionInf.Options;
			if( sqlOptionInfNode != null )
			{
				table = GetTable( sqlOptionInfNode.FullPath );
			}
			else if( latest.Count > 0 )
			{
				CreateSqlOptionInfNode( reload.SqlSettings.SqlOptionInf );
				table = CreateTable( sqlOptionInfNode.FullPath );
				SetTableSchema( table, OptionElement );
			}
			else
			{
				return;
			}
			bool restart = true;
			while( restart )
			{
				restart = false;
				int count = current.Count;
				foreach( SqlOptionElement element in current )
				{
					if( latest[element.Name] == null )
					{
						if( table.Rows.Contains( element.Name ) )
						{
							DataRow row = table.Rows.Find( element.Name );
							if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
							{
								RemoveSqlOptionInfo( element.Name );
								if( count != current.Count )
								{
									restart = true;
									break;
								}
							}
						}
						current.Remove( element );
						if( count != current.Count )
						{
							restart = true;
							break;
						}
					}
				}
			}
			foreach( SqlOptionElement element in latest )
			{
				if( current[element.Name] == null )
				{
					if( !table.Rows.Contains( element.Name ) )
					{
						table.Rows.Add( new object[] { element.Name, element.Description } );
						TreeNode node = CreateSqlOptionElementNode( element.Name );
						DataTable optionTable = CreateTable( node.FullPath );
						SetTableSchema( optionTable, KeyValueElement );
						FillTable( optionTable, element.Informations );
					}
				}
				else
				{
					if( current[element.Name].Description != element.Description && table.Rows.Contains( element.Name ) )
					{
						DataRow row = table.Rows.Find( element.Name );
						if( row != null && ( row.RowState & DataRowState.Unchanged ) == DataRowState.Unchanged )
						{
							row["Description"] = element.Description;
						}
					}
					DataTable optionTable2 = null;
					KeyValueConfigurationCollection latest2 = element.Informations;
					KeyValueConfigurationCollection current2 = current[element.Name].Informations;
					TreeNode node2 = FindNode( sqlOptionInfNode, element.Name );
					if( node2 != null )
					{
						optionTable2 = GetTable( node2.FullPath );
					}
					else if( latest2.Count > 0 )
					{
						node2 = CreateSqlOptionElementNode( element.Name );
						optionTable2 = CreateTable( node2.FullPath );
						SetTableSchema( optionTable2, KeyValueElement );
						FillTable( optionTable2, latest2, false );
					}
					else
					{
						continue;
					}
					ReloadKeyValueSettings( latest2, current2, optionTable2 );
				}
			}
		}

		/// <summary>
		/// Returns the first direct child whose Name equals name, or null. Grandchildren are not
		/// searched.
		/// </summary>
		private TreeNode FindNode( TreeNode parent, string name )
		{
			TreeNode found = null;
			foreach( TreeNode node in parent.Nodes )
			{
				if( node.Name == name )
				{
					found = node;
					break;
				}
			}
			return found;
		}

		private void dataGridView1_DataSourceChanged( object sender, EventArgs e )
		{
			UpdateMenuStatus();
		}

		private void dataGridView1_CellBeginEdit( object sender, DataGridViewCellCancelEventArgs e )
		{
			UpdateDataGridViewContextMenuStatus( e.ColumnIndex, e.RowIndex );
		}

		private void reloadMenuItem_Click( object sender, EventArgs e )
		{
			ReloadConfig();
		}

		/// <summary>
		/// Showing the message box and closing it activates the form again. The reloading flag
		/// stops that second Activated from prompting a second time.
		/// </summary>
		private void MainForm_Activated( object sender, EventArgs e )
		{
			if( reloading )
			{
				return;
			}
			reloading = true;
			if( configFileName != null )
			{
				if( configLastUpdateTime < File.GetLastWriteTimeUtc( configFileName ) )
				{
					string message = Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.reloadMessage;
					if( MessageBox.Show( this, message, Pelvitia.COBOL.Tools.Configuration.UI.Properties.Resources.applicationTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation ) == DialogResult.OK )
					{
						ReloadConfig();
					}
					else
					{
						// Declining sets the timestamp to now, so the same write is not offered
						// again. A later write still triggers the prompt.
						configLastUpdateTime = DateTime.UtcNow;
					}
				}
			}
			reloading = false;
		}

		/// <summary>
		/// The import items are enabled only while their section has no node yet, so an import
		/// can't run on top of an existing section.
		/// </summary>
		private void fileMenuItem_Click( object sender, EventArgs e )
		{
			if( entrySettingsNode == null )
			{
				importEntryInfoFileMenuItem.Enabled = true;
			}
			else
			{
				importEntryInfoFileMenuItem.Enabled = false;
			}

			if( sqlSettingsNode == null )
			{
				importOdbcInfoFileMenuItem.Enabled = true;
			}
			else
			{
				importOdbcInfoFileMenuItem.Enabled = false;
			}
		}

		private void topicMenuItem_Click( object sender, EventArgs e )
		{
			// The warning suppression for CS0618 (obsolete member) covers only the two-argument
			// help call.
			this.SetWaitCursor();
#pragma warning disable 618
			this.GetHelp().DisplayTopicFromF1Keyword( "environmentsetup", true );
#pragma warning restore 618
			this.ResetWaitCursor();
		}

		private void indexMenuItem_Click( object sender, EventArgs e )
		{
			GetHelp().ShowIndex();
		}

		private void searchMenuItem_Click( object sender, EventArgs e )
		{
			GetHelp().ShowSearch();
		}

		/// <summary>
		/// Public entry point that shows a help topic for any keyword, wrapped in the wait cursor.
		/// </summary>
		public void DisplayHelpTopicFromF1Keyword( string keyword )
		{
			this.SetWaitCursor();
			GetHelp().DisplayTopicFromF1Keyword( keyword );
			this.ResetWaitCursor();
		}

		/// <summary>
		/// Maps the selected node to a help keyword. Children of the server list and option nodes
		/// share their parent's topic, connection pooling shares the SQL settings topic, and null
		/// or unmatched nodes fall back to the main topic.
		/// </summary>
		private void DefaultHelpRequested( TreeNode selectedNode )
		{
			if( selectedNode == null )
			{
				GetHelp().DisplayTopicFromF1Keyword( "environmentsetup.main" );
			}
			else if( selectedNode == environmentSettingsNode )
			{
				GetHelp().DisplayTopicFromF1Keyword( "setenvironmentvariable" );
			}
			else if( selectedNode == entrySettingsNode )
			{
				GetHelp().DisplayTopicFromF1Keyword( "setentryinformation" );
			}
			else if( ( selectedNode == sqlServerListNode ) || ( sqlServerListNode != null && selectedNode.Parent == sqlServerListNode ) )
			{
				GetHelp().DisplayTopicFromF1Keyword( "sql.serverList" );
			}
			else if( ( selectedNode == sqlOptionInfNode ) || ( sqlOptionInfNode != null && selectedNode.Parent == sqlOptionInfNode ) )
			{
				GetHelp().DisplayTopicFromF1Keyword( "sql.sqlOptionInf" );
			}
			else if( selectedNode == sqlDefaultInfNode )
			{
				GetHelp().DisplayTopicFromF1Keyword( "sql.sqlDefaultInf" );
			}
			else if( selectedNode == sqlConnectionScopeNode )
			{
				GetHelp().DisplayTopicFromF1Keyword( "sql.connectionScope" );
			}
			else if( selectedNode == sqlSettingsNode || selectedNode == sqlConnectionPoolingNode )
			{
				GetHelp().DisplayTopicFromF1Keyword( "sql.environmentsetuputility" );
			}
			else if( selectedNode == connectionStringsNode )
			{
				GetHelp().DisplayTopicFromF1Keyword( "sql.connectionstrings" );
			}
			else
			{
				GetHelp().DisplayTopicFromF1Keyword( "environmentsetup.main" );
			}
		}

		private void dataGridView1_HelpRequested( object sender, HelpEventArgs hlpevent )
		{
			this.SetWaitCursor();

			TreeNode selectedNode = treeView1.SelectedNode;

			// Uses the keyword last handed to simpleExplanation by ShowExplanation. For the SQL
			// default information node it is prefixed with the node text and a dot, so node text T
			// and keyword K give "T.K".
			string keyword = simpleExplanation.Keyword;
			if( keyword != null && keyword != string.Empty )
			{
				if( selectedNode == sqlDefaultInfNode )
				{
					GetHelp().DisplayTopicFromF1Keyword( sqlDefaultInfNode.Text + "." + keyword );
				}
				else
				{
					GetHelp().DisplayTopicFromF1Keyword( keyword );
				}
			}
			else
			{
				GetHelp().DisplayTopicFromF1Keyword( "environmentsetup.main" );
			}

			this.ResetWaitCursor();
			// Marking the event handled stops the help request from being passed on to parent
			// controls.
			hlpevent.Handled = true;
		}

		private void treeView1_HelpRequested( object sender, HelpEventArgs hlpevent )
		{
			this.SetWaitCursor();

			TreeNode selectedNode = treeView1.SelectedNode;
			DefaultHelpRequested( selectedNode );

			this.ResetWaitCursor();
			hlpevent.Handled = true;
		}

		/// <summary>
		/// OnDispose runs before the designer components and the base form are disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			OnDispose( disposing );
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
	}
}
