// Stand-in for the Vectrosity line library: the game only names its namespace in using lines.
namespace Vectrosity
{
	internal static class NamespaceMarker
	{
	}
}
