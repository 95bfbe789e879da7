using System;
using System.Windows.Forms;

namespace IxriVia.Utilities.Exceptions
{
    /// <summary>
    /// Handles exceptions thrown in other threads.
    /// Always install this class as exception handler to catch
    /// serious problems. When the exception handler is installed
    /// you can safely do a MessageBox.Show in any thread anywhere
    /// in the code without risking throwing exceptions that land
    /// you in deep trouble :).
    /// </summary>
    public class ExceptionHandler
    {
        /// <summary>
        /// Install the exception handler as handler for all exceptions
        /// thrown by Control.Invoke calls and messages.
        /// You will still need to handle your own exceptions in threads
        /// with the System.Threading.Thread namespace as this event
        /// handler will not respond to anything than the main loops.
        /// </summary>
        public static void Install()
        {
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(DefaultExceptionHandler);
            // CatchException sends UI-thread exceptions to ThreadException instead of ending the
            // process.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        }

        /// <summary>
        /// An alternative exception handler that will allow you to
        /// show MessageBoxes in your own event handlers. Like the default
        /// this will still allow you to keep the program running.
        /// </summary>
        /// <param name="e"></param>
        public static void HandleException(Exception e)
        {
            DialogResult result = DialogResult.Cancel;

            try
            {
                string question = e.Message;
				// A full stop is added so the text reads as a sentence before the appended prompt.
				if (!question.EndsWith(".") && !question.EndsWith("!"))
				{
					question += ".";
				}
				// Only these two types show the stack trace and offer Cancel to quit; others just
				// show OK and keep running.
				if (e is NullReferenceException || e is DivideByZeroException)
                    result = MessageBox.Show(question + "\nClick Cancel to terminate the application.\n\n" + e.ToString() + e.StackTrace,
                        "Fatal error",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Stop);
                else
                    result = MessageBox.Show(question,
                        "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch
            {
                // If showing the dialog fails, the application is closed even when the fallback
                // message also fails.
                try
                {
                    MessageBox.Show("Fatal Error. The application will terminate.", 
                        "Fatal Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                }
            }

            // Exits the program when the user clicks Cancel.
            if (result == DialogResult.Cancel)
                Application.Exit();
        }

        private static void DefaultExceptionHandler(
            object sender, System.Threading.ThreadExceptionEventArgs t)
        {
            HandleException(t.Exception);
        }
    }
}
