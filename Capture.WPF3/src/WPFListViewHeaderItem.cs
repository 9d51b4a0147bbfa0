namespace Capture.WPF3
{
    using System;
    using System.Windows.Controls;
    using Capture.DNET11;

    /// <summary>
    /// Class which represents a header item in the WPF auto test framework.
    /// </summary>
    public class WPFListViewHeaderItem : WPFButtonBase
    {
        /// <summary>
        /// Initializes a new instance of the WPFListViewHeaderItem class.
        /// </summary>
        /// <param name="elementInfo">Element info is a utility class used in the construction of WPFElements.</param>
        public WPFListViewHeaderItem(WPFElementInfo elementInfo) :
            base(elementInfo, "ListViewHeaderItem")
        {
        }

        /// <summary>
        /// Collects the necessary information for a WPFListViewHeaderItem from the target application.
        /// </summary>
        /// <param name="captureConfigHandle">Handle to the capture configuration.</param>
        /// <returns>0 if successful, non-zero otherwise.</returns>
        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int result = base.CollectInformation(captureConfigHandle);
            if (result == 0)
            {
                #region WPF ListViewHeaderItem Column Index property

                // Stays -1 unless the header sits directly in a GridViewHeaderRowPresenter.
                // IndexOf also returns -1 when the column is not in its Columns.
                int headerIndex = -1;
                if (this.elementInfo.FrameworkElement is GridViewColumnHeader
                    && this.elementInfo.FrameworkElement.Parent != null
                    && this.elementInfo.FrameworkElement.Parent is GridViewHeaderRowPresenter)
                {
                    GridViewColumn column = (this.elementInfo.FrameworkElement as GridViewColumnHeader).Column;
                    headerIndex = (this.elementInfo.FrameworkElement.Parent as GridViewHeaderRowPresenter).Columns.IndexOf(column);
                }

                this.AddProperty("Column Index", false, headerIndex);
                #endregion
            }

            return result;
        }
    }
}
