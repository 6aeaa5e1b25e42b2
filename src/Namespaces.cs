// Namespaces that files name in their using lines; no type of the game lives in them.
namespace Stores
{
}

namespace Zalvitor.ParentLockModes
{
}
