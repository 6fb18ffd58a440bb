/*
 * Exporting must raise no exception in a GLib handler; the catching handler is attached only
 * around the menu activation and removed before the assertion.
 */
using System;
using Xunit;

namespace LessonPlanGtk.Tests
{
	public class ExportTest
	{
		[Fact]
		public void ExportObtainsTheServiceManager ()
		{
			MainForm myForm = Gui.Start ();
			Exception myError = null;
			GLib.UnhandledExceptionHandler myCatch = myArgs => myError = (Exception) myArgs.ExceptionObject;
			GLib.ExceptionManager.UnhandledException += myCatch;

			myForm.FileItem.ItemExport.Activate ();

			GLib.ExceptionManager.UnhandledException -= myCatch;
			Assert.Null (myError);
			myForm.Destroy ();
		}
	}
}
