using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace BridaDor
{
	[ExcludeFromCodeCoverage]
	partial class SelectMacroForm
	{
		static class ImageIndex
		{
			public const int LocalMacro = 0;
			public const int InstalledMacro = 1;
			public const int NewRemoteMacro = 2;
			public const int OldRemoteMacro = 3;
		}

		#region Components

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private Label _label;
		private Button _buttonOk;
		private TreeView _treeViewMacros;
		private ImageList _imageList;
		private Button _buttonShowHistory;
		private TableLayoutPanel _buttonLayoutPanel;
		private Button _buttonSelectRepository;
		private ToolTip _toolTip;
		private Button _buttonUninstallAll;

		#endregion Components
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMacroForm));
			this._label = new System.Windows.Forms.Label();
			this._buttonOk = new System.Windows.Forms.Button();
			this._treeViewMacros = new System.Windows.Forms.TreeView();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._buttonShowHistory = new System.Windows.Forms.Button();
			this._buttonLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._buttonUninstallAll = new System.Windows.Forms.Button();
			this._buttonSelectRepository = new System.Windows.Forms.Button();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this._buttonLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _label
			// 
			this._label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._label.Location = new System.Drawing.Point(12, 9);
			this._label.Name = "_label";
			this._label.Size = new System.Drawing.Size(310, 17);
			this._label.TabIndex = 0;
			this._label.Text = "Please select the macro you would like to start:";
			// 
			// _buttonOk
			// 
			this._buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonOk.Enabled = false;
			this._buttonOk.Location = new System.Drawing.Point(1, 0);
			this._buttonOk.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this._buttonOk.Name = "_buttonOk";
			this._buttonOk.Size = new System.Drawing.Size(77, 23);
			this._buttonOk.TabIndex = 0;
			this._buttonOk.Text = "OK";
			this._buttonOk.UseVisualStyleBackColor = true;
			this._buttonOk.Click += new System.EventHandler(this.OkClick);
			// 
			// _treeViewMacros
			// 
			this._treeViewMacros.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._treeViewMacros.HideSelection = false;
			this._treeViewMacros.ImageIndex = 0;
			this._treeViewMacros.ImageList = this._imageList;
			this._treeViewMacros.Location = new System.Drawing.Point(9, 29);
			this._treeViewMacros.Name = "_treeViewMacros";
			this._treeViewMacros.SelectedImageIndex = 0;
			this._treeViewMacros.Size = new System.Drawing.Size(316, 265);
			this._treeViewMacros.TabIndex = 1;
			this._treeViewMacros.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SelectedMacroChanged);
			this._treeViewMacros.MouseLeave += new System.EventHandler(this.TreeViewMouseLeave);
			this._treeViewMacros.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TreeViewMouseMove);
			// 
			// _imageList
			// 
			this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			this._imageList.Images.SetKeyName(0, "LocalMacro.PNG");
			this._imageList.Images.SetKeyName(1, "InstalledMacro.PNG");
			this._imageList.Images.SetKeyName(2, "NewRemoteMacro.PNG");
			this._imageList.Images.SetKeyName(3, "OldRemoteMacro.PNG");
			// 
			// _buttonShowHistory
			// 
			this._buttonShowHistory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonShowHistory.Location = new System.Drawing.Point(80, 0);
			this._buttonShowHistory.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this._buttonShowHistory.Name = "_buttonShowHistory";
			this._buttonShowHistory.Size = new System.Drawing.Size(77, 23);
			this._buttonShowHistory.TabIndex = 1;
			this._buttonShowHistory.Text = "Show History";
			this._buttonShowHistory.UseVisualStyleBackColor = true;
			this._buttonShowHistory.Click += new System.EventHandler(this.ShowHistoryClick);
			// 
			// _buttonLayoutPanel
			// 
			this._buttonLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonLayoutPanel.ColumnCount = 4;
			this._buttonLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this._buttonLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this._buttonLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this._buttonLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this._buttonLayoutPanel.Controls.Add(this._buttonUninstallAll, 3, 0);
			this._buttonLayoutPanel.Controls.Add(this._buttonOk, 0, 0);
			this._buttonLayoutPanel.Controls.Add(this._buttonShowHistory, 1, 0);
			this._buttonLayoutPanel.Controls.Add(this._buttonSelectRepository, 2, 0);
			this._buttonLayoutPanel.Location = new System.Drawing.Point(9, 300);
			this._buttonLayoutPanel.Name = "_buttonLayoutPanel";
			this._buttonLayoutPanel.RowCount = 1;
			this._buttonLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this._buttonLayoutPanel.Size = new System.Drawing.Size(316, 23);
			this._buttonLayoutPanel.TabIndex = 6;
			// 
			// _buttonUninstallAll
			// 
			this._buttonUninstallAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonUninstallAll.Enabled = false;
			this._buttonUninstallAll.Location = new System.Drawing.Point(238, 0);
			this._buttonUninstallAll.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this._buttonUninstallAll.Name = "_buttonUninstallAll";
			this._buttonUninstallAll.Size = new System.Drawing.Size(77, 23);
			this._buttonUninstallAll.TabIndex = 3;
			this._buttonUninstallAll.Text = "Uninstall All";
			this._buttonUninstallAll.UseVisualStyleBackColor = true;
			this._buttonUninstallAll.Click += new System.EventHandler(this.UninstallAllClick);
			// 
			// _buttonSelectRepository
			// 
			this._buttonSelectRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonSelectRepository.Location = new System.Drawing.Point(159, 0);
			this._buttonSelectRepository.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
			this._buttonSelectRepository.Name = "_buttonSelectRepository";
			this._buttonSelectRepository.Size = new System.Drawing.Size(77, 23);
			this._buttonSelectRepository.TabIndex = 2;
			this._buttonSelectRepository.Text = "Repository";
			this._buttonSelectRepository.UseVisualStyleBackColor = true;
			this._buttonSelectRepository.Click += new System.EventHandler(this.SelectRepositoryClick);
			// 
			// _toolTip
			// 
			this._toolTip.AutomaticDelay = 1000;
			this._toolTip.AutoPopDelay = 10000;
			this._toolTip.InitialDelay = 1000;
			this._toolTip.ReshowDelay = 1000;
			// 
			// SelectMacroForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(334, 332);
			this.Controls.Add(this._buttonLayoutPanel);
			this.Controls.Add(this._treeViewMacros);
			this.Controls.Add(this._label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimumSize = new System.Drawing.Size(342, 137);
			this.Name = "SelectMacroForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Macro";
			this._buttonLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code
	}
}
