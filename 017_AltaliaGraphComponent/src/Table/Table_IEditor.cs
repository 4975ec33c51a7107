/*
 * Declares the parameterless callback type used to signal that table editor data changed.
 */
namespace Altalia.GraphComponent.Table
{
    public delegate void TableEditorDataChangedDelegate();
}
