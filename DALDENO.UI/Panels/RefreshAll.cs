/*
 * Declares RefreshAll, a void delegate type whose only argument is a QQCache.
 */
namespace DALDENO.UI.Panels {
    using System.Windows.Forms;
    using DALDENO.Core;
    using OverredQQ.QQCore.Bean;
    using OverredQQ.QQCore.Misc;
    using DALDENO.UI;
    using DALDENO.UI.Beans;
    using DALDENO.UI.Dialogs;
    public delegate void RefreshAll(QQCache cache);
}
