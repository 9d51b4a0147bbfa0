using System;
using System.Windows.Forms;
using Capture.DNET11;

namespace Example
{
    /// <summary>
    /// Drives the capture core as the recorder would, on a form of this process:
    /// Example capture [module folder]. The folder defaults to this program's own, where
    /// Capture.DNET11.dll and Capture.WinForms11.dll are placed by the build.
    /// </summary>
    public static class CaptureExample
    {
        public static int Run(string[] args)
        {
            string dllPath = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;

            using (Form form = new Form())
            {
                form.Text = "Capture example";
                Button button = new Button();
                button.Text = "OK";
                TextBox textBox = new TextBox();
                textBox.Text = "some text";
                textBox.Top = 40;
                CheckBox checkBox = new CheckBox();
                checkBox.Text = "Checked";
                checkBox.Checked = true;
                checkBox.Top = 80;
                form.Controls.AddRange(new Control[] { button, textBox, checkBox });
                form.Show();
                Application.DoEvents();

                IntPtr windowHandle = form.Handle;
                Console.WriteLine("form shown, window handle " + windowHandle);

                // The recorder hands over its capture configuration and XML stream; it has none
                // here, so both handles are zero.
                DNETCaptureModule captureModule = new DNETCaptureModule();
                string controlToken = string.Empty;
                Report("SetDllPath(" + dllPath + ")", () => captureModule.SetDllPath(dllPath));
                Report("IsNETControl", () =>
                {
                    bool isNETControl;
                    int result = captureModule.IsNETControl(windowHandle, out isNETControl);
                    Console.WriteLine("  isNETControl = " + isNETControl);
                    return result;
                });
                Report("CaptureNETControl", () =>
                {
                    bool writeSelf, writeWinAPIChildren;
                    int result = captureModule.CaptureNETControl(windowHandle, IntPtr.Zero, out controlToken,
                        out writeSelf, out writeWinAPIChildren);
                    Console.WriteLine("  token = \"" + controlToken + "\", writeSelf = " + writeSelf
                        + ", writeWinAPIChildren = " + writeWinAPIChildren);
                    return result;
                });
                Report("PostProcessNETControl", () => captureModule.PostProcessNETControl(controlToken));
                Report("WriteControlHTML", () => captureModule.WriteControlHTML(windowHandle, IntPtr.Zero, windowHandle.ToString()));
                Report("DeleteNETControl", () => captureModule.DeleteNETControl(controlToken));
            }
            return 0;
        }

        /// <summary>
        /// Prints the call's return code, or the exception that ended it (a Windows or recorder
        /// DLL that is not there).
        /// </summary>
        private static void Report(string call, Func<int> action)
        {
            try
            {
                Console.WriteLine(call + " -> " + action());
            }
            catch (Exception e)
            {
                Console.WriteLine(call + " -> " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
