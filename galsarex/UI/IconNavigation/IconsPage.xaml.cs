/*
 * Lists icon categories for the activity editor: an add-icon button, a preview of the user's own
 * icons, then every non-empty category sorted by translated name. Categories come from
 * RepositoryPhone, and are downloaded only when none are stored. A repeating timer asks every
 * preview to prepare and refresh its images. OnIconPicked returns to the master page, hands the
 * icon to the current editor, and then downloads the icon's image, trying up to six times. One
 * static instance is reused, and Instance rebinds it to the latest editor each time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using common.Core;

using galsarex.Core;
using galsarex.HttpCalls;
using galsarex.UI.EditActivity;
using galsarex.Storage;
using galsarex.translation;


namespace galsarex.UI.IconNavigation
{
    public partial class IconsPage : ContentPage
    {
        /// <summary>
        /// One page per process; it hands the picked icon to the editor of the latest Instance call.
        /// </summary>
        private static IconsPage instance;
        /// <summary>
        /// Set true by the constructor and false on the first OnAppearing.
        /// </summary>
        public static bool CurrentlyLoading = false;

        /// <summary>
        /// Replaced on every Instance call, so the picked icon goes to the editor passed in most
        /// recently.
        /// </summary>
        private EditActivityView editActivityView;
        
        private List<IconCategory> categories;
        /// <summary>
        /// The list that was last rendered. SetupUI compares it with categories by reference to
        /// skip rebuilding.
        /// </summary>
        private List<IconCategory> shownCategories;

        private CategoryPreview userIconsPreview;

        /// <summary>
        /// Every preview added by CreateCategoryPreview, including the user preview. The timer
        /// prepares and refreshes each of them, and SetupUI empties the set before a rebuild.
        /// </summary>
        private HashSet<CategoryPreview> categoryPreviewsToUpdate = new HashSet<CategoryPreview>();

        public static IconsPage Instance(EditActivityView editActivityView)
        {
            if(instance == null)
            {
                instance = new IconsPage(editActivityView);
            }
            instance.editActivityView = editActivityView;

            return instance;
        }

        private IconsPage(EditActivityView editActivityView)
        {
            IconsPage.CurrentlyLoading = true;
            this.editActivityView = editActivityView;

            InitializeComponent();

            Title = AppResource.Phone_EditActivity_ChooseIcon;

            IconsPageNavigationBar.SetHeaderText(this.Title);
        }

        /// <summary>
        /// Stored categories are shown as they are. A download through Refresh happens only when
        /// nothing is stored, and it runs on a background task.
        /// </summary>
        protected override void OnAppearing()
        {
            IconsPage.CurrentlyLoading = false;

            if(categories == null)
            {
                categories = RepositoryPhone.Instance.LoadIconCategories();
            }

            if (categories == null)
            {
                Task.Run(() => { Refresh(); });
            }
            else
            {
                SetupUI();
            }

            base.OnAppearing();
        }

        private async void Refresh()
        {
            string remoteToken = await HttpCategory.GetUpdateToken();

            string localToken = RepositoryPhone.Instance.LoadIconSettingsUpdateToken();

            // Categories are re-downloaded when the tokens differ or none are loaded. A null remote
            // token from a failed call also differs from a stored one and triggers a download.
            if (remoteToken != localToken || categories == null)
            {
                // This local shadows the field, which is only assigned after the null check. A
                // failed download therefore leaves the field unchanged.
                var categories = await HttpCategory.GetAllCategories();

                if (categories == null)
                {
                    return;
                }

                this.categories = categories;

                RepositoryPhone.Instance.SaveIconCategories(this.categories);
                RepositoryPhone.Instance.SaveIconSettingsUpdateToken(remoteToken);

                Device.BeginInvokeOnMainThread(() =>
                {
                    SetupUI();
                });
            }
        }

        /// <summary>
        /// When the same list is requested again, only the user icons are refreshed. Otherwise
        /// everything is rebuilt in a fixed order: the add button, the user preview, then the
        /// sorted categories. Empty categories are skipped. The sorted list is stored in both
        /// fields, so a later OnAppearing with the same list takes the skip path.
        /// </summary>
        private void SetupUI()
        {
            if (categories == null)
            {
                Console.Write("IconsPage - >> ERROR << - SetupUI cancelled as categories was null");
            }

            if (categories == shownCategories) { 
                Console.WriteLine("IconsPage - Skipping category update as the same icons was requested to be shown. Refersh user icons though");
                RefreshUserIconsPreview();
                return;
            }

            Console.WriteLine("IconsPage - Building new categories");

            CategoryStacklayout.Children.Clear();
            categoryPreviewsToUpdate.Clear();

            CreateAddIconButton();
            CreateUserIconsPreview();

            categories = SortIconCategories(categories);

            foreach (IconCategory category in categories)
            {
                if (category.Icons != null && category.Icons.Count != 0)
                {
                    CreateCategoryPreview(category, false);
                }
            }

            this.shownCategories = categories;

            // OnUpdateUI always returns true, so this timer keeps repeating.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), OnUpdateUI);
        }

        /// <summary>
        /// Starts from an empty placeholder category named "user_icons", which
        /// RefreshUserIconsPreview fills once the user's icons arrive.
        /// </summary>
        private void CreateUserIconsPreview()
        {
            IconCategory userIconsCategory = new IconCategory();
            userIconsCategory.Icons = new List<DaltavioIcon>();
            userIconsCategory.CategoryName = "user_icons";

            userIconsPreview = CreateCategoryPreview(userIconsCategory, true);

            RefreshUserIconsPreview();
        }

        /// <summary>
        /// The fetch runs on a background task, and a failed fetch leaves the preview as it is. If
        /// IconCategory.Equals reports the new category equal to the shown one, nothing is redrawn.
        /// Otherwise the preview is rebuilt on the main thread.
        /// </summary>
        private void RefreshUserIconsPreview()
        {
            Task.Run(async () =>
            {
                List<DaltavioIcon> daltavioIcons = await HttpIcons.GetUserIcons();

                if (daltavioIcons == null)
                {
                    Console.WriteLine("IconsPage - >> ERROR << - Failed to load user icons. Aborting refresh user icons");
                    return;
                }

                IconCategory newUserCategory = new IconCategory();
                newUserCategory.Icons = daltavioIcons;
                newUserCategory.CategoryName = "user_icons";

                if (userIconsPreview.iconCategory.Equals(newUserCategory))
                {
                    Console.WriteLine("IconsPage - Aborting refresh of user icons as nothing has changed");
                    return;
                }

                Device.BeginInvokeOnMainThread(() => { userIconsPreview.SetupUI(newUserCategory); });
            });
        }

        private void CreateAddIconButton()
        {
            AddIconButton addIconButton = new AddIconButton();
            CategoryStacklayout.Children.Add(addIconButton);
        }

        private CategoryPreview CreateCategoryPreview(IconCategory iconCategory, bool userCategory)
        {
            CategoryPreview categoryPreview = new CategoryPreview(iconCategory, userCategory);
            CategoryStacklayout.Children.Add(categoryPreview);
            categoryPreviewsToUpdate.Add(categoryPreview);

            return categoryPreview;
        }

        /// <summary>
        /// Prepares each preview, then queues their refresh on the main thread, and always returns
        /// true.
        /// </summary>
        private bool OnUpdateUI()
        {
            foreach (CategoryPreview categoryPreview in categoryPreviewsToUpdate)
            {
                categoryPreview.PrepareImages();
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (CategoryPreview categoryPreview in categoryPreviewsToUpdate)
                {
                    categoryPreview.RefreshImages();
                }
            });

            return true;
        }

        /// <summary>
        /// The editor is notified right away without an image source. A background task then
        /// downloads the image, and once it succeeds the editor is notified again with the source.
        /// If IconManager returns a null source after a successful download, no further attempts
        /// are made.
        /// </summary>
        public static void OnIconPicked(DaltavioIcon icon, ImageSource source, bool isEmoji)
        {
            // GoBackFromIconsPageToEditActivity
            Device.BeginInvokeOnMainThread(() =>
            {
                PageManager.Instance().SwitchToMasterPage(false);

                if (Phone.Instance.Repository.HasImage(icon.IconId))
                {
                    source = IconManager.Instance.GetImage(icon, false);
                    IconsPage.instance.editActivityView.OnIconPicked(icon, isEmoji);
                }
                else
                {
                    IconsPage.instance.editActivityView.OnIconPicked(icon, isEmoji);
                }
            });

            Task.Run(async () =>
            {
                // Runs for i from 0 to 5, so at most six attempts with no delay between them. For
                // example, two failures and then a success make three calls.
                for (int i = 0; i <= 5; i++)
                {
                    bool isDone = await Phone.Instance.WebApiManager.GetImage(icon.Url, icon.IconId);

                    if (isDone)
                    {
                        source = IconManager.Instance.GetImage(icon, false);

                        if (source == null)
                        {
                            Console.WriteLine("IconsPage - Oh no. Source is null!");
                            break;
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IconsPage.instance.editActivityView.OnIconPicked(icon, isEmoji, source);
                        });

                        break;
                    }
                    else
                    {
                        Console.WriteLine("IconsPage - Failed to download image. Attempt number " + i);
                    }
                }
            });
        }

        /// <summary>
        /// Keys the categories by translated name so they can be sorted by that name using the
        /// default string comparer. Two categories with the same translated name make
        /// Dictionary.Add throw an ArgumentException.
        /// </summary>
        private List<IconCategory>  SortIconCategories(List<IconCategory> iconCategories)
        {
            // Get translated name and add category to a dictionary so that we may
            // sort the translated names list
            Dictionary<string, IconCategory> dictionary = new Dictionary<string, IconCategory>();
            List<string> names = new List<string>();

            foreach(IconCategory iconCategory in iconCategories)
            {
                string translatedName = CategoryNames.GetTranslatedCategoryName(iconCategory.CategoryName);
                names.Add(translatedName);
                dictionary.Add(translatedName, iconCategory);
            }

            names.Sort();

            List<IconCategory> sortedCategories = new List<IconCategory>();
            foreach(string name in names)
            {
                sortedCategories.Add(dictionary[name]);
            }

            return sortedCategories;
        }

        /// <summary>
        /// Does nothing if the page was never created. Otherwise the user preview is cleared from a
        /// background task.
        /// </summary>
        public static void OnLogout()
        {
            if (instance != null)
            {
                Task.Run(() => { instance.ClearUserIcons(); });
            }
        }

        /// <summary>
        /// Replaces the user preview with an empty "user_icons" category on the main thread. It
        /// does nothing if that preview was never built.
        /// </summary>
        private void ClearUserIcons()
        {
            if (userIconsPreview == null)
            {
                return;
            }

            Console.WriteLine("IconsPage - Clearing user icons upong logout");

            IconCategory newUserCategory = new IconCategory();
            newUserCategory.Icons = new List<DaltavioIcon>();
            newUserCategory.CategoryName = "user_icons";

            Device.BeginInvokeOnMainThread(() => { userIconsPreview.SetupUI(newUserCategory); });
        }
    }
}
