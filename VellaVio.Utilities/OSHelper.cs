/*
 * Gives two system queries: whether Windows is 64-bit, read from Environment, and a WMI query of
 * Win32_VideoController that writes each card's name, driver version and current resolution as one
 * line.
 */
using System;
using System.Linq;
using System.Management;

namespace VellaVio.Utilities
{
	public static class OSHelper
	{
		public static bool Is64BitOperatingSystem { get { return Environment.Is64BitOperatingSystem; } }
	}

	public static class SystemInfoHelper
	{
		/// <summary>
		/// Name, driver version and resolution of each video card, one per line.
		/// </summary>
		public static string GetVideoCardInfo()
		{
			using (var searcher = new ManagementObjectSearcher("SELECT Name, DriverVersion, CurrentHorizontalResolution, CurrentVerticalResolution FROM Win32_VideoController"))
				return string.Join(Environment.NewLine, searcher.Get().Cast<ManagementObject>().Select(card =>
					card["Name"] + ", driver " + card["DriverVersion"] + ", " + card["CurrentHorizontalResolution"] + "x" + card["CurrentVerticalResolution"]));
		}
	}
}
