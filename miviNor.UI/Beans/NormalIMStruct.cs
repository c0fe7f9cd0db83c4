/*
 * Groups the received header, the normal-message header and the message body into one value, all
 * set together by the constructor.
 */
using miviNor.QQCore.Bean;

namespace miviNor.UI.Beans {
  public struct NormalIMStruct {
    public ReceiveIMHeader Header;
    public NormalIMHeader NormalHeader;
    public NormalIM IM;

    public NormalIMStruct(ReceiveIMHeader header, NormalIMHeader normalHeader, NormalIM im) {
      Header = header;
      NormalHeader = normalHeader;
      IM = im;
    }
  }
}
