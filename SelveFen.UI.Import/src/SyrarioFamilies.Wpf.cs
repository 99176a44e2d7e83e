using System.Windows;
using System.Windows.Controls;

namespace SelveFen.UI.Import
{
}
