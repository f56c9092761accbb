using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace BridaDor
{
	[ExcludeFromCodeCoverage]
	partial class UseHistoryForm
	{
		#region Components

		private DataGridView _dataGridView;
		private Button _buttonClose;
		private DataGridViewTextBoxColumn _user;
		private DataGridViewTextBoxColumn _date;
		private DataGridViewTextBoxColumn _macro;
		private DataGridViewTextBoxColumn _revision;

		#endregion Components
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._dataGridView = new System.Windows.Forms.DataGridView();
			this._buttonClose = new System.Windows.Forms.Button();
			this._user = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._date = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._macro = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._revision = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// _dataGridView
			// 
			this._dataGridView.AllowUserToAddRows = false;
			this._dataGridView.AllowUserToDeleteRows = false;
			this._dataGridView.AllowUserToResizeRows = false;
			this._dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._user,
            this._date,
            this._macro,
            this._revision});
			this._dataGridView.Location = new System.Drawing.Point(0, 0);
			this._dataGridView.MultiSelect = false;
			this._dataGridView.Name = "_dataGridView";
			this._dataGridView.ReadOnly = true;
			this._dataGridView.RowHeadersVisible = false;
			this._dataGridView.Size = new System.Drawing.Size(430, 529);
			this._dataGridView.TabIndex = 0;
			// 
			// _buttonClose
			// 
			this._buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonClose.Location = new System.Drawing.Point(343, 535);
			this._buttonClose.Name = "_buttonClose";
			this._buttonClose.Size = new System.Drawing.Size(75, 23);
			this._buttonClose.TabIndex = 1;
			this._buttonClose.Text = "Close";
			this._buttonClose.UseVisualStyleBackColor = true;
			// 
			// _user
			// 
			this._user.HeaderText = "User";
			this._user.Name = "_user";
			this._user.ReadOnly = true;
			// 
			// _date
			// 
			this._date.HeaderText = "Date";
			this._date.Name = "_date";
			this._date.ReadOnly = true;
			this._date.Width = 140;
			// 
			// _macro
			// 
			this._macro.HeaderText = "Macro";
			this._macro.Name = "_macro";
			this._macro.ReadOnly = true;
			// 
			// _revision
			// 
			this._revision.HeaderText = "Revision";
			this._revision.Name = "_revision";
			this._revision.ReadOnly = true;
			this._revision.Width = 70;
			// 
			// UseHistoryForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._buttonClose;
			this.ClientSize = new System.Drawing.Size(430, 564);
			this.Controls.Add(this._buttonClose);
			this.Controls.Add(this._dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "UseHistoryForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Use History";
			((System.ComponentModel.ISupportInitialize)(this._dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code
	}
}
