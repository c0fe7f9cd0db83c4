/*
 * Holds a uin with an optional password stored as Base64 text and a save flag, and compares and
 * hashes by uin alone.
 */
using System;

namespace miviNor.UI.Beans {
  public struct Password {
    string uin;
    string base64;
    bool save;

    public string Uin {
      get { return uin; }
      set { uin = value; }
    }
    public string Base64String {
      get { return base64; }
    }
    public byte[] Base64Bytes {
      get {
        // Decodes on every read, so each call returns a new array, or null when no password is
        // stored.
        if (base64 != null) return Convert.FromBase64String(base64);
        else return null;
      }
      // A null value throws ArgumentNullException, so this setter cannot clear the stored text.
      set { base64 = Convert.ToBase64String(value); }
    }
    public bool Save {
      get { return save; }
      set { save = value; }
    }

    public Password(string uin) {
      this.uin = uin;
      base64 = null;
      save = false;
    }
    public Password(string uin, string base64)
        : this(uin) {
      this.base64 = base64;
    }

    public override string ToString() { return uin; }

    public override bool Equals(Object obj) {
      if (obj is Password) return string.Equals(((Password)obj).uin, uin);
      else return base.Equals(obj);
    }

    public override int GetHashCode() { return uin.GetHashCode(); }
  }
}
