/*
 * Delegate shapes pairing a chat window with the parts of a received contact or group message.
 */
using System.Windows.Forms;
using miviNor.UI.Forms;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Bean;

namespace miviNor.UI.Panels
{
	public delegate void ShowNormalIM(ChatingForm form,ReceiveIMHeader header,NormalIMHeader normalHeader,NormalIM normalIM);
	public delegate void ShowClusterIM(ChatingForm form,ReceiveIMHeader header, ClusterIM clusterIM);
}
