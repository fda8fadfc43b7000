using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;

namespace AdministratorConsole.Core.Helpers
{
	/// <summary>
	/// This class will handle the validation and resizing of images
	/// </summary>
	public static class ImageHelper
	{
		public static byte[] ReduceImageWidth(int newWidth, string mimeType, byte[] imageData)
		{
			//Get image height and width
			using (Image img = GetImageFromByteArray(imageData))
			{

				int origWidth = img.Width;
				// Only shrinks: an image already at or below newWidth comes back as the original
				// bytes.
				if (origWidth > newWidth)
				{
					int origHeight = img.Height;

					//Start calculations
					float r = newWidth / (float)origWidth;
					// Example: 1600x1200 with newWidth 800 gives r = 0.5, so 800x600. The casts
					// truncate, so the height can come out one pixel short.
					int resizedWidth = (int)(origWidth * r);
					// since we are preservering the aspect ratio we can recalculate the height
					int resizedHeight = (int)(origHeight * r);

					//This is the result image
					var resizedImage = new Bitmap(resizedWidth, resizedHeight);
					var graphic = Graphics.FromImage(resizedImage);
					//Sets the graphic smoothing mode for the highest quality good :)
					graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

					//Draws the image using the specified size
					graphic.DrawImage(img, 0, 0, resizedWidth, resizedHeight);
					graphic.Dispose();
					//Convert the image back into a byte[]
					return GetByteArrayFromImage(mimeType, resizedImage);
				}

				//No resize required since the image is smaller than the specified size
				return imageData;
			}
		}

		/// <summary>
		/// This will return true if the specified mime type is allowed
		/// </summary>
		public static bool IsValidImageType(string mimeType)
		{
			// Only jpeg and png pass, ignoring case and surrounding whitespace. A null mimeType
			// throws.
			switch (mimeType.Trim().ToLower())
			{
				case "image/jpeg":
					return true;
				case "image/png":
					return true;
			}
			return false;
		}

		public static ImageFormat GetImageFormatFromMimeType(string mimeType)
		{
			switch (mimeType.Trim().ToLower())
			{
				case "image/jpeg":
					return ImageFormat.Jpeg;
				case "image/png":
					return ImageFormat.Png;
			}
			// Any other type yields null.
			return null;
		}

		public static string GetDescription(string filename)
		{
			using (Image img = Image.FromFile(filename))
			{
				// 0x10E is the EXIF ImageDescription tag. Its ASCII value ends in a null byte,
				// which is trimmed below.
				const int PropertyItemImageDescription = 0x10E;

				// Returns null when the tag is absent, since GetPropertyItem would throw for a
				// missing id.
				if (!img.PropertyIdList.Contains(PropertyItemImageDescription))
					return null;

				PropertyItem item = img.GetPropertyItem(PropertyItemImageDescription);
				if (item == null)
					return null;

				return System.Text.Encoding.ASCII.GetString(item.Value).TrimEnd('\0');
			}
		}

		static Image GetImageFromByteArray(byte[] iamgeData)
		{
			// The stream must stay open for the lifetime of the image.
			var m = new MemoryStream(iamgeData);
			return Image.FromStream(m);

		}

		static byte[] GetByteArrayFromImage(string mimeType, Image image)
		{
			using (var m = new MemoryStream())
			{
				image.Save(m, GetImageFormatFromMimeType(mimeType));
				return m.ToArray();
			}
		}
	}

}
