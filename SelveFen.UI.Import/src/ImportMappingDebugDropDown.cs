/*
 * Tool window of debug switches for the import mapping: three check boxes and a group of three
 * radio buttons, each read and written directly through a property, plus a button that deletes the
 * family cache directory. The caller places it against a cell rectangle with CalcBounds. It closes
 * itself on Escape or when it loses activation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SelveFen.Forms;
using SelveFen;
using DotCAD.Math;
using Rectangle = System.Drawing.Rectangle;

namespace SelveFen.UI.Import
{
    /// <summary>
    /// デバッグ ドロップダウン クラスです
    /// </summary>
    public partial class ImportMappingDebugDropDown : Form
    {
        public ImportMappingDebugDropDown()
        {
            this.InitializeComponent();
        }

        public bool NotConnectRoute
        {
            get { return this.notConnectRouteCheckBox.Checked; }
            set { this.notConnectRouteCheckBox.Checked = value; }
        }

        public bool NotUseFamilyCache
        {
            get { return this.notUseFamilyCacheCheckBox.Checked; }
            set { this.notUseFamilyCacheCheckBox.Checked = value; }
        }

        public bool AllAutoFamily
        {
            get { return this.allAutoFamilyCheckBox.Checked; }
            set { this.allAutoFamilyCheckBox.Checked = value; }
        }

        /// <summary>
        /// The getter checks DirectShape first, then FamilyInstance, and returns Default when
        /// neither is checked. The setter clears all three buttons before checking one, so no
        /// earlier choice survives. Any value other than DirectShape or FamilyInstance checks the
        /// Default button.
        /// </summary>
        public ImportSettingsPartsInstanceElementClass PartsInstanceElementClass
        {
            get
            {
                if (this.loadPartsInstanceDirectShapeRadioButton.Checked) return ImportSettingsPartsInstanceElementClass.DirectShape;
                else if (this.loadPartsInstanceFamilyInstanceRadioButton.Checked) return ImportSettingsPartsInstanceElementClass.FamilyInstance;
                else return ImportSettingsPartsInstanceElementClass.Default;
            }
            set
            {
                this.loadPartsInstanceDirectShapeRadioButton.Checked = false;
                this.loadPartsInstanceFamilyInstanceRadioButton.Checked = false;
                this.loadPartsInstanceDefaultRadioButton.Checked = false;
                switch (value)
                {
                    case ImportSettingsPartsInstanceElementClass.DirectShape:
                        this.loadPartsInstanceDirectShapeRadioButton.Checked = true;
                        break;
                    case ImportSettingsPartsInstanceElementClass.FamilyInstance:
                        this.loadPartsInstanceFamilyInstanceRadioButton.Checked = true;
                        break;
                    default:
                        this.loadPartsInstanceDefaultRadioButton.Checked = true;
                        break;
                }
            }
        }

        #region メソッド

        /// <summary>
        /// 座標計算
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            this.CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// 座標計算
        /// </summary>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            // Height is fixed at 300. Width starts as twice the border width plus the scroll bar
            // width, is raised to the cell width if that is wider, and is then clamped to
            // 400..1000. Example: a 1-pixel border, a 17-pixel scroll bar and a 250-pixel cell
            // give 19, then 250, then 400; a 1200-pixel cell ends at 1000.
            Size border = SystemInformation.BorderSize;
            Size size;

            size = new Size();
            size.Width += border.Width * 2;
            size.Height = 300;

            size.Width += SystemInformation.VerticalScrollBarWidth;
            if (size.Width < cellBounds.Width) size.Width = cellBounds.Width;

            if (size.Width < 400) size.Width = 400;
            if (size.Width > 1000) size.Width = 1000;

            // Both helpers take the cell rectangle and the size computed above; their result
            // becomes the form's Bounds.
            if (dropup)
                this.Bounds = SelveFen.Forms.ControlPaint.GetDropUpBounds(cellBounds, size);
            else
                this.Bounds = SelveFen.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
        }

        public void AcquireParameters()
        {
        }

        public void UpdateParameters()
        {
        }

        #endregion

        #region イベント ハンドラ

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Returning true marks Escape as handled, so the base class does not process it
            // further.
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Any loss of activation, such as a click outside the window, closes it.
        /// </summary>
        private void DropDownFormParameterList_Deactivate(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        private void CacheClearButton_ButtonClick(object sender, EventArgs e)
        {
            // Deletes the cache directory recursively. Any exception, for example when the
            // directory does not exist, is caught and ignored.
            try
            {
                Directory.Delete(ImportSettings.GetFamilyCacheDirectory(Import.UIApplication), true);
            }
            catch (Exception)
            {
            }

        }

    }
}
