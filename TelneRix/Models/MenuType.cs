/*
 * Menu entry kinds; the explicit values keep each member's integer fixed even if members are
 * reordered.
 */
namespace TelneRix.Models
{
	public enum MenuType
	{
		Worksheet = 0,
		Logout = 1
	}
}
