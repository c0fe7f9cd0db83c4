/*
 * Lets callbacks run a full panel redraw from the cache.
 */
using System.Windows.Forms;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Bean;

namespace miviNor.UI.Panels{
	public delegate void RefreshAll(QQCache cache);

}
