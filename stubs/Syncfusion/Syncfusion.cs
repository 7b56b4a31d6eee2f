// A plain stand-in for Syncfusion's WPF controls (paid, not served by NuGet): only the types and
// members that the GUI uses, under Syncfusion's names, each built on the nearest plain WPF control.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.TreeView")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.SfSkinManager")]

namespace Syncfusion.Licensing
{
    /// <summary>
    /// RegisterLicense ignores its key and does nothing in this stub, unlike Syncfusion's, which
    /// registers the key that its controls check.
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        /// <summary>The stand-in needs no licence of its own.</summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}

namespace Syncfusion.SfSkinManager
{
    public class Theme(string themeName)
    {
        public string ThemeName { get; } = themeName;
    }

    public enum VisualStyles
    {
        Default,
        MaterialLight,
        MaterialDark,
        FluentLight,
        FluentDark
    }

    /// <summary>
    /// Paints a control light or dark after the theme's name; the visual style is only kept.
    /// </summary>
    public static class SfSkinManager
    {
        public static readonly DependencyProperty VisualStyleProperty = DependencyProperty.RegisterAttached(
            "VisualStyle", typeof(VisualStyles), typeof(SfSkinManager), new PropertyMetadata(VisualStyles.Default));

        /// <summary>
        /// In this stub a theme only sets Background and Foreground, black or white depending on
        /// whether the name contains "Dark", and objects that are not Controls are left alone;
        /// Syncfusion's SfSkinManager applies the named theme's styles to the element and to the
        /// Syncfusion controls inside it.
        /// </summary>
        public static void SetTheme(DependencyObject obj, Theme theme)
        {
            if (obj is not Control control) return;
            var dark = theme.ThemeName.Contains("Dark");
            control.Background = dark ? Brushes.Black : Brushes.White;
            control.Foreground = dark ? Brushes.White : Brushes.Black;
        }

        public static void SetVisualStyle(DependencyObject obj, VisualStyles style) => obj.SetValue(VisualStyleProperty, style);
    }
}

namespace Syncfusion.Windows.Tools.Controls
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>A tab control of RibbonTabs, with a back-stage button before the tabs.</summary>
    public class Ribbon : TabControl
    {
        public Button BackStageButton { get; } = new() { Content = "File" };
    }

    /// <summary>A tab of RibbonBars side by side.</summary>
    [ContentProperty(nameof(Items))]
    public class RibbonTab : TabItem
    {
        private readonly StackPanel _bars = new() { Orientation = Orientation.Horizontal };

        public RibbonTab() => Content = _bars;

        public UIElementCollection Items => _bars.Children;

        public string Caption
        {
            get => Header as string;
            set => Header = value;
        }
    }

    public class RibbonBar : ToolBar
    {
    }

    public class RibbonButton : Button
    {
        public string Label
        {
            get => Content as string;
            set => Content = value;
        }
    }
}

namespace Syncfusion.UI.Xaml.TreeView
{
    /// <summary>
    /// A TreeView whose nodes take their children from the property named ChildPropertyName, and
    /// whose SelectedItem can be bound both ways.
    /// </summary>
    public class SfTreeView : System.Windows.Controls.TreeView
    {
        public new static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem),
            typeof(object), typeof(SfTreeView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string ChildPropertyName { get; set; }

        public new object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SelectedItem = e.NewValue;
        }

        protected override DependencyObject GetContainerForItemOverride() => new TreeViewNode(ChildPropertyName);
    }

    public class TreeViewNode : TreeViewItem
    {
        private readonly string _childPropertyName;

        public TreeViewNode(string childPropertyName)
        {
            _childPropertyName = childPropertyName;
            SetBinding(ItemsSourceProperty, new Binding(childPropertyName));
        }

        protected override DependencyObject GetContainerForItemOverride() => new TreeViewNode(_childPropertyName);
    }
}

namespace Syncfusion.Windows.Shared
{
    public enum TileViewItemState
    {
        Normal,
        Minimized,
        Maximized
    }

    /// <summary>Source is the tile that was maximized, or null when no tile is maximized any more.</summary>
    public class TileViewEventArgs(object source) : EventArgs
    {
        public object Source { get; } = source;
    }

    /// <summary>A list box laid out as a grid of RowCount rows and ColumnCount columns of tiles.</summary>
    public class TileViewControl : ListBox
    {
        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.Register(nameof(RowCount), typeof(int), typeof(TileViewControl));

        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register(nameof(ColumnCount), typeof(int), typeof(TileViewControl));

        public TileViewControl()
        {
            var panel = new FrameworkElementFactory(typeof(UniformGrid));
            panel.SetBinding(UniformGrid.RowsProperty, new Binding(nameof(RowCount)) { Source = this });
            panel.SetBinding(UniformGrid.ColumnsProperty, new Binding(nameof(ColumnCount)) { Source = this });
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

        public event EventHandler<TileViewEventArgs> MaximizedItemChanged;

        public int RowCount
        {
            get => (int)GetValue(RowCountProperty);
            set => SetValue(RowCountProperty, value);
        }

        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new TileViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TileViewItem;

        internal void OnItemStateChanged(TileViewItem item) =>
            MaximizedItemChanged?.Invoke(this, new TileViewEventArgs(item.TileViewItemState == TileViewItemState.Maximized ? item : null));
    }

    public class TileViewItem : ListBoxItem
    {
        public static readonly DependencyProperty TileViewItemStateProperty = DependencyProperty.Register(nameof(TileViewItemState),
            typeof(TileViewItemState), typeof(TileViewItem), new FrameworkPropertyMetadata(TileViewItemState.Normal,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, _) => (ItemsControl.ItemsControlFromItemContainer(d) as TileViewControl)?.OnItemStateChanged((TileViewItem)d)));

        public TileViewItemState TileViewItemState
        {
            get => (TileViewItemState)GetValue(TileViewItemStateProperty);
            set => SetValue(TileViewItemStateProperty, value);
        }
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    public enum AddNewRowPosition
    {
        None,
        FixedTop,
        Top,
        Bottom
    }

    /// <summary>A DataGrid whose new-item row shows unless AddNewRowPosition is None.</summary>
    public class SfDataGrid : DataGrid
    {
        public static readonly DependencyProperty AddNewRowPositionProperty = DependencyProperty.Register(nameof(AddNewRowPosition),
            typeof(AddNewRowPosition), typeof(SfDataGrid), new PropertyMetadata(AddNewRowPosition.None,
                (d, e) => ((SfDataGrid)d).CanUserAddRows = (AddNewRowPosition)e.NewValue != AddNewRowPosition.None));

        public SfDataGrid()
        {
            // Columns are not generated from the items in this stub, unlike SfDataGrid, whose
            // AutoGenerateColumns is true by default.
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            SelectionController = new GridSelectionController(this);
        }

        public AddNewRowPosition AddNewRowPosition
        {
            get => (AddNewRowPosition)GetValue(AddNewRowPositionProperty);
            set => SetValue(AddNewRowPositionProperty, value);
        }

        public IEditableCollectionView View => Items;

        public GridSelectionController SelectionController { get; }

        internal bool IsEditingCell { get; private set; }

        /// <summary>
        /// The new-item row is no item of the source, so it is never left selected.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem == CollectionView.NewItemPlaceholder) UnselectAll();
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            IsEditingCell = !e.Cancel;
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            IsEditingCell = e.Cancel;
        }
    }

    public class GridTextColumn : DataGridTextColumn
    {
        public string MappingName
        {
            get => (Binding as Binding)?.Path.Path;
            set => Binding = new Binding(value);
        }

        public string HeaderText
        {
            get => Header as string;
            set => Header = value;
        }
    }

    public class GridSelectionController(SfDataGrid grid)
    {
        public GridCurrentCellManager CurrentCellManager { get; } = new(grid);
    }

    public class GridCurrentCellManager(SfDataGrid grid)
    {
        public GridCurrentCell CurrentCell => new(grid.IsEditingCell);

        public void EndEdit() => grid.CommitEdit(DataGridEditingUnit.Cell, true);
    }

    public class GridCurrentCell(bool isEditing)
    {
        public bool IsEditing { get; } = isEditing;
    }
}

namespace Syncfusion.UI.Xaml.Grid.Helpers
{
    public static class GridHelper
    {
        public static GridAddNewRowController GetAddNewRowController(this SfDataGrid grid) => new(grid);
    }

    public class GridAddNewRowController(SfDataGrid grid)
    {
        public void CommitAddNew() => grid.CommitEdit(DataGridEditingUnit.Row, true);
    }
}
