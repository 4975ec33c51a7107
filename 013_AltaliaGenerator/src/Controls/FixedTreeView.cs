/*
 * A Windows Forms TreeView that handles window message 0x203 itself, marking it handled with a
 * zero result instead of passing it to the base control. Every other message reaches the base
 * control unchanged.
 */
using System.Security.Permissions;
using System.Windows.Forms;

namespace Altalia.Generator.Controls
{
	public class FixedTreeView : TreeView
	{
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
		{
			if(m.Msg == 0x203)
			{
				m.Result= System.IntPtr.Zero;
				return;
			}
			base.WndProc(ref m);
		}
	}
}
