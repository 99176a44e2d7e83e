/*
 * Shows every built-in parameter that a Revit element holds, one grid row each, with its name,
 * storage type and value. The Load handler fills the grid once, and each radio-button change first
 * swaps the element field between the host element and its analytical model, then rebuilds the
 * whole grid. The field is the only state the handlers share, so the grid always reflects
 * whichever object it currently holds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB.Structure;

namespace SelveFen
{
    public partial class DebugParameterDialog : Form
    {
        private Autodesk.Revit.DB.Element element;

        /// <summary>
        /// The two radio buttons are enabled only when the element has an analytical model at
        /// construction, so switching can only start from an element that has one.
        /// </summary>
        public DebugParameterDialog(Autodesk.Revit.DB.Element element)
        {
            InitializeComponent();
            LanguageText.SetupDefaultFont(this);
            this.element = element;
            var isStructure = element.GetAnalyticalModel() != null;
            elementRadioButton.Enabled = isStructure;
            analyticalModelRadioButton.Enabled = isStructure;
        }

        #region Private methods

        /// <summary>
        /// Initialize parameter list.
        /// </summary>
        private void InitializeList()
        {
            // Class name.
            elementClassTypeLabel.Text = element.GetType().ToString();

            // List.
            int rowIndex;
            Autodesk.Revit.DB.Parameter parameter;
            // Every value of the BuiltInParameter enum is tried against the element, so the row
            // order follows the enum's order rather than anything stored on the element.
            var builtInParameters = Enum.GetValues(typeof(Autodesk.Revit.DB.BuiltInParameter)) as Autodesk.Revit.DB.BuiltInParameter[];
            parameterDataGridView.Rows.Clear();
            for (int i = 0; i < builtInParameters.Length; i++)
            {
                var builtInParameter = builtInParameters[i];
                parameter = element.get_Parameter(builtInParameter);
                // A parameter the element lacks comes back as null, and one with no storage type
                // has no value to read, so neither gets a row.
                if (parameter == null || parameter.StorageType == Autodesk.Revit.DB.StorageType.None)
                {
                    continue;
                }
                rowIndex = parameterDataGridView.Rows.Add();
                if (rowIndex == -1)
                {
                    continue;
                }

                parameterDataGridView.Rows[rowIndex].Cells[0].Value = builtInParameter.ToString();
                parameterDataGridView.Rows[rowIndex].Cells[1].Value = parameter.StorageType.ToString();
                switch (parameter.StorageType)
                {
                    case Autodesk.Revit.DB.StorageType.Integer:
                        var integer = parameter.AsInteger();
                        parameterDataGridView.Rows[rowIndex].Cells[2].Value = integer.ToString();
                        break;
                    case Autodesk.Revit.DB.StorageType.Double:
                        var doubleValue = parameter.AsDouble();
                        parameterDataGridView.Rows[rowIndex].Cells[2].Value = doubleValue.ToString();
                        break;
                    case Autodesk.Revit.DB.StorageType.String:
                        parameterDataGridView.Rows[rowIndex].Cells[2].Value = parameter.AsString();
                        break;
                    case Autodesk.Revit.DB.StorageType.ElementId:
                        var id = parameter.AsElementId().IntegerValue;
                        // The id is shown as eight hex digits; for example 255 gives "0x000000ff".
                        parameterDataGridView.Rows[rowIndex].Cells[2].Value = "0x" + id.ToString("x8");
                        // Only a valid id is looked up in the document; if the lookup finds an
                        // element, its runtime type is appended to the hex text in brackets.
                        if (parameter.AsElementId() != Autodesk.Revit.DB.ElementId.InvalidElementId)
                        {
                            var paramElement = element.Document.GetElement(parameter.AsElementId());
                            if (paramElement != null)
                            {
                                parameterDataGridView.Rows[rowIndex].Cells[2].Value += " [ " + paramElement.GetType().ToString() + " ]";
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// This method will be called when Dialog loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DebugParameterDialog_Load(object sender, EventArgs e)
        {
            InitializeList();
        }

        /// <summary>
        ///　This method called when checked changed radio button value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ElementRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Change the target element.
            if (elementRadioButton.Checked)
            {
                // Both radio buttons share this handler, so a single switch can call it more than
                // once. The type checks here and below leave the element unchanged when it already
                // matches the selection.
                if (typeof(AnalyticalModel).IsInstanceOfType(element))
                {
                    // From an analytical model, the element it belongs to is found by looking up
                    // its element id in the same document.
                    element = element.Document.GetElement(((AnalyticalModel)element).GetElementId());
                }
            }
            else
            {
                if (!typeof(AnalyticalModel).IsInstanceOfType(element))
                {
                    element = element.GetAnalyticalModel();
                }
            }

            // The grid is rebuilt from scratch each time, because InitializeList clears all rows
            // before filling them.
            InitializeList();
        }
        #endregion
    }
}
