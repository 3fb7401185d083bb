// Stand-in for the Expression Encoder media item: decodes nothing. A clip has no embedded markers,
// no known duration, and its thumbnails are blank images of the asked size.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Microsoft.Expression.Encoder
{
	public class MediaItem
	{
		public MediaItem(string fileName)
		{
			if (!File.Exists(fileName)) throw new FileNotFoundException(fileName);
			Name = Path.GetFileNameWithoutExtension(fileName);
			MainMediaFile = new MediaFile();
			Markers = new List<Marker>();
		}

		public string Name { get; private set; }
		public MediaFile MainMediaFile { get; private set; }
		public TimeSpan PlaybackDuration { get { return TimeSpan.Zero; } }
		public List<Marker> Markers { get; private set; }
	}

	public class MediaFile
	{
		public Bitmap GetThumbnail(TimeSpan time, Size size)
		{
			return new Bitmap(size.Width, size.Height);
		}
	}

	public class Marker
	{
		public TimeSpan Time { get; set; }
		public string Value { get; set; }
	}
}
