/*
 * Declares two void delegates, each receiving a ChatingForm together with the header and body of a
 * cluster IM or a normal IM.
 */
namespace DALDENO.UI.Panels {
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public delegate void ShowClusterIM(DALDENO.UI.Forms.ChatingForm form, ReceiveIMHeader header, ClusterIM clusterIM);
    public delegate void ShowNormalIM(DALDENO.UI.Forms.ChatingForm form, ReceiveIMHeader header, NormalIMHeader normalHeader, NormalIM normalIM);
}
