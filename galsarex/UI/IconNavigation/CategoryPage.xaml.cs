/*
 * Shows one icon category as rows of IconImage views and loads their images over several passes
 * until all are shown. CreateIconImages builds the rows and starts a background PrepareImages. A
 * timer then keeps calling OnUpdateUI, which queues another PrepareImages and a main-thread
 * RefreshImages, until both done flags are set. For a user category, icons can be picked for
 * deletion; they are deleted through HttpIcons one by one, and then the user icons are fetched
 * again and the rows rebuilt. iconImages, the two done flags and the selection list are shared
 * between the UI thread and background tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using galsarex.Core;
using galsarex.HttpCalls;
using common.Core;

namespace galsarex.UI.IconNavigation
{
    public partial class CategoryPage : ContentPage
    {
        /// <summary>
        /// RefreshView replaces this category's Icons list with the freshly fetched user icons
        /// before the rows are rebuilt.
        /// </summary>
        private IconCategory iconCategory;
        /// <summary>
        /// Rebuilt by CreateIconImages. PrepareImages reads it on a background task; RefreshImages
        /// and the delete methods read it on the main thread.
        /// </summary>
        private List<IconImage> iconImages = new List<IconImage>();
        private bool isUserCategory;

        /// <summary>
        /// Used only by the row and margin calculations here.
        /// </summary>
        private int iconWidth = 55;
        private int stackSpacing = 2;

        /// <summary>
        /// Set by PrepareImages and RefreshImages only when every image reports finished in a
        /// single pass. CreateIconImages resets both flags, and OnUpdateUI stops its timer once
        /// both are true.
        /// </summary>
        private bool donePreparingImages;
        private bool doneRefreshingImages;

        /// <summary>
        /// True between InitiateDeleteIcons and HideDeleteIcons.
        /// </summary>
        public bool IsDeletingIcons;
        /// <summary>
        /// The user icons picked for deletion, in the order they were tapped. HideDeleteIcons
        /// empties it.
        /// </summary>
        private List<IconImage> preparedUserIconsToDelete = new List<IconImage>();

        /// <summary>
        /// Applied to every icon when delete mode starts, and to an icon again when it is
        /// deselected.
        /// </summary>
        private float fadedOpacity = 0.2f;

        /// <summary>
        /// InitializeComponent must run first, because the named XAML elements used below exist
        /// only after it. Both fields are assigned before CreateIconImages, which reads them.
        /// </summary>
        public CategoryPage(IconCategory iconCategory, bool isUserCategory)
        {
            InitializeComponent();

            VerticalStackLayout.Spacing = stackSpacing;

            if (Phone.Instance.IsAndroid())
            {
                HeaderNavigationBar.SetHeaderText(CategoryNames.GetTranslatedCategoryName(iconCategory.CategoryName));
            }
            else
            {
                Title = CategoryNames.GetTranslatedCategoryName(iconCategory.CategoryName); 
            }
            DeleteIconsLabel.Text = translation.AppResource.Phone_IconEditor_SelectToDelete;
            ConfirmDeleteSelectedLabel.Text = translation.AppResource.Phone_IconEditor_DeleteSelected;
            CancelDeleteSelectedLabel.Text = translation.AppResource.General_Cancel;

            this.iconCategory = iconCategory;
            this.isUserCategory = isUserCategory;

            if (isUserCategory)
            {
                PrepareUserCategoryPage();
            }

            CreateIconImages();
        }

        /// <summary>
        /// Shows the add-icon button and the delete controls, which only user categories offer.
        /// </summary>
        private void PrepareUserCategoryPage()
        {
            AddIconButtonFrame.IsVisible = true;
            DeleteGrid.IsVisible = true; 
        }

        /// <summary>
        /// Icons are laid out in order, and a new row starts whenever the counter wraps to 0. For
        /// example, 13 icons at 6 per row give rows of 6, 6 and 1. Rows are appended to
        /// VerticalStackLayout, so RefreshView clears the old rows before calling this again.
        /// </summary>
        private void CreateIconImages()
        {
            int rowIconsCount = CalculateIconsPerHorizontalStack();
            int currentRowIconCount = 0;

            iconImages.Clear();
            donePreparingImages = false;
            doneRefreshingImages = false;

            StackLayout horizontalStack = null;
            // Example: width 360 and 6 icons per row give 360 - (330 + 10) = 20, so each side
            // margin is 10.
            float totalHorizontalMargines = Phone.Instance.Width - (rowIconsCount * iconWidth + (rowIconsCount - 1) * stackSpacing);
            float horizontalMargin = totalHorizontalMargines / 2;

            bool isFirstRow = true;

            foreach (DaltavioIcon daltavioIcon in iconCategory.Icons)
            {
                IconImage iconImage = new IconImage(daltavioIcon, false, isUserCategory);
                iconImages.Add(iconImage);
                iconImage.CurrentCategoryPage = this;
                // This first Refresh has its result ignored. Completion is tracked later by
                // RefreshImages.
                iconImage.Refresh();

                if (currentRowIconCount == 0)
                {
                    horizontalStack = new StackLayout();
                    horizontalStack.HorizontalOptions = LayoutOptions.Start;
                    horizontalStack.Orientation = StackOrientation.Horizontal;
                    horizontalStack.Spacing = stackSpacing;

                    // Only the first row of a standard category gets a 25 top margin.
                    if(!isUserCategory && isFirstRow)
                    {
                        horizontalStack.Margin = new Thickness(horizontalMargin, 25, horizontalMargin, 0);
                    }
                    else
                    {
                        horizontalStack.Margin = new Thickness(horizontalMargin, 0, horizontalMargin, 0);
                    }

                    // Cleared after the first row, so every later row gets a zero top margin.
                    isFirstRow = false;

                    VerticalStackLayout.Children.Add(horizontalStack);
                }

                horizontalStack.Children.Add(iconImage);

                currentRowIconCount++;

                if (currentRowIconCount == rowIconsCount)
                {
                    currentRowIconCount = 0;
                }
            }

            // The first prepare pass runs off the main thread, so building the page is not held up
            // by image work.
            Task.Run(() => { PrepareImages(); });
        }

        /// <summary>
        /// Each icon needs its width plus one spacing, except the last, which is why one spacing is
        /// added to the width. For example, a width of 414 gives 416 / 57 = 7.29, floored to 7. The
        /// icons then take 7 * 55 + 6 * 2 = 397, leaving a side margin of 8.5.
        /// </summary>
        private int CalculateIconsPerHorizontalStack()
        {
            float deviceWidth = Phone.Instance.Width;
           
            // A row holds as many icons as fit with the stackSpacing between them, so the margin
            // in CreateIconImages is never negative. A width under 55 gives 0 icons per row, and
            // then no row is ever created.
            return (int)Math.Floor( (deviceWidth + stackSpacing) / (iconWidth + stackSpacing));
        }

        /// <summary>
        /// Each appearance starts a new timer, but only on iPhone or Android. If the images are
        /// already done, that timer's first tick returns false.
        /// </summary>
        protected override void OnAppearing()
        {
            if (Phone.Instance.IsIPhone())
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(100), OnUpdateUI);
            }

            // On Android we can use a 250 milseconds wait before starting to render.
            // This way the main thread will open the category page instantly and then start the 
            // Image render afterwards, thus making for a smoother launch
            if (Phone.Instance.IsAndroid())
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(250), OnUpdateUI);
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Both calls are only queued, so the flags checked below come from earlier ticks. The
        /// timer therefore stops on a tick after the one in which the work finished.
        /// </summary>
        private bool OnUpdateUI()
        {           
            Task.Run(() => { PrepareImages(); });

            Device.BeginInvokeOnMainThread(() => { RefreshImages(); });

            if (donePreparingImages && doneRefreshingImages)
            {
                return false; // AKA stop refreshing. 
            }
            else
            {
                return true; // AKA continue refreshing.
            }
        }

        /// <summary>
        /// Each pass calls Prepare on every image, including those already finished. It counts as
        /// done only if all of them report finished in that same pass. For example, with three
        /// images where one returns false, the next tick retries all three.
        /// </summary>
        public void PrepareImages()
        {
            if(donePreparingImages)
            {
                return;
            }

            bool isDone = true;    

            // A copy, as the main thread may rebuild iconImages meanwhile.
            foreach (IconImage im in iconImages.ToArray())
            {
                bool finnished = im.Prepare();

                if (!finnished)
                {
                    isDone = false;
                }
            }

            donePreparingImages = isDone;
        }

        /// <summary>
        /// Runs on the main thread, where iconImages is also rebuilt, so it iterates the list
        /// directly instead of a copy.
        /// </summary>
        public void RefreshImages()
        {
            if(doneRefreshingImages)
            {
                return;
            }

            bool isDone = true;

            foreach (IconImage im in iconImages)
            {
                bool finnished = im.Refresh();

                if (!finnished)
                {
                    isDone = false;
                }
            }

            doneRefreshingImages = isDone;
        }

        private void OnInitiateDeleteTapped(object sender, System.EventArgs e)
        {
            Console.WriteLine("CategoryPage - On Initiate Delete Tapped");

            InitiateDeleteIcons();
        }

        private void OnCancelDeleteTapped(object sender, System.EventArgs e)
        {
            Console.WriteLine("CategoryPage - On Cancel Delete Tapped");

            HideDeleteIcons();
        }

        private void OnConfirmDeleteTapped(object sender, System.EventArgs e)
        {
            Console.WriteLine("CategoryPage - On Confirm Delete Tapped");

            // The deletion runs on a background task because it makes network calls.
            // AttemptDeleteImages returns early if nothing is selected.
            Task.Run(() => { AttemptDeleteImages(); });
        }

        /// <summary>
        /// Fades every icon and the add button, so that only selected icons appear at full opacity.
        /// The confirm label stays gray until OnIconTappedDuringDelete records a selection.
        /// </summary>
        private void InitiateDeleteIcons()
        {
            IsDeletingIcons = true;

            ConfirmDeleteSelectedLabel.TextColor = Color.LightGray;
            OnDeleteSelectedGrid.IsVisible = true;
            DeleteIconsLabel.IsVisible = false;

            foreach (IconImage iconImage in iconImages)
            {
                iconImage.Opacity = fadedOpacity;
            }

            AddIconButtonFrame.Opacity = fadedOpacity;
        }

        /// <summary>
        /// The selection is cleared on the calling thread. The visual reset is sent to the main
        /// thread because AttemptDeleteImages calls this from a background task.
        /// </summary>
        private void HideDeleteIcons()
        {
            IsDeletingIcons = false;
            preparedUserIconsToDelete.Clear();

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (IconImage iconImage in iconImages)
                {
                    iconImage.Opacity = 1.0f;
                }

                OnDeleteSelectedGrid.IsVisible = false;
                DeleteIconsLabel.IsVisible = true;

                AddIconButtonFrame.Opacity = 1.0f;
            });
        }

        /// <summary>
        /// Standard icons cannot be selected. Tapping toggles an icon in and out of the selection,
        /// and the confirm label shows whether anything is selected. For example, tapping A once
        /// highlights the label (count 1), and tapping A again turns it gray (count 0).
        /// </summary>
        internal void OnIconTappedDuringDelete(IconImage iconImage)
        {
            if (iconImage.Icon.IsStandardIcon())
            {
                return;
            }

            if (preparedUserIconsToDelete.Contains(iconImage))
            {
                preparedUserIconsToDelete.Remove(iconImage);
                iconImage.Opacity = fadedOpacity;
            }
            else
            {
                preparedUserIconsToDelete.Add(iconImage);
                iconImage.Opacity = 1.0f;
            }

            if(preparedUserIconsToDelete.Count == 0)
            {
                ConfirmDeleteSelectedLabel.TextColor = Color.LightGray;
            }
            else
            {
                ConfirmDeleteSelectedLabel.TextColor = Color.FromHex("#428DFF");
            }
        }

        /// <summary>
        /// Icons whose Icon is null are logged and skipped. Deletes are sent one at a time and stop
        /// at the first failure. For example, with three ids where the second fails, the third is
        /// never sent. The view is refreshed whether or not the deletes succeeded.
        /// </summary>
        private async void AttemptDeleteImages()
        {
            if (preparedUserIconsToDelete.Count == 0)
            {
                Console.WriteLine("CategoryPage - Delete icons tapped, but no icons have been selected. Skipping");
                return;
            }

            bool hasSucceeded = true;

            List<string> selectedUserIconIds = new List<string>();
            foreach(IconImage iconImage in preparedUserIconsToDelete)
            {
                if (iconImage.Icon != null)
                {
                    selectedUserIconIds.Add(iconImage.Icon.IconId);
                }
                else
                {
                    Console.WriteLine("CategoryPage - >> ERROR << - Failed to delete from IconView as Icon was null");
                }
            }

            // The delete UI is hidden before the network calls, so it closes at once. Hiding it
            // clears preparedUserIconsToDelete, whose ids are copied above.
            HideDeleteIcons();

            foreach (string iconId in selectedUserIconIds)
            {
                hasSucceeded = await HttpIcons.DeleteUserIcon(iconId);

                if (!hasSucceeded)
                {
                    break;
                }
            }

            if (hasSucceeded)
            {
                Console.WriteLine("CategoryPage - Succesfully deleted icons");
            }
            else
            {
                Console.WriteLine("CategoryPage - One or more icons failed to be deleted");
            }

            RefreshView();
        }

        /// <summary>
        /// If the fetch returns null, the current rows and category stay as they are. Otherwise the
        /// rebuild is done on the main thread, where the layout may be changed.
        /// </summary>
        private async void RefreshView()
        {
            List<DaltavioIcon> categoryIcons = await HttpIcons.GetUserIcons();

            if (categoryIcons == null)
            {
                Console.WriteLine("CategoryPage - Failed to refresh view as icons could not be fetched");
                return;
            }

            iconCategory.Icons = categoryIcons;

            Device.BeginInvokeOnMainThread(() =>
            {
                ClearHorizontalStacks();
                CreateIconImages();
                // The polling starts again for the rebuilt icons, until their images are shown.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), OnUpdateUI);
            });
        }

        /// <summary>
        /// Walks backwards from the last child so removals don't shift indexes still to be visited.
        /// It stops above index 1, so the first two children are kept. Children that are not
        /// StackLayouts are logged and left in place.
        /// </summary>
        private void ClearHorizontalStacks()
        {
            for (int i = VerticalStackLayout.Children.Count - 1; i > 1; i--)
            {
                StackLayout horizontalStack = VerticalStackLayout.Children[i] as StackLayout;

                if (horizontalStack == null)
                {
                    Console.WriteLine("CategoryPage - >> ERROR << - The " + i + " numver view in VerticalStackLayout was not recognized as a stack layout");
                    continue;
                }

                VerticalStackLayout.Children.RemoveAt(i);
            }
        }
    }
}
