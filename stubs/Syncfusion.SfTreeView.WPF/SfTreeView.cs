// Stand-in for Syncfusion.UI.Xaml.TreeView.SfTreeView, its node engine (TreeViewNode) and helpers
// (Syncfusion.SfTreeView.WPF): a WPF TreeView whose items are TreeViewNodes built from
// ItemsSource. A node's children come from the item's ChildPropertyName collection, or are loaded
// on demand through LoadOnDemandCommand (run with the node when it is expanded and has none yet). ItemTemplate shows a node's Content; an
// ItemTemplateSelector is given the node itself. SelectedItem is the selected node's Content.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Syncfusion.UI.Xaml.TreeView.Engine;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.TreeView")]

namespace Syncfusion.UI.Xaml.TreeView.Engine
{
    public class TreeViewNode : INotifyPropertyChanged
    {
        private bool _isExpanded;
        private bool _showExpanderAnimation;

        public TreeViewNode()
        {
            ChildNodes = new ObservableCollection<TreeViewNode>();
            ChildNodes.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasChildNodes));
        }

        public object Content { get; set; }

        public TreeViewNode ParentNode { get; internal set; }

        /// <summary>Depth in the tree; root nodes are level 0.</summary>
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

        public ObservableCollection<TreeViewNode> ChildNodes { get; }

        public bool HasChildNodes => ChildNodes.Any(n => !n.IsPlaceholder);

        /// <summary>Set on the stand-in child that gives an unloaded node its expander.</summary>
        internal bool IsPlaceholder { get; init; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This stub only stores the value and raises PropertyChanged. Syncfusion's SfTreeView
        /// shows a busy indicator in place of the node's expander while this is true during load on
        /// demand; no such indicator is drawn here.
        /// </summary>
        public bool ShowExpanderAnimation
        {
            get => _showExpanderAnimation;
            set
            {
                _showExpanderAnimation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Replaces the child nodes with one node per item.</summary>
        public void PopulateChildNodes(IEnumerable childItems)
        {
            ChildNodes.Clear();
            if (childItems == null)
                return;
            foreach (var item in childItems)
                ChildNodes.Add(new TreeViewNode { Content = item, ParentNode = this });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public override string ToString() => Content?.ToString() ?? string.Empty;
    }
}

namespace Syncfusion.UI.Xaml.TreeView
{
    public enum CheckBoxMode
    {
        None,
        Default,
        Recursive
    }

    public enum ScrollToPosition
    {
        MakeVisible,
        Start,
        Center,
        End
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public ItemSelectionChangedEventArgs(IList addedItems, IList removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList AddedItems { get; }
        public IList RemovedItems { get; }
    }

    /// <summary>A command run by the tree with a TreeViewNode to load its children.</summary>
    public class OnDemandCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public OnDemandCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute?.Invoke(parameter);

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }

    /// <summary>
    /// This stub derives from WPF's own TreeView and wraps each item in a TreeViewNode container of
    /// its own; Syncfusion's SfTreeView is a separate control, not a
    /// System.Windows.Controls.TreeView, so TreeView members inherited here do not exist on the
    /// real control.
    /// </summary>
    public class SfTreeView : System.Windows.Controls.TreeView
    {
        private readonly ObservableCollection<TreeViewNode> _nodes = new();
        private bool _selecting;

        public SfTreeView()
        {
            base.ItemsSource = _nodes;
            SelectedItemChanged += OnBaseSelectedItemChanged;
        }

        public static new readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeView), new PropertyMetadata(null, OnItemsSourceChanged));
        public new IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static new readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(SfTreeView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));
        public new object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public static readonly DependencyProperty LoadOnDemandCommandProperty =
            DependencyProperty.Register(nameof(LoadOnDemandCommand), typeof(ICommand), typeof(SfTreeView), new PropertyMetadata(null, (d, _) => ((SfTreeView)d).RebuildNodes()));
        public ICommand LoadOnDemandCommand
        {
            get => (ICommand)GetValue(LoadOnDemandCommandProperty);
            set => SetValue(LoadOnDemandCommandProperty, value);
        }

        public static readonly DependencyProperty ChildPropertyNameProperty =
            DependencyProperty.Register(nameof(ChildPropertyName), typeof(string), typeof(SfTreeView), new PropertyMetadata(null, (d, _) => ((SfTreeView)d).RebuildNodes()));
        /// <summary>Bound mode: the item property holding its children; the child nodes follow that collection.</summary>
        public string ChildPropertyName
        {
            get => (string)GetValue(ChildPropertyNameProperty);
            set => SetValue(ChildPropertyNameProperty, value);
        }

        private readonly List<(System.Collections.Specialized.INotifyCollectionChanged Source, System.Collections.Specialized.NotifyCollectionChangedEventHandler Handler)> _childWatches = new();

        /// <summary>
        /// This stub only stores the value and nothing reads it, so no check boxes appear.
        /// Syncfusion's SfTreeView shows a check box on each node in Default and Recursive modes,
        /// and in Recursive mode it also checks the children and parents.
        /// </summary>
        public CheckBoxMode CheckBoxMode { get; set; }

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (SfTreeView)d;
            if (e.OldValue is System.Collections.Specialized.INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= tree.OnSourceCollectionChanged;
            if (e.NewValue is System.Collections.Specialized.INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += tree.OnSourceCollectionChanged;
            tree.RebuildNodes();
        }

        private void OnSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => RebuildNodes();

        private void RebuildNodes()
        {
            foreach (var (source, handler) in _childWatches)
                source.CollectionChanged -= handler;
            _childWatches.Clear();
            _nodes.Clear();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
                _nodes.Add(NewNode(item, null));
        }

        private TreeViewNode NewNode(object content, TreeViewNode parent)
        {
            var node = new TreeViewNode { Content = content, ParentNode = parent };
            AddBoundChildren(node);
            AddPlaceholderIfLoadable(node);
            return node;
        }

        /// <summary>In bound mode, adds a node for each child item and rebuilds them when the child collection changes.</summary>
        private void AddBoundChildren(TreeViewNode node)
        {
            if (string.IsNullOrEmpty(ChildPropertyName) || node.Content?.GetType().GetProperty(ChildPropertyName)?.GetValue(node.Content) is not IEnumerable children)
                return;
            foreach (var child in children)
                node.ChildNodes.Add(NewNode(child, node));
            if (children is System.Collections.Specialized.INotifyCollectionChanged notify)
            {
                System.Collections.Specialized.NotifyCollectionChangedEventHandler handler = (_, _) =>
                {
                    node.ChildNodes.Clear();
                    foreach (var child in children)
                        node.ChildNodes.Add(NewNode(child, node));
                };
                notify.CollectionChanged += handler;
                _childWatches.Add((notify, handler));
            }
        }

        /// <summary>A node the load-on-demand command can fill gets a placeholder child, so it shows an expander.</summary>
        internal void AddPlaceholderIfLoadable(TreeViewNode node)
        {
            if (node.ChildNodes.Count == 0 && LoadOnDemandCommand?.CanExecute(node) == true)
                node.ChildNodes.Add(new TreeViewNode { IsPlaceholder = true, ParentNode = node });
        }

        /// <summary>Runs the load-on-demand command for a node that has only its placeholder.</summary>
        internal void LoadChildren(TreeViewNode node)
        {
            if (node.ChildNodes.Count > 0 && node.ChildNodes.All(n => n.IsPlaceholder))
            {
                node.ChildNodes.Clear();
                if (LoadOnDemandCommand?.CanExecute(node) == true)
                    LoadOnDemandCommand.Execute(node);
            }
            foreach (var child in node.ChildNodes)
                AddPlaceholderIfLoadable(child);
        }

        protected override DependencyObject GetContainerForItemOverride() => new SfTreeViewItem(this);

        protected override bool IsItemItsOwnContainerOverride(object item) => item is SfTreeViewItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            PrepareNodeContainer((SfTreeViewItem)element, item as TreeViewNode);
        }

        internal void PrepareNodeContainer(SfTreeViewItem container, TreeViewNode node)
        {
            if (node == null)
                return;
            container.ItemsSource = node.ChildNodes;
            if (ItemTemplateSelector != null)
            {
                container.Header = node;
                container.HeaderTemplateSelector = ItemTemplateSelector;
            }
            else
            {
                container.Header = node.IsPlaceholder ? null : node.Content;
                container.HeaderTemplate = ItemTemplate;
            }
            container.SetBinding(TreeViewItem.IsExpandedProperty, new Binding(nameof(TreeViewNode.IsExpanded)) { Source = node, Mode = BindingMode.TwoWay });
            if (node.IsPlaceholder)
                container.Visibility = Visibility.Collapsed;
        }

        private void OnBaseSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_selecting)
                return;
            var oldContent = (e.OldValue as TreeViewNode)?.Content;
            var newContent = (e.NewValue as TreeViewNode)?.Content;
            _selecting = true;
            SelectedItem = newContent;
            _selecting = false;
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(
                newContent == null ? new List<object>() : new List<object> { newContent },
                oldContent == null ? new List<object>() : new List<object> { oldContent }));
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (SfTreeView)d;
            if (tree._selecting)
                return;
            var node = tree.FindNode(e.NewValue);
            var container = node == null ? null : tree.ContainerOf(node);
            if (container == null)
                return;
            tree._selecting = true;
            container.IsSelected = true;
            tree._selecting = false;
        }

        /// <summary>The node showing content, searched through the loaded nodes.</summary>
        internal TreeViewNode FindNode(object content)
        {
            if (content == null)
                return null;
            var stack = new Stack<TreeViewNode>(_nodes.Reverse());
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                if (Equals(node.Content, content))
                    return node;
                foreach (var child in node.ChildNodes.Reverse())
                    stack.Push(child);
            }
            return null;
        }

        /// <summary>The container of a node, found down its path from the root; null while not generated.</summary>
        internal TreeViewItem ContainerOf(TreeViewNode node)
        {
            var path = new Stack<TreeViewNode>();
            for (var n = node; n != null; n = n.ParentNode)
                path.Push(n);
            ItemsControl parent = this;
            TreeViewItem container = null;
            while (path.Count > 0)
            {
                var step = path.Pop();
                parent.UpdateLayout();
                container = parent.ItemContainerGenerator.ContainerFromItem(step) as TreeViewItem;
                if (container == null)
                    return null;
                parent = container;
            }
            return container;
        }

        public void ExpandNode(TreeViewNode node)
        {
            if (node == null)
                return;
            LoadChildren(node);
            node.IsExpanded = true;
        }

        /// <summary>Expands the ancestors of the item's node and scrolls it into view.</summary>
        public void BringIntoView(object item, bool canExpand = false, bool canSelectNode = false, ScrollToPosition scrollToPosition = ScrollToPosition.MakeVisible)
        {
            // The scrollToPosition argument is ignored in this stub: the container is only
            // scrolled into view by WPF's BringIntoView. Syncfusion's SfTreeView places the item
            // at the start, centre or end of the view as asked.
            var node = item as TreeViewNode ?? FindNode(item);
            if (node == null)
                return;
            for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                parent.IsExpanded = true;
            if (canExpand)
                ExpandNode(node);
            var container = ContainerOf(node);
            container?.BringIntoView();
            if (canSelectNode && container != null)
                container.IsSelected = true;
        }
    }

    /// <summary>The container of a node; its children are nodes too.</summary>
    public class SfTreeViewItem : TreeViewItem
    {
        private readonly SfTreeView _tree;

        internal SfTreeViewItem(SfTreeView tree)
        {
            _tree = tree;
            Expanded += (_, e) =>
            {
                if (ReferenceEquals(e.OriginalSource, this) && DataContext is TreeViewNode node)
                    _tree.LoadChildren(node);
            };
        }

        protected override DependencyObject GetContainerForItemOverride() => new SfTreeViewItem(_tree);

        protected override bool IsItemItsOwnContainerOverride(object item) => item is SfTreeViewItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            _tree.PrepareNodeContainer((SfTreeViewItem)element, item as TreeViewNode);
        }
    }
}

namespace Syncfusion.UI.Xaml.TreeView.Helpers
{
    /// <summary>Where an item sits in the tree: its node.</summary>
    public class TreeViewItemInfoBase
    {
        public TreeViewNode Node { get; init; }
    }

    public static class TreeViewHelper
    {
        /// <summary>The node information of a data item, or null when no loaded node shows it.</summary>
        public static TreeViewItemInfoBase GetItemInfo(SfTreeView treeView, object item)
        {
            var node = treeView?.FindNode(item);
            return node == null ? null : new TreeViewItemInfoBase { Node = node };
        }
    }
}
