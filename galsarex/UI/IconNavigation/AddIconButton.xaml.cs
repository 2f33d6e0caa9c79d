/*
 * Lets the user add a custom icon from the camera or photo library. A tap checks camera permission
 * for the platform, then opens a square image cropper. Its success callback reads the cropped
 * file, shrinks it when large, returns the edit view to the master page with a loading indicator,
 * and uploads the bytes. On a successful upload the image is fetched by its returned URL and id
 * before the edit view is told the icon was picked; on failure a banner alert is shown and the
 * indicator hidden.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using galsarex.Core;
using galsarex.HttpCalls;
using galsarex.Tools;
using galsarex.translation;
using galsarex.UI.Banner;
using galsarex.UI.EditActivity;
using Xamarin.Forms;
using Stormlion.ImageCropper;

namespace galsarex.UI.IconNavigation
{
	public partial class AddIconButton : Frame
	{
		/// <summary>
		/// Counts denied-permission taps on Android for the lifetime of this button. It is never
		/// reset, so once it reaches three, every later denied tap also shows the alert.
		/// </summary>
		private int addIconAttempts = 0;

		public AddIconButton()
		{
			InitializeComponent();

			AddIconLabel.Text = AppResource.Phone_IconEditor_AddIcon;
		}

		/// <summary>
		/// The two platform checks are independent; on a platform that matches neither, the tap
		/// does nothing.
		/// </summary>
		public void OnAddIconTapped(object sender, EventArgs e)
		{
			if (Phone.Instance.IsAndroid())
			{
				PrepareAddIconAndroid();
			}

			if (Phone.Instance.IsIPhone())
			{
				PrepareAddIconIOS();
			}
		}

		private async void PrepareAddIconAndroid()
		{
			var permissionResponse = PermissionHandler.GetCameraPermission();

			if (permissionResponse == PermissionHandler.CameraPermission.Denied)
			{
				addIconAttempts += 1;
				PermissionHandler.RequestCameraPermission();

				// Example: the first and second denied taps only request permission again, while
				// the third and later ones also show the warning; none of them opens the cropper.
				if (addIconAttempts >= 3)
				{
					string header = AppResource.Phone_Warning_CameraPermissionDenied_Header;
					string body = AppResource.Phone_Warning_CameraPermissionDenied_Content;
					string cancel = AppResource.General_Cancel;
					await Application.Current.MainPage.DisplayAlert(header, body, cancel);
				}

				return;
			}
			else if (permissionResponse == PermissionHandler.CameraPermission.Unknown)
			{
				Console.WriteLine("AddIconButton - >> ERROR << - Camera permission is unknown.");
			}

			// Reached when permission is granted or, after logging, unknown; Android proceeds in
			// the unknown case, whereas iOS aborts.
			InitiateAddIcon();
		}

		private async void PrepareAddIconIOS()
		{
			var permissionResponse = PermissionHandler.GetCameraPermission();

			Console.WriteLine("AddIconButton - CameraPermission are " + permissionResponse);

			if (permissionResponse == PermissionHandler.CameraPermission.Unknown)
			{
				Console.WriteLine("AddIconButton - >> ERROR << - Add icon aborted as camera permission is unknown");
				return;
			}

			// On iOS a denial shows the warning on every tap without requesting permission again.
			if (permissionResponse == PermissionHandler.CameraPermission.Denied)
			{
				Console.WriteLine("AddIconButton - Camera permission denied. Showing warning");

				string header = AppResource.Phone_Warning_CameraPermissionDenied_Header;
				string body = AppResource.Phone_Warning_CameraPermissionDenied_Content;
				string cancel = AppResource.General_Cancel;

				await Application.Current.MainPage.DisplayAlert(header, body, cancel);
			}
			else
			{
				InitiateAddIcon();
			}
		}

		private void InitiateAddIcon()
		{
			// Android crops to an oval and iPhone to a rectangle; both use a 1:1 aspect ratio.
			var cropShape = ImageCropper.CropShapeType.Oval;

			if (Phone.Instance.IsIPhone())
			{
				cropShape = ImageCropper.CropShapeType.Rectangle;
			}

			var imageCropper = new ImageCropper()
			{
				SelectSourceTitle = AppResource.Phone_IconEditor_Dialogue_Header,
				TakePhotoTitle = AppResource.Phone_IconEditor_Dialogue_TakePhoto,
				PhotoLibraryTitle = AppResource.Phone_IconEditor_Dialogue_PhotoLibrary,
				PageTitle = "",
				AspectRatioX = 1,
				AspectRatioY = 1,
				CropShape = cropShape,

				//call backs.
				Success = (imageFile) =>
				{
					//Exit silently if I undo the crop.
					if (imageFile is null)
					{
						{
							Console.WriteLine("AddIconButton - ImageFile is null. Aborting adding icon");
							return;
						}
					}

					//we need to mannualy get hte file as bytes.
					byte[] imageAsBytes = File.ReadAllBytes(imageFile);

					Console.WriteLine("AddIconButton - Original byte size is " + imageAsBytes.Length);

					imageAsBytes = CompressImage(imageAsBytes);

					// View changes are posted to the main thread; if no edit view instance exists
					// nothing is shown, but the upload below still runs.
					Device.BeginInvokeOnMainThread(() =>
					{
						if (EditActivityView.GetInstance() != null)
						{
							EditActivityView.GetInstance().SetDefaultIcon();
							EditActivityView.GetInstance().ShowIconLoadingIndicator();
							PageManager.Instance().SwitchToMasterPage();
						}
					});


					AttemptUploadImage(imageAsBytes);
				}
			};

			//Opens the Crop Modal.
			imageCropper.Show(AppPage.Instance);
		}

		private byte[] CompressImage(byte[] imageAsBytes)
		{
			// Example: a 250000-byte image is returned unchanged, while a 450000-byte one is
			// passed to the compressor.
			int byteUpperLimit = 300000;

			//Don't try to compress an image if we're fine
			if (imageAsBytes.Length <= byteUpperLimit)
			{
				return imageAsBytes;
			}

			// Android compresses at 0.5, and other platforms pass 0.
			float qualityRatio = 0f;

			//Android got a failsafe solution now, but still not optimal
			if (Phone.Instance.IsAndroid())
			{
				qualityRatio = 0.5f;
			}

			Console.WriteLine("AddIconButton - Attempting to compress image of size " + imageAsBytes.Length + " with quality ratio " + qualityRatio);
			byte[] convertedArray = ImageHandler.CompressImage(imageAsBytes, qualityRatio);

			// When compression fails the original bytes are returned, so an oversized image is
			// still uploaded rather than dropped.
			if (convertedArray == null)
			{
				Console.WriteLine("AddIconButton - >> ERROR << - Failed to compress image");
				return imageAsBytes;
			}

			// Sizes use integer division, so 450000 bytes logs as 450.
			Console.WriteLine("AddIconButton - Compressing image. Went form " + imageAsBytes.Length / 1000 + " to " + convertedArray.Length / 1000 + " kilobytes");

			return convertedArray;
		}

		private async Task AttemptUploadImage(byte[] imageAsBytes)
		{
			HttpIcons.UploadImageResult result = await HttpIcons.UploadImage(imageAsBytes);

			if (result.Success)
			{
				// This is awaited before the main-thread update, so OnIconPicked runs only after
				// the fetch completes.
				await Phone.Instance.WebApiManager.GetImage(result.Icon.Url, result.Icon.IconId);

				Device.BeginInvokeOnMainThread(() =>
				{
					if (EditActivityView.GetInstance() != null)
					{
						EditActivityView.GetInstance().HideIconLoadingIndicator();
						EditActivityView.GetInstance().OnIconPicked(result.Icon, false);
					}
				});

				Console.WriteLine("UploadIconHandler - Icon uploaded successfully");
			}
			else
			{
				// The failure path hides the indicator behind a null check, because GetInstance
				// can return null, as the success path also allows for.
				string failedWarning = AppResource.Phone_Alert_UploadIcon_Failed;

				BannerViewManager.ShowMessage(failedWarning, BannerViewManager.BannerType.Alert);

				Console.WriteLine("UploadIconHandler - Icon failed to upload");

				Device.BeginInvokeOnMainThread(() =>
				{
					EditActivityView.GetInstance()?.HideIconLoadingIndicator();
				});
			}
		}
	}
}
