using System;
using System.Windows.Forms;

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
	/// <summary>
	/// Starts the Duplicate Root Folder Detector for App-V.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The program's entry point.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// Must run before the first window is created; false selects GDI-based text rendering
			// for controls.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
