/*
 * Licence tiers that License returns, and main-window layout choices.
 */
namespace VellaVio.ChatMapper.Enums
{
	public enum LicenceType
	{
		Invalid,
		Standard,
		Pro
	}

	public enum WindowLayouts
	{
		Default,
		Vertical,
		Split,
		User
	}
}
