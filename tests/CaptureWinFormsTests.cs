/*
 * Tests how the capture core works with the Windows Forms capture module on real controls. Each
 * test first creates a Form so window handles exist, then calls DNETCaptureModule, the module
 * collection or WinFormsCaptureModule11 directly. Elements are put into the shared
 * CapturedInfo.Instance before capture, so the core reuses them and their write flags. The
 * "Capture" collection keeps these tests from running at the same time as the core tests that use
 * the same registry.
 */
using System;
using System.Windows.Forms;
using Capture.DNET11;
using Capture.WinForms11;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What of the Windows Forms capture module runs without Win32: the core's entry points on
    /// elements the module makes (needs an X display, e.g. Xvfb).
    /// </summary>
    [Collection("Capture")]
    public class CaptureWinFormsTests
    {
        [Fact]
        public void CapturedElementIsHandedOnPostProcessedAndDeleted()
        {
            using (Form form = new Form())
            {
                ComboBox comboBox = new ComboBox();
                form.Controls.Add(comboBox);
                // Showing the form creates the native handles of the form and the combo box, which
                // the capture calls below use.
                form.Show();

                DNETCaptureModule captureModule = new DNETCaptureModule();
                // An element already captured for a window is reused, with its own write flags.
                AssertCaptured(captureModule, new CaptureComboBox(comboBox), comboBox.Handle, true, false);
                AssertCaptured(captureModule, new CaptureNothing(form.Handle.ToString()), form.Handle, false, false);
            }
        }

        private static void AssertCaptured(DNETCaptureModule captureModule, CaptureElement element,
            IntPtr windowHandle, bool expectedWriteSelf, bool expectedWriteWinAPIChildren)
        {
            // Putting the element in first means CaptureNETControl finds it by handle and returns
            // its own write flags instead of creating a new element.
            CapturedInfo.Instance.AddCaptureElement(element, windowHandle);

            string token;
            bool writeSelf, writeWinAPIChildren;
            Assert.Equal(0, captureModule.CaptureNETControl(windowHandle, IntPtr.Zero, out token,
                out writeSelf, out writeWinAPIChildren));
            Assert.Equal(windowHandle.ToString(), token);
            Assert.Equal(expectedWriteSelf, writeSelf);
            Assert.Equal(expectedWriteWinAPIChildren, writeWinAPIChildren);

            // Post-processing and deleting both go through the token. After deletion the registry
            // no longer holds the element.
            Assert.Equal(0, captureModule.PostProcessNETControl(token));
            Assert.Equal(0, captureModule.DeleteNETControl(token));
            Assert.Null(CapturedInfo.Instance.GetCaptureElement(token));
        }

        [Fact]
        public void CoreLoadsTheWinFormsModuleFromBesideItself()
        {
            using (Form form = new Form())
            {
                string dllPath = AppDomain.CurrentDomain.BaseDirectory;
                CaptureModuleWrapper winFormsWrapper = null;
                // Passing null as the override list gives the built-in wrappers. If several
                // wrappers report that they handle this process, the last one found is kept; if
                // none does, the variable stays null and the assertion below fails with a
                // NullReferenceException.
                foreach (CaptureModuleWrapper wrapper in CaptureModuleCollection.GetInstance(dllPath, null).CaptureModuleWrappers)
                {
                    if (wrapper.HandlesTargetProcess())
                    {
                        winFormsWrapper = wrapper;
                    }
                }

                // GetCaptureModule is given the application base folder, where the Windows Forms
                // module's assembly is expected next to the core.
                Assert.IsType<WinFormsCaptureModule11>(winFormsWrapper.GetCaptureModule(dllPath));
            }
        }

        [Fact]
        public void WinFormsModuleWritesNoHTML()
        {
            using (Form form = new Form())
            {
                WinFormsCaptureModule11 module = new WinFormsCaptureModule11(AppDomain.CurrentDomain.BaseDirectory);
                // Passing IntPtr.Zero as the stream is enough here, because the method is expected
                // to write nothing and return 0.
                Assert.Equal(0, module.WriteControlHTML(form.Handle, IntPtr.Zero, form.Handle.ToString()));
            }
        }
    }
}
