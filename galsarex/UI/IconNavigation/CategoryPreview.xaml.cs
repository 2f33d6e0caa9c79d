/*
 * Shows one icon category as a tappable row: a title, up to six icon thumbnails that fit the
 * screen width, and a trailing three-dots image. Thumbnails load in two phases driven from
 * outside. PrepareImages has each IconImage find a source: a local emoji, a stored image, or else
 * a queued download. RefreshImages then assigns the found sources to the displayed images. Each
 * phase stops doing work once every thumbnail has succeeded. A tap opens a CategoryPage, throttled
 * to one per second across all previews.
 */
using System;
using System.Collections.Generic;
using common.Core;
using galsarex.Core;
using galsarex.HttpCalls;
using Xamarin.Forms;

namespace galsarex.UI.IconNavigation
{
	public partial class CategoryPreview : Grid
	{
		public IconCategory iconCategory;
		private bool isUserCategory;

		/// <summary>
		/// Set once every thumbnail succeeds in a pass, so later calls return at once; SetupUI
		/// clears both.
		/// </summary>
		private bool donePreparingImages = false;
		private bool doneRefreshingImages = false;

		private int maxIconsShown = 6;

		private List<IconImage> iconsPreviews = new List<IconImage>();

		/// <summary>
		/// Static, so the one-second tap throttle is shared by every preview, not kept per row.
		/// </summary>
		private static DateTime lastSwitch = DateTime.MinValue;

		public CategoryPreview(IconCategory iconCategory, bool isUserCategory)
		{
			InitializeComponent();

			this.isUserCategory = isUserCategory;

			CalculateMaxIconsShown();

			SetupUI(iconCategory);
		}

		private void CalculateMaxIconsShown()
		{
			float iconWidth = 40;
			// Subtracts fixed margins and one icon width from the screen width. Example: a width
			// of 360 gives 240, and 240 / 40 = 6 icons; a width of 300 gives 180, and 4.5 floors
			// to 4.
			float androidWidth = Phone.Instance.Width - 30 - iconWidth - 45 - 5;

			//Width of all icons, icons spacing & right margin on the 6th icon
			int maxIcons = (int) Math.Floor(androidWidth / iconWidth);

			if (maxIcons >= 6)
			{
				maxIconsShown = 6;
				return;
			}

			maxIconsShown = maxIcons;
		}

		public void SetupUI(IconCategory iconCategory)
		{
			donePreparingImages = false;
			doneRefreshingImages = false;
			iconsPreviews.Clear();
			IconsStackLayout.Children.Clear();

			this.iconCategory = iconCategory;

			int iconCounter = 0;

			CategoryNameLabel.Text = CategoryNames.GetTranslatedCategoryName(iconCategory.CategoryName);

			foreach (var icon in iconCategory.Icons)
			{
				IconImage iconImage = new IconImage(icon, true, isUserCategory);

				iconsPreviews.Add(iconImage);

				//We add a StackLayout here instead of the icon itself as Xamaring (for some reason) forces the icon to have a set height
				if (Phone.Instance.IsIPhone() && isUserCategory)
				{
					StackLayout previewIconStackLayout = new StackLayout();
					previewIconStackLayout.Children.Add(iconImage);

					IconsStackLayout.Children.Add(previewIconStackLayout);
				}
				else
				{
					IconsStackLayout.Children.Add(iconImage);
				}

				iconCounter += 1;

				// The check follows the add, so at least one icon is shown whenever the category
				// has any, even if maxIconsShown is zero or negative.
				if (iconCounter >= maxIconsShown)
				{
					break;
				}
			}

			// The three-dots image is appended even when the category has no icons.
			Image tresDotsImage = new Image();
			tresDotsImage.Margin = new Thickness(15, 0, 0, 0);
			tresDotsImage.Source = "Other/other_material_three_dots.png";
			tresDotsImage.WidthRequest = 30;
			tresDotsImage.HeightRequest = 30;
			tresDotsImage.VerticalOptions = LayoutOptions.Center;
			IconsStackLayout.Children.Add(tresDotsImage);
		}

		public void PrepareImages()
		{
			if (donePreparingImages)
			{
				return;
			}

			bool newDone = true;

			// Every icon is asked on each pass rather than stopping at the first false, so all
			// missing downloads are queued in one call.
			foreach (var iconImage in iconsPreviews)
			{
				var done = iconImage.Prepare();
				if (!done) { newDone = false; }
			}

			donePreparingImages = newDone;
		}

		public void RefreshImages()
		{
			if (doneRefreshingImages)
			{
				return;
			}

			bool newDone = true;

			foreach (var iconImage in iconsPreviews)
			{
				var done = iconImage.Refresh();
				if (!done) { newDone = false; }
			}

			doneRefreshingImages = newDone;
		}

		public void OnCategorPreviwTapped(object sender, EventArgs e)
		{
			bool onIos = Phone.Instance.IsIPhone();
			
			// Calculates the time since last icon category selected.
			// Behaviour added as Android doesn't prevent the UI from re-loading
			// during quick spam on different categories
			if (lastSwitch.AddSeconds(1) < DateTime.Now)
			{
				lastSwitch = DateTime.Now;
				PageManager.Instance().SwitchToFromMainPage(new CategoryPage(this.iconCategory, isUserCategory), onIos);
			}
			else
			{
				Console.WriteLine("CategoryPreview - Preventing initializing a new CategoryPage due to spam clicking");
			}
		}
	}

	class IconImage : DaltavioImage
	{
		public DaltavioIcon Icon;

		public bool ShowingCorrectIcon = false;

		public ImageSource CurrentImageSource;

		private bool requestedDownload = false;
		private bool checkedLocalEmojy = false;

		public CategoryPage CurrentCategoryPage;

		internal IconImage(DaltavioIcon icon, bool preview, bool circular)
		{
			Icon = icon;

			Circular = circular;

			// Previews are smaller and get no tap handler; only full-size icons respond to taps.
			if (preview)
			{
				if (circular)
				{
					Margin = new Thickness(2, 6, 2, 6);
					WidthRequest = 36;
					HeightRequest = 36;
				}
				else
				{
					Margin = new Thickness(5);
					WidthRequest = 30;
					HeightRequest = 30;
				}
			}
			else
			{
				if (circular)
				{
					Margin = new Thickness(2);
					WidthRequest = 51;
					HeightRequest = 51;
				}
				else
				{
					Margin = new Thickness(5);
					WidthRequest = 45;
					HeightRequest = 45;
				}

				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.Tapped += (s, e) => OnIconTapped();

				GestureRecognizers.Add(tapGestureRecognizer);
			}
		}

		public bool Prepare()
		{
			// Returns true once a source is known; the displayed Source is only set later by
			// Refresh.
			if (ShowingCorrectIcon || CurrentImageSource != null)
			{
				return true;
			}

			//Check if it is part of the translated emojys, and if yes show it
			if (!checkedLocalEmojy)
			{
				// The local emoji lookup is tried only once per icon, even when it finds nothing.
				var localEmojy = Tools.EmojiLoader.LoadEmoji(Icon.Name);
				checkedLocalEmojy = true;

				if (localEmojy != null)
				{
					CurrentImageSource = localEmojy;
					return true;
				}
			}

			if (IconManager.Instance.HasImage(Icon.IconId, true))
			{
				CurrentImageSource = IconManager.Instance.GetImage(Icon, true);
				return true;
			}

			// A download is queued only once; later calls keep returning false until IconManager
			// reports the image as stored.
			if (!requestedDownload)
			{
				requestedDownload = true;
				Console.WriteLine("IconImage - Requesting download now on emojy with name " + Icon.Name);
				Phone.Instance.WebApiManager.QueueIconDownload(Icon);
			}

			return false;
		}

		public bool Refresh()
		{
			if (ShowingCorrectIcon)
			{
				return true;
			}

			if (CurrentImageSource == null)
			{
				//Not ready yet
				return false;
			}

			ShowingCorrectIcon = true;
			Source = CurrentImageSource;

			return true;
		}

		void OnIconTapped()
		{
			// If the icon is being used within the CategoryPage of an user icon category, 
			// then instead of sending it back to the EditActivityView, delete it.
			if (CurrentCategoryPage != null )
			{
				if (CurrentCategoryPage.IsDeletingIcons)
				{
					CurrentCategoryPage.OnIconTappedDuringDelete(this);
					return;
				}
			}

			// Passes the resolved source, which is null if Prepare never found one.
			IconsPage.OnIconPicked(Icon, CurrentImageSource, !Circular);
		}
	}
}
