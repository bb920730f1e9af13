// Namespaces that BelreTo's own files import and that hold nothing.
namespace BelreTo.Layout
{
}

namespace BelreTo.Interfaces
{
}
