/*
 * Fills a read-only grid with one row per use-log entry (user, time, macro, revision) and scrolls
 * to the newest row at the bottom.
 */
using System;
using System.Windows.Forms;

namespace BridaDor
{
	partial class UseHistoryForm : Form
	{
		public UseHistoryForm( LogFile logFile )
		{
			if( logFile == null )
				throw new ArgumentNullException();

			this.InitializeComponent();

			var values = new object[4];
			foreach( UseLogItem item in logFile.UseLogs )
			{
				values[0] = item.User;
				values[1] = item.DateTime;
				values[2] = item.Macro;
				values[3] = item.Revision;
				this._dataGridView.Rows.Add( values );
			}
			// The guard avoids setting the scroll index to -1 when the grid is empty.
			if( 0 < this._dataGridView.RowCount )
				this._dataGridView.FirstDisplayedScrollingRowIndex = this._dataGridView.RowCount - 1;
		}
	}
}
