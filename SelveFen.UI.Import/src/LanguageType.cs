/*
 * Language codes with fixed integer values from zero to two.
 */
namespace SelveFen.UI.Import
{
	public enum LanguageType : int
	{
		EN = 0,
		JP = 1,
		CN = 2,
	}
}
