/*
 * Creates a Windows shortcut (.lnk) file through the WScript.Shell COM object, using late binding.
 * The caller sets LinkPath, TargetPath, Arguments and Description, then calls Save. Save opens a
 * shortcut object for LinkPath, copies the three other values onto it, and writes it to disk.
 * Nothing is written before Save is called.
 */
using System;
using System.Reflection;

namespace BridaDor
{
	internal class ShortcutCreator
	{
		#region Fields

		private string _linkPath;
		private string _targetPath;
		private string _arguments;
		private string _description;

		#endregion Fields
		#region Properties

		public string LinkPath
		{
			get { return this._linkPath; }
			set { this._linkPath = value; }
		}

		public string TargetPath
		{
			get { return this._targetPath; }
			set { this._targetPath = value; }
		}

		public string Arguments
		{
			get { return this._arguments; }
			set { this._arguments = value; }
		}

		public string Description
		{
			get { return this._description; }
			set { this._description = value; }
		}

		public string FileExtension
		{
			get { return ".lnk"; }
		}

		#endregion Properties
		#region Construction

		public ShortcutCreator()
		{
		}

		#endregion Construction
		#region Methods

		private object InvokeMember( object obj, BindingFlags flags, string name )
		{
			return obj.GetType().InvokeMember( name, flags, null, obj, null );
		}

		/// <summary>
		/// Wraps a single argument in an array. A call with no fourth argument binds to the
		/// overload without an array, so "Save" is invoked with no arguments.
		/// </summary>
		private object InvokeMember( object obj, BindingFlags flags, string name, object arg = null )
		{
			return obj.GetType().InvokeMember( name, flags, null, obj, new object[] { arg } );
		}

		public void Save()
		{
			// If the ProgID is not registered, GetTypeFromProgID returns null and CreateInstance
			// throws.
			object shell = Activator.CreateInstance( Type.GetTypeFromProgID( "WScript.Shell" ) );
			object link = InvokeMember( shell, BindingFlags.InvokeMethod, "CreateShortcut", this._linkPath );
			InvokeMember( link, BindingFlags.SetProperty, "TargetPath", this._targetPath );
			InvokeMember( link, BindingFlags.SetProperty, "Arguments", this._arguments );
			InvokeMember( link, BindingFlags.SetProperty, "Description", this._description );
			InvokeMember( link, BindingFlags.InvokeMethod, "Save" );
		}
		
		#endregion Methods
	}
}
