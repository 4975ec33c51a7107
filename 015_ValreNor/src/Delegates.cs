using System.Drawing;

namespace ValreNor
{
    /// <summary>
    /// Gives the HTML page for a request path, or null when there is none.
    /// </summary>
    public delegate void DelegateOnTextData(string path, out string html);

    /// <summary>
    /// Gives the picture for a request path, or null when there is none.
    /// </summary>
    public delegate void DelegateOnImageData(string path, out Image image);
}
