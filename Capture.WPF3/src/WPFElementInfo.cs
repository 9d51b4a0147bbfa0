namespace Capture.WPF3
{
    using System.Collections.Generic;
    using System.Windows;
    using Capture.DNET11;

    /// <summary>
    /// The element info is a utility class used in the construction of WPFElements.  It aggregates all of the specialized workings of
    /// the snapshotter in a central place, so that WPFElements can request the information they need without passing arcane args around.
    /// </summary>
    public class WPFElementInfo
    {
        public readonly FrameworkElement FrameworkElement;
        public readonly FrameworkElement WindowFrameworkElement;
        public readonly WindowHandleInfo WindowHandleInfo;
        public readonly SnapshotGenerator SnapshotGenerator;

        public readonly bool ForceCreation;

        public readonly string LogicalAddressByIndex = string.Empty;
        public readonly string LogicalAddressByAutomationId = string.Empty;
        public readonly string ControlId = string.Empty;

        private Dictionary<FrameworkElement, ClassNameIndices> childrenIndices = new Dictionary<FrameworkElement, ClassNameIndices>();

        private List<FrameworkElement> visualChildrenFrameworkElements = new List<FrameworkElement>();

        /// <summary>
        /// Initializes a new instance of the WPFElementInfo class.
        /// </summary>
        /// <param name="snapshotGenerator">The snapshot generator that is the parent to this element info,
        /// used for passing information about hosts and other snapshot level information.</param>
        /// <param name="frameworkElement">Frameworkelement for which the element info is being requested.</param>
        /// <param name="windowFrameworkElement">The frameworkelement that is the parent window to the current frameworkelement.</param>
        /// <param name="windowHandleInfo">HWND information for the winddow that has been snapshotted.</param>
        /// <param name="controlId">The control based path from the root element down to the control based on visual addresses.</param>
        public WPFElementInfo(SnapshotGenerator snapshotGenerator, 
            FrameworkElement frameworkElement, 
            FrameworkElement windowFrameworkElement, 
            WindowHandleInfo windowHandleInfo, 
            string controlId, 
            bool forceCreation) :
            this(snapshotGenerator, frameworkElement, windowFrameworkElement, windowHandleInfo, string.Empty, string.Empty, controlId, forceCreation)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WPFElementInfo class.
        /// </summary>
        /// <param name="snapshotGenerator">The snapshot generator that is the parent to this element info,
        /// used for passing information about hosts and other snapshot level information.</param>
        /// <param name="frameworkElement">Frameworkelement for which the element info is being requested.</param>
        /// <param name="windowFrameworkElement">The frameworkelement that is the parent window to the current frameworkelement.</param>
        /// <param name="windowHandleInfo">HWND information for the winddow that has been snapshotted.</param>
        /// <param name="logicalAddressByIndex">The control based path from the root element down to the control based on logical addresses.</param>
        /// <param name="logicalAddressByAutomationId">
        /// The control based path from the root element down to the control based on logical addresses using AutomationIds.
        /// When AutomationId is empty, index based addressing is used instead.
        /// </param>
        /// <param name="controlId">The control based path from the root element down to the control based on visual addresses.</param>
        public WPFElementInfo(SnapshotGenerator snapshotGenerator, 
            FrameworkElement frameworkElement, 
            FrameworkElement windowFrameworkElement, 
            WindowHandleInfo windowHandleInfo, 
            string logicalAddressByIndex, 
            string logicalAddressByAutomationId, 
            string controlId, 
            bool forceCreation)
        {
            this.SnapshotGenerator = snapshotGenerator;
            this.FrameworkElement = frameworkElement;
            this.WindowFrameworkElement = windowFrameworkElement;
            this.WindowHandleInfo = windowHandleInfo;
            this.LogicalAddressByIndex = logicalAddressByIndex;
            this.LogicalAddressByAutomationId = logicalAddressByAutomationId;
            this.ControlId = controlId;
            this.ForceCreation = forceCreation;

            // Counts are per class name and ignore case, and are kept separately for the logical
            // and visual trees. They give 1-based indices, for example the third Grid child gets
            // index 3.
            Dictionary<string, int> logicalChildrenClassCounts = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> visualChildrenClassCounts = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);

            // Populate the dictionaries responsible for tracking addressing, and add information for the children to the local store
            // to make actually getting the child elements infos easier.
            foreach (object elementAsObject in System.Windows.LogicalTreeHelper.GetChildren(frameworkElement))
            {
                FrameworkElement childFrameworkElement = elementAsObject as FrameworkElement;
                if (childFrameworkElement != null)
                {
                    string childClassName = childFrameworkElement.GetType().Name;
                    int classIndex = this.UpdateClassCounts(logicalChildrenClassCounts, childClassName);
                    this.UpdateChildLogicalClassNameIndex(childFrameworkElement, classIndex);
                }
            }

            // Only visual children that are FrameworkElements are walked. Logical-only children
            // get indices but are never visited through this list.
            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(frameworkElement);
            for (int childIndex = 0; childIndex < childrenCount; childIndex++)
            {
                FrameworkElement childFrameworkElement = System.Windows.Media.VisualTreeHelper.GetChild(frameworkElement, childIndex) as FrameworkElement;
                if (childFrameworkElement != null)
                {
                    string childClassName = childFrameworkElement.GetType().Name;
                    int classIndex = this.UpdateClassCounts(visualChildrenClassCounts, childClassName);
                    this.UpdateChildVisualClassNameIndex(childFrameworkElement, classIndex);
                    this.visualChildrenFrameworkElements.Add(childFrameworkElement);
                }
            }
        }

        /// <summary>
        /// Gets a list of frameworkelements that make up the children of the frameworkelement for which this element info was retrieved.
        /// Because elements have both visual and logical addresses, the elements were gathered using the visual tree and are considered visual children.
        /// </summary>
        public IEnumerable<FrameworkElement> VisualChildrenFrameworkElements
        {
            get
            {
                return this.visualChildrenFrameworkElements;
            }
        }

        /// <summary>
        /// Gets the class name indices for the specified child (meaning whether it's the first Grid on the page).
        /// </summary>
        /// <param name="childFrameworkElement">The framework element for which to query the index.</param>
        /// <returns>The visual and logical class name indices for the specified framework element.</returns>
        public ClassNameIndices GetChildClassNameIndices(FrameworkElement childFrameworkElement)
        {
            ClassNameIndices classNameIndices = null;

            if (this.childrenIndices.ContainsKey(childFrameworkElement))
            {
                classNameIndices = this.childrenIndices[childFrameworkElement];
            }
            else
            {
                classNameIndices = new ClassNameIndices();
            }

            return classNameIndices;
        }
        /// <summary>
        /// The logical and visual updates each keep the other index. An element found in only one
        /// tree has 0 for the other.
        /// </summary>
        private void UpdateChildLogicalClassNameIndex(FrameworkElement childFrameworkElement, int logicalClassNameIndex)
        {
            if (childFrameworkElement != null)
            {
                int visualIndex = 0;
                if (this.childrenIndices.ContainsKey(childFrameworkElement))
                {
                    visualIndex = this.childrenIndices[childFrameworkElement].VisualClassNameIndex;
                }

                ClassNameIndices dimensions = new ClassNameIndices(logicalClassNameIndex, visualIndex);
                this.childrenIndices[childFrameworkElement] = dimensions;
            }
        }

        private void UpdateChildVisualClassNameIndex(FrameworkElement childFrameworkElement, int visualClassNameIndex)
        {
            if (childFrameworkElement != null)
            {
                int logicalIndex = 0;
                if (this.childrenIndices.ContainsKey(childFrameworkElement))
                {
                    logicalIndex = this.childrenIndices[childFrameworkElement].LogicalClassNameIndex;
                }

                ClassNameIndices dimensions = new ClassNameIndices(logicalIndex, visualClassNameIndex);
                this.childrenIndices[childFrameworkElement] = dimensions;
            }
        }

        private int UpdateClassCounts(Dictionary<string, int> classCounts, string className)
        {
            if (classCounts.ContainsKey(className))
            {
                classCounts[className]++;
            }
            else
            {
                classCounts[className] = 1;
            }

            return classCounts[className];
        }
    }
}
