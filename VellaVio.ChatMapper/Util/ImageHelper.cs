using System;
using System.Windows.Media.Imaging;

namespace VellaVio.ChatMapper.Util
{
	public static class ImageHelper
	{
		/// <summary>
		/// The image in the file, read at once so the file is not held open; null when it cannot be
		/// read.
		/// </summary>
		public static BitmapImage LoadImage(string filename)
		{
			try
			{
				var image = new BitmapImage();
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.UriSource = new Uri(filename, UriKind.Absolute);
				image.EndInit();
				image.Freeze();
				return image;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
