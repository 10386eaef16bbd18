using LanvaRen.ViewModels.FolderSelection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
namespace LanvaRen.Views.UserControls.Tree_View
{
    public partial class CustomTreeView : UserControl
    {
        public TreeViewItem highlightedNode;
        Dictionary<string, bool> currentSelection = new Dictionary<string, bool>();
        public DirectoryNodeViewModel SelectedTreeItem { get; set; }
        /// <summary>
        /// This is the anchor for shift ranges: the node last toggled by click or by space.
        /// </summary>
        DirectoryNodeViewModel LastCheckedNode;
        public CustomTreeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Function to handle the opening of the context menu inside the TreeViewItem container
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // The event reaches every ancestor TreeViewItem. Walking up from OriginalSource
                // finds the innermost item, which is the one actually under the pointer.
                DependencyObject dep = e.OriginalSource as DependencyObject;
                    
                while ((dep != null) && !(dep is TreeViewItem))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                TreeViewItem treeViewItem = dep as TreeViewItem;

                DirectoryNodeViewModel directory = treeViewItem?.DataContext as DirectoryNodeViewModel;
                if (directory != null)
                {
                    // Path.Combine returns its second argument alone when that argument is rooted.
                    // The leading separators are trimmed so the node path is appended to the sync
                    // location. For example, "C:\Sync" and "\Docs\A" give "C:\Sync\Docs\A".
                    string fullPath = System.IO.Path.Combine(directory.CloudDriveSyncLocation, directory.FullPath.TrimStart(new char[] { '\\', '/' }));
                    directory.IsOpenFolderEnabled = System.IO.Directory.Exists(fullPath);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Recursively find the visual child of type T for a given parent
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : UIElement
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // Direct children of the starting element are yielded without a visibility check.
                // Deeper matches are yielded only while IsVisible, so items under a collapsed
                // parent are left out.
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (var childOfChild in FindVisualChildren<T>(child))
                {
                    if (childOfChild.IsVisible)
                    {
                        yield return childOfChild;
                    }

                }
            }
        }

        private void TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            Custom_TreeView.Focus();
        }

        /// <summary>
        /// Triggered when a user selects an item in TreeView
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Custom_TreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetSelectedItem();
            if (highlightedNode != null)
            {
                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Transparent"));
                highlightedNode.Background = brush;
            }
        }

        /// <summary>
        /// Property holds current selection of Nodes (CheckBox) in TreeView
        /// </summary>
        public Dictionary<string, bool> CurrentSelectedItems
        {
            get
            {
                return currentSelection;
            }
            set
            {
                // A null assignment is replaced by an empty dictionary, so readers never get null.
                currentSelection = value ?? new Dictionary<string, bool>();
            }
        }

        /// <summary>
        /// Event triggered on checking the checkbox of a node
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkBx_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                DirectoryNodeViewModel currentNode = (sender as CheckBox).DataContext as DirectoryNodeViewModel;
                // Only nodes whose FolderSelectionType is "Sync" are recorded. Unchecked nodes
                // stay in the dictionary with false, so explicit deselections are kept as well as
                // selections.
                if (currentNode == null || currentNode.FolderSelectionType.ToString() != "Sync")
                    return;

                // The dictionary is keyed by FullPath and holds the latest state. A repeated event
                // for the same path updates the entry in place instead of adding a duplicate key.
                if (string.IsNullOrEmpty(currentNode.FullPath) == false && this.currentSelection.ContainsKey(currentNode.FullPath) == false)
                {
                    this.currentSelection.Add(currentNode.FullPath, currentNode.IsChecked);
                }
                else if (this.currentSelection[currentNode.FullPath] != currentNode.IsChecked)
                {
                    this.currentSelection[currentNode.FullPath] = currentNode.IsChecked;
                }
                CurrentSelectedItems = currentSelection;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Event Triggered on unchecking the checkbox of a node
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkBx_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                DirectoryNodeViewModel currentNode = (sender as CheckBox).DataContext as DirectoryNodeViewModel;
                if (currentNode == null || currentNode.FolderSelectionType.ToString() != "Sync")
                    return;

                if (string.IsNullOrEmpty(currentNode.FullPath) == false && this.currentSelection.ContainsKey(currentNode.FullPath) == false)
                {
                    this.currentSelection.Add(currentNode.FullPath, currentNode.IsChecked);
                }
                else if (this.currentSelection[currentNode.FullPath] != currentNode.IsChecked)
                {
                    this.currentSelection[currentNode.FullPath] = currentNode.IsChecked;
                }
                CurrentSelectedItems = currentSelection;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Event Triggered for keyboard operations on TreeViewItem
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space) //Space key operation to check or uncheck checkbox
                {
                    var focusedElement = Keyboard.FocusedElement as FrameworkElement;
                    if (focusedElement != null)
                    {
                        DirectoryNodeViewModel selectedNode = focusedElement.DataContext as DirectoryNodeViewModel;
                        if (selectedNode != null)
                        {
                            if (selectedNode.IsCheckBoxVisible && !selectedNode.IsExcluded)
                            {
                                // The view model is flipped before MultiCheck so the range gets
                                // the new state. LastCheckedNode is replaced only afterwards,
                                // because MultiCheck needs the previous anchor as the other end of
                                // the range.
                                selectedNode.IsChecked = !selectedNode.IsChecked;
                                //shift key operation for multiple node check
                                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    MultiCheck(this.DataContext as List<DirectoryNodeViewModel>, selectedNode, selectedNode.IsChecked);
                                }
                                LastCheckedNode = selectedNode; //updating last node check with current node
                            }
                        }
                        // KeyUp bubbles through every ancestor TreeViewItem, and each one carries
                        // this handler through the style. Without Handled, the ancestors would
                        // toggle the same focused node again and undo the change.
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Right || e.Key == Key.Left) //Left & Right key operation to expand/collapse TreeViewItem nodes
                {
                    var focusedElement = Keyboard.FocusedElement as FrameworkElement;
                    if (focusedElement != null)
                    {
                        DirectoryNodeViewModel selectedNode = focusedElement.DataContext as DirectoryNodeViewModel;
                        if (selectedNode != null)
                        {
                            if (selectedNode.IsExpandable)
                            {
                                // Right expands and Left collapses, and only for expandable nodes.
                                // The key is marked handled even when no node changed, so ancestor
                                // items do not act on it again.
                                selectedNode.IsExpanded = e.Key == Key.Right;
                            }
                        }
                    }
                    e.Handled = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Event triggered while user pressing a mouse button while hovering over a checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DirectoryNodeViewModel selectedNode = (sender as CheckBox).DataContext as DirectoryNodeViewModel;
                if (selectedNode != null)
                {
                    //shift key operation for multiple node check
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // PreviewMouseUp runs before the CheckBox toggles itself on click, so
                        // IsChecked still holds the old state; negating it gives the value the
                        // click is about to set, which the whole shift range receives.
                        MultiCheck(this.DataContext as List<DirectoryNodeViewModel>, selectedNode, selectedNode.IsChecked == false);
                    }
                }
                // A plain click also moves the anchor, so the next shift-click measures its range
                // from this node.
                LastCheckedNode = selectedNode; //updating last node check with current node
            }
            catch
            {

            }
        }

        /// <summary>
        /// logic for multiple node check/uncheck
        /// </summary>
        /// <param name="treeNodes">Current TreeNode instance</param>
        /// <param name="currentNode">Current user selected node</param>
        /// <param name="isChecked">current user action with checkbox (isChecked/isUnchecked)</param>
        private void MultiCheck(List<DirectoryNodeViewModel> treeNodes, DirectoryNodeViewModel currentNode, bool isChecked)
        {
            try
            {
                // Without an earlier anchor there is no range, so a first shift-click or
                // shift-space only toggles its own node.
                if (LastCheckedNode == null)
                    return;

                // The anchor is set to the same value first, so both ends of the range match even
                // if the anchor was changed since it was clicked.
                LastCheckedNode.IsChecked = isChecked;

                //if currentNode is same as last selected node no updates require
                DirectoryNodeEqualityComparer dirEquality = new DirectoryNodeEqualityComparer();
                if (dirEquality.Equals(currentNode, LastCheckedNode)) return;

                //select a start and end node from currentNode & LastCheckedNode
                DirectoryNodeViewModel end = currentNode;
                DirectoryNodeViewModel start = LastCheckedNode;
                bool value = isChecked;

                //get the top level (level-1) parent index of both the end and start node and check if they are same
                int endNode1ParentIndex = GetL1ParentIndex(end, treeNodes);
                int startNode1ParentIndex = GetL1ParentIndex(start, treeNodes);

                //forward or reverse direction between the nodes (isForward == true then start to end else end to start)
                if (endNode1ParentIndex == startNode1ParentIndex) //both node are in same subtree (sub root node level 1)
                {
                    bool isForward = IsForward(currentNode, LastCheckedNode);
                    // SetIsCheckedNodesInDifferentLevel always takes the deeper node first.
                    // isEndDeep records whether that node is really the end, so the direction
                    // logic can restore the roles.
                    if (end.Level >= start.Level)
                    {
                        SetIsCheckedNodesInDifferentLevel(end, start, value, isForward, true);
                    }
                    else
                    {
                        SetIsCheckedNodesInDifferentLevel(start, end, value, isForward, false);
                    }
                }
                else
                {
                    // This is forward when the start subtree comes before the end subtree. For
                    // example, level-1 indexes 1 (start) and 4 (end) give forward.
                    bool isForward = endNode1ParentIndex > startNode1ParentIndex; //check starting from end to start or start to end based on index of level-1 parent of start & end node
                    SetIsCheckNodeParent(end, start, value, isForward, treeNodes); //set checkbox for nodes between two different level-1(sub root) parent
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sets Checkbox check for Nodes between different sub-tree (level-1 parent for start & end is different)
        /// </summary>
        /// <param name="end">Target End TreeNode</param>
        /// <param name="start">Target Start TreeNode</param>
        /// <param name="value">Checkbox Value</param>
        /// <param name="isForward">Start from end node or the start node</param>
        /// <param name="tempTreeNodes">Current TreeNode instance</param>
        private void SetIsCheckNodeParent(DirectoryNodeViewModel end, DirectoryNodeViewModel start, bool value, bool isForward, List<DirectoryNodeViewModel> tempTreeNodes)
        {
            int i, totalCount;

            //for forward/reverse check sibling of parent till reach the sub root node level 1
            while (end.Level > 1)
            {
                //set i & totalcount of the loop to fetch the nodes between start and end node
                i = isForward ? 0 : end.Parent.Children.IndexOf(end) + 1;
                totalCount = isForward ? end.Parent.Children.IndexOf(end) : end.Parent.Children.Count;
                SetIsCheckedSiblings(end, i, totalCount, value); //set checkbox for all sibling nodes with the target node
                end = end.Parent;
            }

            //for forward/reverse check till reach the node itself, start node and end node respectively
            while (start.Level > 1)
            {
                //set i & totalcount of the loop to fetch the nodes between start and end node
                i = isForward ? start.Parent.Children.IndexOf(start) + 1 : 0;
                totalCount = isForward ? start.Parent.Children.Count : start.Parent.Children.IndexOf(start);
                SetIsCheckedSiblings(start, i, totalCount, value); //set checkbox for all sibling nodes with the target node
                start = start.Parent;
            }

            //set i & totalcount of the after finding node till same level 
            i = isForward ? start.Parent.Children.IndexOf(start) + 1 : end.Parent.Children.IndexOf(end) + 1;
            totalCount = isForward ? end.Parent.Children.IndexOf(end) : start.Parent.Children.IndexOf(start);

            // Indexes come from start.Parent and end.Parent but are applied to
            // tempTreeNodes[0].Children, so level-1 nodes must have tempTreeNodes[0] as their
            // Parent. Excluded level-1 nodes keep their state.
            while (i < totalCount) //last loop between start and end node from same level (sub root node level 1)
            {
                if (!tempTreeNodes[0].Children[i].IsExcluded)
                {
                    tempTreeNodes[0].Children[i].IsChecked = value;
                }
                i++;
            }
        }

        /// <summary>
        /// Sets Checkbox for Nodes between different level
        /// </summary>
        /// <param name="end">Target End TreeNode</param>
        /// <param name="start">Target Start TreeNode</param>
        /// <param name="value">Checkbox Value</param>
        /// <param name="isForward">Start from end node or the start node</param>
        /// <param name="isEndDeep">Indicates end node is the deep level node</param>
        private void SetIsCheckedNodesInDifferentLevel(DirectoryNodeViewModel end, DirectoryNodeViewModel start, bool value, bool isForward, bool isEndDeep)
        {
            //for forward/reverse loop continue untill both node same level
            while (end.Level > start.Level)
            {
                int i, totalCount;
                // The other node lies before the deeper node when the deeper node is the end and
                // the direction is forward, or when it is the start and the direction is reverse.
                // In that case the siblings before it are set. In the other two cases the siblings
                // after it are set.
                if ((isForward & isEndDeep) || (!isForward && !isEndDeep))
                {
                    i = 0;
                    totalCount = end.Parent.Children.IndexOf(end);
                }
                else
                {
                    i = end.Parent.Children.IndexOf(end) + 1;
                    totalCount = end.Parent.Children.Count;
                }
                SetIsCheckedSiblings(end, i, totalCount, value); //set checkbox for all sibling nodes with the target node
                end = end.Parent;
            }

            if (isEndDeep)
            {
                SetIsCheckedNodesinSameLevel(end, start, value, isForward);
            }
            else
            {
                SetIsCheckedNodesinSameLevel(start, end, value, isForward);
            }
        }

        /// <summary>
        /// Sets Checkbox for Nodes in Same level
        /// </summary>
        /// <param name="end">Target End TreeNode</param>
        /// <param name="start">Target Start TreeNode</param>
        /// <param name="value">Checkbox Value</param>
        /// <param name="isForward">Start from end node or the start node</param>
        private void SetIsCheckedNodesinSameLevel(DirectoryNodeViewModel end, DirectoryNodeViewModel start, bool value, bool isForward)
        {
            int i, totalCount;

            //for forward/reverse check till reach the node itself, start node and end node respectively
            while (end.Parent != start.Parent)
            {
                //set i & totalcount of the loop to fetch the nodes between start and end node
                i = isForward ? start.Parent.Children.IndexOf(start) + 1 : 0;
                totalCount = isForward ? start.Parent.Children.Count : start.Parent.Children.IndexOf(start);
                SetIsCheckedSiblings(start, i, totalCount, value); //set checkbox for all sibling nodes with the target node

                start = start.Parent;

                //set i & totalcount of the loop to fetch the nodes between start and end node
                i = isForward ? 0 : end.Parent.Children.IndexOf(end) + 1;
                totalCount = isForward ? end.Parent.Children.IndexOf(end) : end.Parent.Children.Count;
                SetIsCheckedSiblings(end, i, totalCount, value); //set checkbox for all sibling nodes with the target node
                end = end.Parent;
            }
            //set i & totalcount of the after finding node
            i = isForward ? start.Parent.Children.IndexOf(start) + 1 : end.Parent.Children.IndexOf(end) + 1;
            totalCount = isForward ? end.Parent.Children.IndexOf(end) : start.Parent.Children.IndexOf(start);
            SetIsCheckedSiblings(start, i, totalCount, value); //set checkbox for all sibling nodes with the target node
        }

        /// <summary>
        /// Set Checkbox for all Siblings between target node and its parent
        /// </summary>
        /// <param name="node">Target node whoes sibling required checkbox update</param>
        /// <param name="i">Loop Starting Index</param>
        /// <param name="totalCount">ending index of the loop</param>
        /// <param name="value">checkbox (checked/unchecked) value for sibling</param>
        private void SetIsCheckedSiblings(DirectoryNodeViewModel node, int i, int totalCount, bool value)
        {
            // The range is half-open, from i up to but not including totalCount, so nothing is set
            // when i >= totalCount. Indeterminate and excluded siblings keep their state.
            while(i < totalCount)
            {
                if (node.Parent.Children[i].NodeCheckedState != CheckedState.Indeterminate && !node.Parent.Children[i].IsExcluded)
                {
                    node.Parent.Children[i].IsChecked = value;
                }
                i++;
            }
        }

        /// <summary>
        /// Checks the order of two node selected by user
        /// </summary>
        /// <param name="end">Target End TreeNode</param>
        /// <param name="start">Target Start TreeNode</param>
        /// <returns>True if start is before end else False</returns>
        private bool IsForward(DirectoryNodeViewModel end, DirectoryNodeViewModel start)
        {
            try
            {
                bool isEndDeeper = end.Level > start.Level;
                // Both nodes are lifted until they are siblings under one parent. The result then
                // compares the positions of those two branches.
                if (end.Level == start.Level)
                {
                    while (end.Parent != start.Parent)
                    {
                        start = start.Parent;
                        end = end.Parent;
                    }
                }
                else if (end.Level > start.Level)
                {
                    while (end.Parent != start.Parent)
                    {
                        if (end.Level == start.Level)
                        {
                            start = start.Parent;
                        }
                        else
                        {
                            end = end.Parent;
                        }
                    }
                }
                else
                {
                    while (end.Parent != start.Parent)
                    {
                        if (end.Level == start.Level)
                        {
                            end = end.Parent;
                        }
                        else
                        {
                            start = start.Parent;
                        }
                    }
                }
                // This returns true when end's branch comes after start's branch, meaning start
                // was clicked before end. When one node is the other's ancestor both end on that
                // ancestor, which comes first, so it is forward when end is the deeper node.
                return end.Parent.Children.IndexOf(end) > end.Parent.Children.IndexOf(start) || (end == start && isEndDeeper);
            }
            catch
            {
                // Any exception here is treated as the reverse direction.
                return false;
            }
        }

        /// <summary>
        /// Gets the top level parent (level-1) index of a given node
        /// </summary>
        /// <param name="Node">Target node used as reference to get itsL1(sub root) node</param>
        /// <param name="treeNodes">Current TreeNode instance</param>
        /// <returns>index of L1 node</returns>
        private int GetL1ParentIndex(DirectoryNodeViewModel Node, List<DirectoryNodeViewModel> treeNodes)
        {
            DirectoryNodeViewModel nodeParent = Node;
            while (nodeParent.Level > 1)
            {
                nodeParent = nodeParent.Parent;
            }
            // This is -1 when the level-1 ancestor is not a child of treeNodes[0].
            return treeNodes[0].Children.IndexOf(nodeParent);
        }

        /// <summary>
        /// Sets current selected item fetched from TreeView container
        /// </summary>
        internal void SetSelectedItem()
        {
            try
            {
                // By the time the mouse button comes up, the press has already focused the clicked
                // item. If no visible item is focused, SelectedTreeItem becomes null.
                var selectedTreeViewItem = FindVisualChildren<TreeViewItem>(Custom_TreeView).FirstOrDefault(item => item.IsFocused);
                SelectedTreeItem = selectedTreeViewItem?.DataContext as DirectoryNodeViewModel;
            }
            catch
            {

            }

        }

        /// <summary>
        /// Finds the item and sets its selected status to true. Attribute (onlyHighLight): Used for focusing the item without expansion and no set to selectedItem
        /// </summary>
        /// <param name="path"> Path attribute to be matched with available treeItems (path attribute of IDirectoryNodeViewModel derived nodes) </param>
        /// <param name="onlyHighLight">Used for focusing the item without expansion and no set to SelectedItem</param>
        internal void FocusItem(string path, bool onlyHighLight = false)
        {
            try
            {
                // The match ignores case and trailing backslashes, so "C:\Data\" matches
                // "c:\data". Only items FindVisualChildren yields are searched, so nodes under a
                // collapsed parent are not found.
                var selectedTreeViewItem = FindVisualChildren<TreeViewItem>(Custom_TreeView).FirstOrDefault(item => (item.Header as DirectoryNodeViewModel).FullPath.ToLower().TrimEnd('\\') == path.ToLower().TrimEnd('\\'));
                if (selectedTreeViewItem != null)
                {
                    selectedTreeViewItem?.BringIntoView();
                    var highlightColor = (Color)ColorConverter.ConvertFromString("#CCE8FF");
                    // This highlight stays until the next left-button release on the control,
                    // which resets the background to transparent.
                    selectedTreeViewItem.Background = new SolidColorBrush(highlightColor);
                    this.highlightedNode = selectedTreeViewItem;
                    this.highlightedNode.Focus();
                    // With onlyHighLight, the item is focused and shown, but SelectedTreeItem
                    // keeps its previous value.
                    if (onlyHighLight == false)
                    {
                        SelectedTreeItem = selectedTreeViewItem.Header as DirectoryNodeViewModel;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// handle right click operation on TreeViewItem by forcing focus on this container
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // WPF does not focus a TreeViewItem on right click. Focusing the innermost item
                // under the pointer lets later focus-based lookups, such as SetSelectedItem,
                // resolve to the right-clicked node.
                var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
                if (treeViewItem != null)
                {
                    treeViewItem.Focus();
                }
                DirectoryNodeViewModel current = treeViewItem.DataContext as DirectoryNodeViewModel;
                if (current != null && current.IsContextMenuDisabled)
                {
                    // Marking the right-button-up as handled stops the context menu from opening
                    // for this node.
                    e.Handled = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Recursively looks for the TreeViewItem in the Visual Tree that is within the DependencyObject source
        /// </summary>
        /// <param name="source">Dependency object used to iteratively fetch parents to reach the TreeViewItem</param>
        /// <returns>TreeViewItem from current UI containing the source dependency object</returns>
        private TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
            {
                source = VisualTreeHelper.GetParent(source);
            }
            return source as TreeViewItem;
        }
    }
}
