using System.Collections.Immutable;
using System.Linq.Expressions;

namespace SelveFen.UI.Import
{
}
