/*
 * Code-behind for an image-editing window with drag and drop between two list views. A press on
 * lvcategory records the start point, and a horizontal move past the system drag threshold starts
 * a drag that carries the item under the pointer as "myFormat". Dropping it on an lvitemslist
 * entry copies the image fields onto that entry and hands it to the view model to save. DragOver
 * scrolls lvitemslist near its edges, and the two buttons pass straight to the view model.
 */
namespace WelraBex.Modules.Tools
{
    using CogUiFramework.CogUiBase.CogWindow;
    using Extensions;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class ImagesWindow : CogBaseWindow
    {
        /// <summary>
        /// Pointer position at the last left-button press on lvcategory, in window coordinates;
        /// PreviewMouseMove measures the drag distance from it.
        /// </summary>
        private Point _startPoint;
        protected readonly GaltezaImagesViewModel ImagesViewModel;
        public ImagesWindow(GaltezaImagesViewModel vm)
            : base(vm)
        {
            DataContext = vm;
            ImagesViewModel = vm;
            InitializeComponent();
        }

        /// <summary>
        /// This constructor leaves ImagesViewModel null, so every handler guards its view-model
        /// calls with null checks.
        /// </summary>
        public ImagesWindow()
        {
            InitializeComponent();

        }

        private async void lvitemslist_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("myFormat"))
            {
                var view = sender as ListView;
                if (view == null) { return; }

                // Clears the selection so that only the drop target's change follows.
                view.SelectedItems.Clear();
                
                var targetItem = view!.GetItemAt(e.GetPosition(lvitemslist));
                if (targetItem?.Content is not Galteza.Data.Tables.Graphics targetGraphic) { return; }
                
                Galteza.Data.Tables.Graphics? draggedGraphic = e.Data.GetData("myFormat") as Galteza.Data.Tables.Graphics;
                if (draggedGraphic != null)
                {
                    // The target keeps its own identity but takes on the dragged image's ID,
                    // category and thumbnail before being passed on.
                    targetGraphic.GraphicID = draggedGraphic.GraphicID;
                    targetGraphic.ImageCategory = draggedGraphic.ImageCategory;
                    targetGraphic.Thumbnail = draggedGraphic.Thumbnail;
                }

                if (ImagesViewModel != null) { await ImagesViewModel.AddNewImageToItem(targetGraphic); }
            }
        } // lvitemslist_Drop

        private void lvitemslist_DragEnter(object sender, DragEventArgs e)
        {
            // Refuses the drop when the payload is not "myFormat" or when the drag comes from the
            // list itself.
            if (!e.Data.GetDataPresent("myFormat") ||
                    sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        } // lvitemslist_DragEnter


        private void lvcategory_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);

            // For SelectedCategory values 2 to 5 the press clears lvcategory's selection; other
            // values leave it alone.
            switch (ImagesViewModel?.SelectedCategory)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    lvcategory.UnselectAll();
                    break;
            }
        } // lvcategory_PreviewMouseLeftButtonDown

        static T? FindAncestor<T>(DependencyObject? current) where T : DependencyObject
        {
            // Walks up the visual tree, starting from current itself, and returns the first
            // element of type T, or null at the root.
            do { if (current is T ancestor) { return ancestor; } current = VisualTreeHelper.GetParent(current); } while (current != null);
            return null;
        } // FindAncestor

        private void lvcategory_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            Vector diff = _startPoint - mousePos;

            // Only horizontal movement is tested. With a start X of 100, a move to X 103 does
            // nothing if the threshold is 4, while X 105 starts a drag.
            if (e.LeftButton != MouseButtonState.Pressed || Math.Abs(diff.X) <= SystemParameters.MinimumHorizontalDragDistance) { return; }

            ListViewItem? listViewItem = FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
            if (listViewItem == null) { return; }

            if (sender is not ListView view) { return; }

            Galteza.Data.Tables.Graphics draggedGraphic = (Galteza.Data.Tables.Graphics)view!.ItemContainerGenerator.ItemFromContainer(listViewItem);
            DataObject dragData = new DataObject("myFormat", draggedGraphic);
            // Blocks until the drop ends or is cancelled.
            DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.All);
        } // lvcategory_PreviewMouseMove

        private void lvitemslist_DragOver(object sender, DragEventArgs e)
        {
            var scrollViewer = WelraBex.Extensions.VisualTreeExtensions.GetVisualChild<ScrollViewer>(lvitemslist);
            double tolerance = 30;
            // (object)sender is the ListView, if you want to use it:
            double verticalPos = e.GetPosition((ListView)sender).Y;
            // Each DragOver event scrolls one line, so holding the pointer in an edge zone keeps
            // scrolling. The top zone is 30 px. The bottom zone is 20 px, so with a 400 px list, Y
            // 385 scrolls down and Y 375 does nothing.
            if (verticalPos < tolerance) // Top of visible list? 
            {
                scrollViewer?.LineUp(); //Scroll up.
            }
            else if (verticalPos > lvitemslist.RenderSize.Height - 20) //Bottom of visible list?
            {
                scrollViewer?.LineDown(); //Scroll down.
            }
        } // lvitemslist_DragOver

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ImagesViewModel?.ExtractAllImages();
        } // Button_Click

        private void addnewimage_Click(object sender, RoutedEventArgs e)
        {
            ImagesViewModel?.AddNewImageClick();
        } // addnewimage_Click
    } // ImagesWindow class
} // WelraBex.Modules.Tools namespace
