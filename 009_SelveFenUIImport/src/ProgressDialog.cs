namespace SelveFen.UI.Import
{
}
