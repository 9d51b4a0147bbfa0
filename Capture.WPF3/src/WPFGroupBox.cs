/*
 * Treats a group box as a plain headered content control and adds nothing of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Capture.DNET11;

namespace Capture.WPF3
{
	public class WPFGroupBox : WPFHeaderedContentControl
	{
		public WPFGroupBox(WPFElementInfo elementInfo) : base(elementInfo)
		{
		}
	}
}
