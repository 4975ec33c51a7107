// Stand-in for the Word enumerations that VBLibrary.MSWordLib passes (Word is a host program, not served here):
// only the members it uses.

namespace Microsoft.Office.Interop.Word
{
    public enum WdReplace
    {
        wdReplaceAll = 2
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }
}
