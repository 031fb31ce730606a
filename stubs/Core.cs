// Stand-in for the maker's shared core library, which can't be had: it declares, empty,
// the three namespaces that src/TwitterManager.cs imports and never uses.
namespace Velvetia.Core.Utils
{
}

namespace Velvetia.Core.Crypto
{
}

namespace Velvetia.Core.Erroo
{
}
