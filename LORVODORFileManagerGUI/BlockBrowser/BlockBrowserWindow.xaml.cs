/*
 * Code-behind for a WPF window that shows blocks as tiles and hands most user actions to a
 * BlockBrowserViewModel. The constructor registers the window as the current block browser, loads
 * the XAML, then builds the view model around the window and makes it the DataContext. The event
 * handlers only filter events and then forward them to that view model: closing saves, key presses
 * create, open or save, resizing re-lays out, and dragging out starts a block drag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using LORVODOR.FileManager.Entities.Services;
using LORVODOR.FileManager.GUI.Shared;

namespace LORVODOR.FileManager.GUI.BlockBrowser
{
    /// <summary>
    /// Interaction logic for BlockBrowserWindow.xaml
    /// </summary>
    public partial class BlockBrowserWindow
    {
        /// <summary>
        /// Assigned once in the constructor. The handlers below use it without null checks, except
        /// the maximize handler.
        /// </summary>
        private readonly BlockBrowserViewModel _viewModel;

        #region Constructors

        public BlockBrowserWindow()
        {
            // The static Current reference is assigned before InitializeComponent runs, so it
            // already points at this window while the XAML loads.
            Shared.BlockBrowser.Active.Current = this;
            InitializeComponent();
            DataContext = _viewModel = new BlockBrowserViewModel(this);
        }

        #endregion

        #region Event Handlers
        
        /// <summary>
        /// The window stays open whenever SaveProject returns false.
        /// </summary>
        private void BlockBrowserWindow_OnClosing(object sender, CancelEventArgs e) => e.Cancel = !_viewModel.SaveProject();

        private void BlocksTileView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens unless a tile view sent the event and its selected item is a
            // BlockViewModel that is not maximized.
            if (sender is not Syncfusion.Windows.Shared.TileViewControl view || view.SelectedItem is not SharedViewModels.BlockViewModel blockViewModel ||
                blockViewModel.State == Syncfusion.Windows.Shared.TileViewItemState.Maximized)
                return;

            // A missing file gets its own warning instead of reaching the open call.
            if (!System.IO.File.Exists(blockViewModel.FullPath))
            {
                MessageBox.Show($"Can't open file '{blockViewModel.FullPath}' because it doesn't exist or may be deleted.",
                                "File Not Exist", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Any exception from opening becomes a warning box, and the window keeps running.
            try { FileHelper.OpenWithDefaultProgram(blockViewModel.FullPath); }
            catch (Exception ex)
            {
                MessageBox.Show($"Can't open file '{blockViewModel.FullPath}'.\n{ex.Message}", "Can't Open File", MessageBoxButton.OK,
                                MessageBoxImage.Warning);
            }
        }

        private void BlockBrowserWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainRibbon.BackStageButton.Visibility = Visibility.Collapsed; // Hide back stage button in ribbon
        }

        private void BlocksTileView_OnMaximizedItemChanged(object sender, Syncfusion.Windows.Shared.TileViewEventArgs args)
        {
            // Does nothing when the event has a source or while search results are shown.
            if (args.Source != null || _viewModel?.SelectedFolder?.Name == BlockBrowserViewModel.SearchResultsName)
                return;
            var folder = _viewModel.SelectedFolder;
            // The folder is cleared and then set again to the same value, so the setter runs twice
            // with different values.
            _viewModel.SelectedFolder = null;
            _viewModel.SelectedFolder = folder;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The modifier test is an equality check, so Ctrl+Shift+N, Ctrl+Shift+O or Ctrl+Shift+S
        /// match no case.
        /// </summary>
        public void WindowKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.N when Keyboard.Modifiers == ModifierKeys.Control:
                    _viewModel.CreateNewProject();
                    break;
                case Key.O when Keyboard.Modifiers == ModifierKeys.Control:
                    _viewModel.OpenProject();
                    break;
                case Key.S when Keyboard.Modifiers == ModifierKeys.Control:
                    _viewModel.SaveProject(false);
                    break;
            }
        }

        private void BlocksTileView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The layout is rebuilt on every size change of the tile view.
            _viewModel.RefreshLayout();
        }

        /// <summary>
        /// A tile dragged out of the tile view goes to the CAD host.
        /// </summary>
        private void BlocksTileView_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // A drag starts only if the left button is still held when the pointer leaves the tile
            // view.
            if (e.LeftButton == MouseButtonState.Pressed) _viewModel.DragSelectedBlock();
        }
        
        #endregion
    }
}
