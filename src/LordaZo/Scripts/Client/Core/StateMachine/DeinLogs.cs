// TrickShotState names this logging namespace but uses nothing from it; only the name is left.
namespace DeinLogs
{
	internal static class Marker
	{
	}
}
