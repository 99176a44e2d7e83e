/*
 * Makes the import button usable only when Revit has an active document that is not a family
 * document.
 */
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// ファミリ編集中は押すことの出来ないボタンを制御する
    /// </summary>
    public class ImportCommandAvailability : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication a, CategorySet b)
        {
            // Each missing object returns false before it is used.
            if (a.ActiveUIDocument == null) return false;
            if (a.ActiveUIDocument.Document == null) return false;
            return !a.ActiveUIDocument.Document.IsFamilyDocument;
        }
    }
}
