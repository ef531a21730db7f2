/*
 * Lets shared code take a photo with the camera app or pick one from the gallery and returns it as
 * JPEG bytes. Each public method stores the caller's callback, starts the external activity and
 * subscribes to MainActivity's ActivityResult. The matching handler checks the request code, loads
 * the bitmap, rotates it upright, compresses it and calls the callback with the bytes, or with
 * null on any exception. Each handler unsubscribes itself after the first result it receives, even
 * one for another request. Camera photos are rotated by their EXIF tag, gallery images by the
 * MediaStore orientation column.
 */
using System;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using AndroidX.Core.Content;
using RalsaTix.Library.Interfaces;
using FileProvider = AndroidX.Core.Content.FileProvider;
[assembly: Xamarin.Forms.Dependency(typeof(RalsaTix.Droid.Services.PictureService))]

namespace RalsaTix.Droid.Services
{
    public class PictureService : IPictureService
    {
        /// <summary>
        /// One pending callback per source; a second call before the first result replaces it.
        /// </summary>
        private EventHandler resultFromGalleryEventHandler;
        private EventHandler resultFromCameraEventHandler;

        public static string ImageUrl;

        /// <summary>
        /// Passed to StartActivityForResult and checked in the result handlers to tell the two
        /// flows apart.
        /// </summary>
        public const int CameraCode = 0;
        public const int GalleryCode = 1;

        /// <summary>
        /// Set by TakePhoto for the camera handler: the content URI the camera app writes to is
        /// used to load the image, and the file path of the same photo to read its EXIF data.
        /// </summary>
        private Android.Net.Uri pictureUri;
        private string currentPhotoPath;
        private readonly string FileProviderAuthority = "com.thesolbemex.Disciplines.fileprovider";

        public void TakePhoto(EventHandler onResult)
        {
            resultFromCameraEventHandler = onResult;

            Intent intent = new Intent(MediaStore.ActionImageCapture);
            Java.IO.File file = null;

            try
            {
                file = CreateFile();
                currentPhotoPath = file.AbsolutePath;
            }
            catch (Exception)
            { }

            // If the file cannot be created the exception is swallowed and no activity starts, so
            // the callback is never called.
            if (file != null)
            {
                pictureUri = FileProvider.GetUriForFile(MainActivity.Context, this.FileProviderAuthority, file);
                intent.PutExtra(MediaStore.ExtraOutput, pictureUri);

                MainActivity.Context.StartActivityForResult(intent, CameraCode);
                MainActivity.Context.ActivityResult += Instance_ActivityResult_Camera;
            }
        }

        public void ChoosePhotoFromGallery(EventHandler onResult)
        {
            resultFromGalleryEventHandler = onResult;

            Intent intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.InternalContentUri);
            intent.SetType("image/*");
            intent.PutExtra(MediaStore.ExtraOutput, pictureUri);

            MainActivity.Context.StartActivityForResult(intent, GalleryCode);
            MainActivity.Context.ActivityResult += Instance_ActivityResult_Gallery;
        }

        private void Instance_ActivityResult_Gallery(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // A cancelled pick leaves the callback uncalled; only the subscription is removed.
            if (requestCode == GalleryCode && resultCode == Android.App.Result.Ok)
            {
                try
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        Bitmap bitmap = MediaStore.Images.Media.GetBitmap(MainActivity.Context.ContentResolver, data.Data);
                        Bitmap rotatedBitmap = this.RotateBitmap(data.Data, bitmap);

                        rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, memoryStream);

                        byte[] bytes = memoryStream.ToArray();

                        resultFromGalleryEventHandler(bytes, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                    resultFromGalleryEventHandler(null, EventArgs.Empty);
                }
            }

            MainActivity.Context.ActivityResult -= Instance_ActivityResult_Gallery;
        }

        /// <summary>
        /// Reads the MediaStore orientation column; -1 when the row is missing, which leaves the
        /// image unrotated.
        /// </summary>
        private Bitmap RotateBitmap(Android.Net.Uri uri, Bitmap bitmap)
        {
            string[] projection = { MediaStore.Images.ImageColumns.Orientation };
            ICursor cursor = MainActivity.Context.ContentResolver.Query(uri, projection, null, null, null);

            int orientation = -1;

            if (cursor != null && cursor.MoveToFirst())
            {
                orientation = cursor.GetInt(cursor.GetColumnIndex(projection[0]));
            }
            cursor?.Close();

            Matrix matrix = new Matrix();

            // Only positive angles rotate; 0 and the -1 default keep the identity matrix, leaving
            // the image unrotated.
            if (orientation > 0)
            {
                matrix.PreRotate(orientation);
            }

            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
        }

        private void Instance_ActivityResult_Camera(int requestCode, Android.App.Result resultCode, Intent intent)
        {
            if (requestCode == CameraCode && resultCode == Android.App.Result.Ok)
            {
                try
                {
					using (var memoryStream = new MemoryStream())
					{
                        // Loads the full image back through the FileProvider URI the camera app
                        // wrote to.
                        Bitmap bitmap = MediaStore.Images.Media.GetBitmap(MainActivity.Context.ContentResolver, pictureUri);
                        Bitmap newBitmap = this.ExifRotateBitmap(currentPhotoPath, bitmap);

                        newBitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, memoryStream);

                        byte[] bytes = memoryStream.ToArray();

                        // Native pixel memory is released before the callback, since the byte
                        // array already holds the image.
                        bitmap.Recycle();
                        newBitmap.Recycle();

                        resultFromCameraEventHandler.Invoke(bytes, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                    resultFromCameraEventHandler.Invoke(null, EventArgs.Empty);
                }
                finally
                {
                    // Runs on every path through a matching camera result, prompting the collector
                    // to free the large bitmap wrappers.
                    GC.Collect();
                }
            }

            MainActivity.Context.ActivityResult -= Instance_ActivityResult_Camera;
        }

		private Bitmap ExifRotateBitmap(string filePath, Bitmap bitmap)
		{
			if (bitmap == null)
			{
				return null;
			}
			var exifInterface = new ExifInterface(filePath);
			// A file with no orientation tag reads as Normal, which maps to 0 degrees and returns
			// the bitmap unchanged.
			var orientation = exifInterface.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

			var degrees = ExifToDegrees(orientation);
			if (degrees == 0)
			{
				return bitmap;
			}

			using (var matrix = new Matrix())
			{
				matrix.PreRotate(degrees);
				return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
			}
		}

		/// <summary>
		/// Maps only the three pure rotations; Normal, flips, transposes and unknown values all
		/// give 0, so mirrored photos stay as stored.
		/// </summary>
		private int ExifToDegrees(int orientation)
		{
			switch ((Android.Media.Orientation)orientation)
			{
				case Android.Media.Orientation.Rotate90:
					{
						return 90;
					}

				case Android.Media.Orientation.Rotate180:
					{
						return 180;
					}

				case Android.Media.Orientation.Rotate270:
					{
						return 270;
					}

				default:
					{
						return 0;
					}
			}
		}

        private Java.IO.File CreateFile()
        {
            var storageDir = MainActivity.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            // CreateTempFile puts a unique part between the prefix and the .jpg suffix, so each
            // photo gets a new file in the app's external Pictures folder.
            return Java.IO.File.CreateTempFile("tur", ".jpg", storageDir);
        }
    }
}
