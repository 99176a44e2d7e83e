/*
 * Delegate signatures for three row-move events (start, move and insert), each taking the sender
 * and its own argument type.
 */
using Autodesk.Revit.DB;

namespace SelveFen
{
    public delegate void DataGridViewRowsMoveStartEventHandler(object sender, DataGridViewRowsMoveStartEventArgs e);

    public delegate void DataGridViewRowsMoveEventHandler(object sender, DataGridViewRowsMoveEventArgs e);

    public delegate void DataGridViewRowsMoveInsertEventHandler(object sender, DataGridViewRowsMoveInsertEventArgs e);
}
