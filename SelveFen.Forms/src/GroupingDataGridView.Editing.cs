using System.Windows.Forms;

namespace SelveFen.Forms
{
    public partial class GroupingDataGridView
    {
        /// <summary>
        /// ■ 編集中のテキストボックスで Enter / Esc が押されたら編集を終えてキーを消費する
        /// Enter commits and Esc cancels the cell being edited, so the key does not reach the
        /// form's accept or cancel button; false when no text cell is being edited.
        /// </summary>
        public bool EndEditingTextBox(ref Message msg, Keys keyData)
        {
            if (!(this.EditingControl is TextBox)) return false;
            if (keyData == Keys.Enter) return this.EndEdit();
            if (keyData == Keys.Escape) return this.CancelEdit();
            return false;
        }
    }
}
