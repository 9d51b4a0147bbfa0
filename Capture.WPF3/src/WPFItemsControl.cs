using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Capture.DNET11;

namespace Capture.WPF3
{
    /// <summary>
    /// Captures an ItemsControl: item count, selection, and item containers created on purpose for
    /// selected items that virtualization has not built yet.
    /// </summary>
    public class WPFItemsControl : WPFControl
    {
        protected bool isGenericItemsControl = false;
        /// <summary>
        /// Recorded when containers are generated, so it reflects the panel at that moment and not
        /// later scrolling.
        /// </summary>
        protected int visibleItemsCount = 0; // at the time when generation occurs

        public WPFItemsControl(WPFElementInfo elementInfo) : this(elementInfo, "ListBox")
        {
            // Set only by this constructor; subclasses pass their own archetype and keep the false
            // default, so only plain ItemsControls get their children wrapped as implicit items.
            isGenericItemsControl = true;
        }

        /// <summary>
        /// Keyed by item index, so a selected item is generated and captured at most once per
        /// control.
        /// </summary>
        protected Dictionary<int, WPFElement> processedItems = new Dictionary<int, WPFElement>();
        public WPFItemsControl(WPFElementInfo elementInfo, string archetype) : base(elementInfo, archetype)
        {
        }

        public override bool IsFocused()
        {
            // Focus inside an item, or mouse capture held by an item, counts as focus of the whole
            // control.
            return base.IsFocused() || ElementInfo.FrameworkElement.IsKeyboardFocusWithin || ElementInfo.FrameworkElement.IsMouseCaptureWithin;
        }

        public override int CollectInformation(IntPtr captureConfigHandle)
        {
            int returnCode = base.CollectInformation(captureConfigHandle);

            if (returnCode == 0)
            {
                ItemsControl itemsControl = ElementInfo.FrameworkElement as ItemsControl;

                // Number of items
                int numOfItems = itemsControl.Items.Count;
                AddProperty("Number of Items", false, numOfItems);

                // Multiple selections
                bool multiSelect = IsMultiSelect();
                AddProperty("Multiple Selections", false, multiSelect);

                // Selected items
                IList selectedItems = GetSelectedItems();

                // The result of CaptureSelectedItems becomes the return code, so a failure while
                // generating a selected item fails the whole collection.
                returnCode = CaptureSelectedItems(selectedItems);
            }

            return returnCode;
        }

        /// <summary>
        /// Returns a collection of selected children items
        /// </summary>
        /// <returns></returns>
        protected virtual IList GetSelectedItems()
        {
            // System.Windows.Controls.ItemsControl doesn't support selected items but ListBox does
            return new List<object>();
        }

        protected virtual string GetItemArchetype()
        {
            return "ListBoxItem";
        }

        protected virtual Type[] GetItemTypes()
        {
            return new Type[] { typeof(WPFListBoxItem) };
        }

        /// <summary>
        /// Explicitly generates selected items by items control which have not been generated yet
        /// </summary>
        /// <param name="itemsToCapture"></param>
        /// <returns></returns>
        public virtual int CaptureSelectedItems(IList itemsToCapture)
        {
            int returnCode = 0;
         
            //is acceptable to be zero
            if (itemsToCapture.Count > 0)
            {
                ItemsControl itemsControl = ElementInfo.FrameworkElement as ItemsControl;

                int index = -1;

                // May be null when the items panel does not virtualize; generated containers are
                // then left outside any panel.
                VirtualizingPanel virtualizingPanel = FindFirstInVisualTree<VirtualizingPanel>(itemsControl);
                List<int> explicitlyGeneratedItemsIndexes = new List<int>();
                foreach (object item in itemsToCapture)
                {
                    index = itemsControl.Items.IndexOf(item);

                    // Items not found in Items (-1) and indexes already processed are skipped.
                    if (index != -1 && processedItems.ContainsKey(index) == false)
                    {
                        //apply logic only to item that are not generated from Items property
                        var itemContainer = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;

                        // Only items whose container does not exist are generated; realized
                        // containers are captured by the normal tree walk.
                        if (itemContainer == null)
                        {
                            WPFElement generatedElement = null;
                            returnCode = CaptureItemByIndex(index, virtualizingPanel, explicitlyGeneratedItemsIndexes, ref generatedElement);
                            if (returnCode != 0)
                            {
                                // Stops at the first failure, but the panel is still invalidated
                                // below.
                                break;
                            }

                            // A container made off screen is reported as not visible; it is forced
                            // visible so the selected item is recorded like a visible one.
                            if (generatedElement.IsVisible() == false)
                            {
                              generatedElement.RecursivelySetVisibleOfTheElement();
                            }

                            processedItems.Add(index, generatedElement);
                        }
                    }
                }
                // Always runs after the loop so the panel re-measures and drops the extra
                // containers, even after a break.
                RemoveVirtualizedGeneratedItemContainers(virtualizingPanel);
            }

            return returnCode;
        }

        // Captures generated item or explicitly generates item
        protected int CaptureItemByIndex(int index, VirtualizingPanel virtualizingPanel, List<int> explicitlyGeneratedItemsIndexes, ref WPFElement generatedElement)
        {
            int returnCode = 0;
            generatedElement = null;

            ItemsControl itemsControl = ElementInfo.FrameworkElement as ItemsControl;

            // An index outside 0..Count-1 returns 0 and leaves generatedElement null.
            if (index >= 0 && index < itemsControl.Items.Count)
            {
                // Try to get generated container item

                FrameworkElement containerItem = null;

                // We should call ApplyTemplate on the item only if we suppose that container item wasn't generated otherwise, it will be called during next call of ContainerFromIndex.ApplyTemplate()
                if (itemsControl.Items[index] is ListBoxItem || itemsControl.Items[index] is TabItem || itemsControl.Items[index] is MenuItem || itemsControl.Items[index] is TreeViewItem)
                {
                    containerItem = itemsControl.Items[index] as FrameworkElement;
                    if (containerItem is ContentControl)
                    {
                        RecursivelyApplyTemplate(containerItem);
                    }
                }
                else if (itemsControl.ItemContainerGenerator != null)
                {
                    containerItem = itemsControl.ItemContainerGenerator.ContainerFromItem(itemsControl.Items[index]) as FrameworkElement;
                }

                #region Container is not generated 
                // If container is not generated, we should generate it explicitly
                // Generated item containers should be removed after we finish with them
                if (containerItem == null)
                {
                    containerItem = ExplicitlyGenerateItemContainer<FrameworkElement>(index, itemsControl);
                    if (containerItem != null)
                    {
                        if (virtualizingPanel != null)
                        {
                            IItemContainerGenerator generator = itemsControl.ItemContainerGenerator;

                            // Get the generator position of the first visible element in the realized elements
                            GeneratorPosition position = generator.GeneratorPositionFromIndex(index);

                            // Correct the position if this is new item which is added. The generated item container might be located to the next position since we don't call generating of next or previous item containers nearby
                            int insertionIndex = position.Index;
                            if (position.Offset != 0)
                            {
                                insertionIndex++;
                            }

                            AddItemContainersToVisualTreeOfVirtualPanel(virtualizingPanel, containerItem, insertionIndex);
                        }

                        // The template must be applied before the element is captured, because the
                        // visual tree under the container is empty until then.
                        if ((returnCode = RecursivelyApplyTemplate(containerItem)) == 0)
                        {
                            explicitlyGeneratedItemsIndexes.Add(index);
                        }
                    }
                }
                #endregion

                if (returnCode == 0 && containerItem != null)
                {
                    returnCode = CreateWPFElementForItemContainer(containerItem, true, index, ref generatedElement);
                }
            }

            return returnCode;
        }

        protected virtual bool IsMultiSelect()
        {
            return false;
        }

        public virtual int CreateWPFElementForItemContainer(FrameworkElement containerItem, bool isRequested, int index, ref WPFElement generatedElement)
        {
            // Item ids are thisId/ItemArchetype[n] with n counting from 1, so index 4 gives "[5]".
            string controlIdForContainerItem = string.Format("{0}/{1}[{2}]", controlID, GetItemArchetype(), (index + 1));

            WPFElementInfo elementInfoForContainerItem = new WPFElementInfo(ElementInfo.SnapshotGenerator, containerItem, ElementInfo.FrameworkElement, ElementInfo.WindowHandleInfo, controlIdForContainerItem, true);
            // ProcessFrameworkElement must run first; the wrapper and index steps below read the
            // element it creates.
            int returnCode = ElementInfo.SnapshotGenerator.ProcessFrameworkElement(containerItem, this, true, elementInfoForContainerItem);

            // Generated container item should have the same wpf class as corresponding identified item
            WPFElement capturedWPFElementByGeneratedItemContainer = ElementInfo.SnapshotGenerator.WpfElementFromFrameworkElement(containerItem);

            if (returnCode == 0 && isGenericItemsControl)
            {
                // Plain ItemsControl containers are wrapped in an implicit item, so they get the
                // same item shape as the ones made in WrapGenericItemsControlsItems.
                WPFImplicitItemWOItemContainer wpfImplicitItemGeneratedItem = new WPFImplicitItemWOItemContainer(capturedWPFElementByGeneratedItemContainer, this, index);
                wpfImplicitItemGeneratedItem.CollectInformation(IntPtr.Zero);
                capturedWPFElementByGeneratedItemContainer = wpfImplicitItemGeneratedItem;
            }

            if (returnCode == 0)
            {
              // A null parent leaves the control id set above unchanged and updates only the
              // index.
              if (capturedWPFElementByGeneratedItemContainer is IIndexedItem)
              {
                  (capturedWPFElementByGeneratedItemContainer as IIndexedItem).SetItemIndex(null, index);
              }
              generatedElement = capturedWPFElementByGeneratedItemContainer;
            }

            return returnCode;
        }

        protected override int DoPostCollectFiltering()
        {
            int returnCode = base.DoPostCollectFiltering();

            if (returnCode == 0)
            {
                ItemsControl itemsControl = ElementInfo.FrameworkElement as ItemsControl;

                // 1. Connect with all child items container host
                List<WPFElement> childItemsParents = new List<WPFElement>();
                // Item containers sit under a panel deeper in the template; their hosts are found
                // so the items can be lifted to this control.
                FindItemsHosts(this, null, GetItemTypes(), childItemsParents);

                // there is an option that there is no ItemsHost e.g. WPFImplicitItemWOItemContainer
                if (childItemsParents.Count == 0 && itemsControl.Items.Count == 0)
                {
                    // 2. Find descendants with ScrollViewer type
                    Predicate<WPFElement> predicateScrollViewerInDepthDescendants = delegate(WPFElement descendantWpfElement) { return descendantWpfElement is WPFScrollViewer; };

                    childItemsParents.AddRange(ApplyToAllDescendantsByCriteria(null, predicateScrollViewerInDepthDescendants, 1));
                }

                // If we found at least one item host as children we start with it
                // Otherwise, we will try to consolidate all items under the current item control
                bool dataScrollBarAdded = false;
                foreach (WPFElement parent in childItemsParents)
                {
                    if (parent != null)
                    {
                        // After adopting the host's children, the host's visible scroll bars
                        // become this control's, so scrolling is reported at the list level.
                        AdoptChildren(parent);

                        if (parent.HorizontalScrollBar.ScrollBarVisible)
                        {
                            dataScrollBarAdded = true;
                            HorizontalScrollBar = parent.HorizontalScrollBar;
                        }

                        if (parent.VerticalScrollBar.ScrollBarVisible)
                        {
                            dataScrollBarAdded = true;
                            VerticalScrollBar = parent.VerticalScrollBar;
                        }
                    }
                }

                if (dataScrollBarAdded)
                {
                    AddUpdateScrollBarProperties();
                }

                // Only when WPFItemsControl is bounded, we should always wrap it's items
                if (isGenericItemsControl)
                {
                    WrapGenericItemsControlsItems();
                }

                string itemArcheType = GetItemArchetype();

                // 3. Find all WPFLIstBoxItem added visible/isVisible
                Predicate<WPFElement> predicateItemsWithListBoxItem = delegate(WPFElement descendantWpfElement) { return descendantWpfElement.GetArchetype() == itemArcheType; };
                List<WPFElement> listBoxItems = new List<WPFElement>(ApplyToAllDescendantsByCriteria(null, predicateItemsWithListBoxItem, 1));

                // Items exist but no captured element has the item archetype. Containers of the
                // first item type are pulled from the depth where that type first appears and
                // become direct children.
                if (listBoxItems.Count == 0 && itemsControl.Items.Count > 0)
                {
                    // HACK: unbounded WPF ListBox doesn't contain any WPF items - in this case, we will reconstruct them from the logical tree directly from ItemsHost
                    int depthOfLogicalTreeToAdopt = 0;
                    Type typeOfItemContainers = GetItemTypes()[0];
                    if (GetDepthOfFirstElementByTypeInTree(ref depthOfLogicalTreeToAdopt, typeOfItemContainers))
                    {
                        // Don't mark any access level modifiers of ancestors because we should refine all items modifiers in the end
                        listBoxItems = new List<WPFElement>(RemoveAllDescendantsByType(typeOfItemContainers, false, depthOfLogicalTreeToAdopt));
                        foreach (CaptureElement listBoxItem in listBoxItems)
                        {
                            AddChildControl(listBoxItem);
                        }
                    }
                }

                // Shared across all calls of the delegate, so each item without an index gets a
                // distinct one past the end: Count, Count+1, and so on.
                int extraItemCounter = 0;
                WPFElementActionFn captureSelectedElementsIfRequestedFn = delegate(WPFElement descendantWpfElement, WPFElement parentWpfElement)
                {
                    WPFListBoxItem wpfListBoxItem = descendantWpfElement as WPFListBoxItem;
                    WPFItemsControl wpfItemsControl = parentWpfElement as WPFItemsControl;
                    if (wpfListBoxItem != null && wpfItemsControl != null && (wpfItemsControl.ElementInfo.FrameworkElement as ItemsControl).ItemContainerGenerator != null)
                    {
                        // IndexFromContainer is asked of the item's own parent control, not of
                        // this control, so nested lists get their own numbering.
                        int index = (wpfItemsControl.ElementInfo.FrameworkElement as ItemsControl).ItemContainerGenerator.IndexFromContainer(wpfListBoxItem.ElementInfo.FrameworkElement);
                        //HACK: when item was added to the collection and virtualized, index will be -1 here due to the fact WPF generates virtualized items only before measure started. In this case, we should calculate real index manually
                        if (index == -1)
                        {
                            index = (wpfItemsControl.ElementInfo.FrameworkElement as ItemsControl).Items.Count + extraItemCounter;
                            extraItemCounter++;
                        }
                        wpfListBoxItem.SetItemIndex(parentWpfElement, index);
                    }
                };

                Predicate<WPFElement> predicateSelectedItems = delegate(WPFElement descendantWpfElement) { return descendantWpfElement.GetArchetype() == GetItemArchetype(); };
                IEnumerable<WPFElement> listBoxItemElements = ApplyToAllDescendantsByCriteria(captureSelectedElementsIfRequestedFn, predicateSelectedItems, 1);

                foreach (WPFElement listBoxItemElement in listBoxItemElements)
                {
                    // Control commands run only after every item has its final index and id, and
                    // the loop stops at the first command that fails.
                    if ((returnCode = listBoxItemElement.PerformControlCommands(ElementInfo.SnapshotGenerator.CaptureConfigurationHandle)) != 0)
                    {
                        break;
                    }
                }
            }
            return returnCode;
        }

        // Wraps children which are not item containers into implicit items
        protected virtual void WrapGenericItemsControlsItems()
        {
            // Works on a copy because the loop rebuilds childControls in order. The child's
            // position in that list is used as its item index.
            ArrayList children = (ArrayList)childControls.Clone();
            childControls.Clear();
            for (int indexOfChild = 0; indexOfChild < children.Count; indexOfChild++)
            {
                CaptureElement child = children[indexOfChild] as CaptureElement;
                // Both types are cast to IIndexedItem here.
                if (child is WPFListBoxItem || child is WPFStatusBarItem)
                {
                    (child as IIndexedItem).SetItemIndex(null, indexOfChild);
                    AddChildControl(child);
                }
                else if (child is WPFElement)
                {
                    WPFImplicitItemWOItemContainer implicitItem = new WPFImplicitItemWOItemContainer(child as WPFElement, this, indexOfChild);
                    implicitItem.CollectInformation(IntPtr.Zero);
                    AddChildControl(implicitItem);
                }
                else
                {
                    AddChildControl(child);
                }
            }
        }

        protected virtual bool CanPerformFindItemsHostAction()
        {
            return true;
        }

        /// <summary>
        /// Applies templates down the whole visual subtree so that templated parts of a generated
        /// container exist before it is captured. It always returns 0.
        /// </summary>
        private static int RecursivelyApplyTemplate(FrameworkElement element)
        {
            int returnCode = 0;

            if (element != null && element != null)
            {
                try
                {
                    element.ApplyTemplate();
                }
                catch (Exception)
                {
                    //MenuItem can not apply template with that exception message appearing in Debug
                    //InvalidOperationException: A TargetInvocationException was caught during a dispatcher operation. The original exception is: System.Reflection.TargetInvocationException: An exception occurred during a WindowsFormsHost layout cycle. ---> System.InvalidOperationException: A PresentationSource already exists for this handle. Each PresentationSource corresponds one to one with a handle.
                }

                for (int indexOfChild = 0; indexOfChild < VisualTreeHelper.GetChildrenCount(element); indexOfChild++)
                {
                    RecursivelyApplyTemplate(VisualTreeHelper.GetChild(element, indexOfChild) as FrameworkElement);
                }
            }

            return returnCode;
        }

        protected static void RemoveNonVirtualizedGeneratedItemContainers(IEnumerable<int> explicitlyGeneratedItemsIndexes, ItemsControl itemsControl)
        {
            // Each index is removed with a position taken at that moment, one container at a time.
            foreach (int index in explicitlyGeneratedItemsIndexes)
            {
                IItemContainerGenerator generator = itemsControl.ItemContainerGenerator;
                if (generator != null)
                {
                    GeneratorPosition position = generator.GeneratorPositionFromIndex(index);

                    generator.Remove(position, 1);
                }
            }
        }

        protected static void RemoveVirtualizedGeneratedItemContainers(VirtualizingPanel virtualizingPanel)
        {
            if (virtualizingPanel != null)
            {
                // If we try to remove items from VirtualizingPanel, it shifts visible items as a result of internal calculations based on item offsets
                // The issue can be caused by cleaning some generatedItemContainer when all item containers are generated. The virtualized item containers will not be generated afterwards so we shouldn't clean them. Just reset InternalChildren (VirtualizingPanel.InternalChildren) collection.
                virtualizingPanel.InvalidateMeasure();
            }
        }

        // Adds containerItems to the visual tree of virtualizingPanel at the index, shifting all items containerItems at the greater indices to the right.
        private static void AddItemContainersToVisualTreeOfVirtualPanel(VirtualizingPanel virtualizingPanel, FrameworkElement containerItem, int indexOfItem)
        {
            if (virtualizingPanel != null)
            {
                // The panel's non-public AddInternalChild or InsertInternalChild is called through
                // reflection. Any index at or past Children.Count appends instead of inserting.
                string nameOfMethod = string.Empty;

                List<object> parameters = new List<object>();
                parameters.Add(containerItem);

                // HACK: We need to regenerate visual tree of virtuative panel to be subsequently sure that we process items at the right position with namings e.g. Tree/TreeViewItem[0]... Tree/TreeViewItem[N]
                if (indexOfItem >= virtualizingPanel.Children.Count)
                {
                    nameOfMethod = "AddInternalChild";
                }
                else
                {
                    nameOfMethod = "InsertInternalChild";
                    // InsertInternalChild takes the index first and the element second.
                    parameters.Insert(0, indexOfItem);
                }

                virtualizingPanel.GetType().InvokeMember(nameOfMethod, BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, Type.DefaultBinder, virtualizingPanel, parameters.ToArray());
            }
        }

        // Returns container item at the specific index
        private static T ExplicitlyGenerateItemContainer<T>(int index, ItemsControl itemsControl) where T : FrameworkElement
        {
            T containerItem = default(T);

            IItemContainerGenerator generator = itemsControl.ItemContainerGenerator;
            if (generator != null)
            {
                GeneratorPosition position = generator.GeneratorPositionFromIndex(index);
                // The generator must stay inside this using block; disposing it ends the
                // generation batch that StartAt opened.
                using (IDisposable desposable = generator.StartAt(position, GeneratorDirection.Forward, true))
                {
                    // Because our item generation does not start at index 0, GenerateNext's newlyRealized flag returned can be unreliable (i.e. newlyRealized may be false). Microsoft recommends that the application should call PrepareItemContainer in this case.
                    bool isNewItem = false;
                    DependencyObject newItem = generator.GenerateNext(out isNewItem);
                    // The container is prepared even when it is not reported as new.
                    if (newItem != null)
                    {
                        // We should add the new item to the visual tree in order for PrepareItemContainer and BringItemIntoView to work properly.
                        // Unfortunately, we can't do it because we don't know how to insert the item into visual tree

                        generator.PrepareItemContainer(newItem);

                        // We need to call ApplyTemplate on the item ourselves after we call PrepareItemContainer as WPF may otherwise return null ContainerFromItem for ApplyTemplate operation
                        if (newItem is T)
                        {
                            T itemContainerTemplate = newItem as T;
                            itemContainerTemplate.ApplyTemplate();
                        }
                    }

                    // Returns null when no generator exists or the generated object is not of type
                    // T.
                    containerItem = newItem as T;
                }
            }
            return containerItem;
        }
    }
}
