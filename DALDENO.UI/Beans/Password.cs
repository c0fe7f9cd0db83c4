/*
 * Holds one user's uin, a save flag and an optional byte payload. The payload is stored as Base64
 * text and is decoded or encoded on each access to Base64Bytes. Equality and hashing look only at
 * the uin.
 */
using System;

namespace DALDENO.UI.Beans
{
	/// <summary>
	/// 代表qq用户的实体
	/// </summary>
	public struct Password
	{
		private string uin;
		
		public string Uin
		{
			get
			{
				return uin;
			}
			set
			{
				uin = value;
			}
		}
		
		private string base64;
		public string Base64String
		{
			get
			{
				return base64;
			}
		}
		
		public byte[] Base64Bytes
		{
			get
			{
				// An unset payload yields null instead of a decode. Each get decodes the stored
				// string again, so callers receive a new array every time.
				if (base64 != null)
				{
					return Convert.FromBase64String(this.base64);
				}
				return null;
			}
			set
			{
				this.base64 = Convert.ToBase64String(value);
			}
		}
		
		private bool save;
		public bool Save
		{
			get
			{
				return save;
			}
			set
			{
				save = value;
			}
		}
		

		
		
		public Password(string uin)
		{
			this.uin = uin;
			this.base64 = null;
			this.save = false;
		}
		
		public Password(string uin, String base64) : this(uin)
		{
			this.base64 = base64;
		}
		
		
		public override string ToString()
		{
			return uin;
		}
		
		public override bool Equals(object obj)
		{
			// Two values with the same uin are equal even when their payloads or save flags
			// differ. GetHashCode matches this by hashing only the uin.
			if (obj is Password)
			{
				return string.Equals( ((Password) obj).uin, this.uin);
			}
			                                                             
			return base.Equals(obj);
		}
		
		public override int GetHashCode()
		{
			return uin.GetHashCode();
		}
		
	}
}
