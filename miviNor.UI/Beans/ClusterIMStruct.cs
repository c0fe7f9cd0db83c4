/*
 * Bundles a received header with its cluster message so both travel as one value.
 */
using miviNor.QQCore.Bean;

namespace miviNor.UI.Beans {
  public struct ClusterIMStruct {
    public ReceiveIMHeader Header;
    public ClusterIM IM;

    public ClusterIMStruct(ReceiveIMHeader header, ClusterIM im) {
      Header = header;
      IM = im;
    }
  }
}
