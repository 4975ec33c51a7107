/*
 * Selects which back-buffer implementation DoubleBufferPanel creates.
 */
namespace Altalia.DoubleBufferPanel;

public enum DrawBufferType {
	GDIPlus = 0,
	WinApi = 1,
	RazorWinApi = 2,
}
