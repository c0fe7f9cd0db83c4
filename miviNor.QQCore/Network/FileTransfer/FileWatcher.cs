/*
 * Holds the state shared by both ends of a file transfer and the base behaviour of its subclasses.
 * This covers each side's addresses, ports and keys; the file's name, size, fragment layout and
 * checksums; the transfer status; and the shared packets, buffer, selector and duplicate monitor.
 * The constructor fills this side's identity from the logged-in user, and the peer's values are
 * set through the properties. CheckCondition compares the addresses to classify the network path,
 * and a subclass uses that result to choose a socket. Subclasses implement starting, stopping and
 * local file handling, and raise events through the Fire methods.
 */
#region Using Directives

using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using miviNor;
using miviNor.QQCore;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.Events;
#endregion

namespace miviNor.QQCore.Network.FileTransfer
{
	public abstract class FileWatcher
	{

		/// <summary>
		/// Values held in fileTransferStatus; FileReceiver moves from negotiating to receiving, and
		/// Finish returns it to none.
		/// </summary>
		public const int FT_NONE = 0;			//Do Nothing
		public const int FT_NEGOTIATING = 1;	//Not in file trans processer
		public const int FT_SENDING = 2;		//In file trans processer, sending packets
		public const int FT_RECEIVING = 3;		//In file trans processer, recv packets
		public const int FT_SAYING_HELLO = 4;
		public const int FT_SENDING_EOF = 5;	//In file trans processer,send eof packet
		public const int FT_SENDING_BASIC = 6;	//In file trans processer,send basic packet

		protected internal int myMajorPort;
		protected internal int myMinorPort;
		protected internal byte[] myLocalIp;
		protected internal byte[] myInternetIp;
		protected internal int myInternetPort;

		protected internal int hisMajorPort;
		protected internal int hisMinorPort;
		protected internal byte[] hisLocalIp;
		protected internal byte[] hisInternetIp;
		protected internal int hisInternetPort;

		protected internal byte[] myFileSessionKey;
		protected internal byte[] hisFileSessionKey;

		protected internal byte[] fileAgentKey;
		protected internal byte[] fileAgentToken;		

		protected internal uint hisQQ;
		protected internal uint myQQ;
		protected internal byte myFace;
		protected internal ushort sessionSequence;
		/// <summary>
		/// Set by CheckCondition from the four addresses.
		/// </summary>
		protected internal TransferPolicy condition;

		protected internal uint fileSize;
		protected internal string fileName;	//Word "File Name" Means "fileName" but not "localFileName"
		/// <summary>
		/// Set separately from fileSize; this class never derives one from the other.
		/// </summary>
		protected internal uint fragments;		
		protected internal string localFileName;
		
		/// <summary>
		/// Null until a subclass's OpenLocalFile succeeds.
		/// </summary>
		protected internal FileStream localFile;
		protected internal QQClient client;
		protected internal SlideWindow window;
		protected internal uint maxFragmentSize;
		protected internal byte[] fileMD5;
		protected internal byte[] fileNameMD5;
		/// <summary>
		/// Packet objects reused for every send, together with the shared buffer.
		/// </summary>
		protected internal FileDataPacket fdp;
		protected internal FileControlPacket fcp;
		protected internal Selector selector;
		/// <summary>
		/// Set by Shutdown; FileReceiver.Run checks it after each Select and then closes its
		/// sockets.
		/// </summary>
		protected internal bool shutdown;
		protected internal ByteBuffer buffer;
		protected internal bool useUdp;
		protected internal bool major;
		protected internal int fileTransferStatus;
		protected internal FilePacketMonitor monitor;


		/* Methods */

		public abstract void Shutdown();
		public abstract void Abort();
		public abstract void Finish();
		public abstract bool OpenLocalFile();
		public abstract void Start();

		/// <summary>
		/// Every transfer socket is a nonblocking IPv4 UDP socket, so reads wait on the selector
		/// rather than blocking a thread.
		/// </summary>
		protected internal static Socket Open()
		{
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			s.Blocking = false;
			return s;
		}


		/* Attributes */

		public virtual int HisMajorPort
		{
			get
			{
				return hisMajorPort;
			}
			set
			{
				this.hisMajorPort = value;
			}
		} 
		public virtual int HisMinorPort
		{
			get
			{
				return hisMinorPort;
			}
			set
			{
				this.hisMinorPort = value;
			}
		} 
		public virtual int MyMajorPort
		{
			get
			{
				return myMajorPort;
			}
			set
			{
				this.myMajorPort = value;
			}
		} 
		public virtual int MyMinorPort
		{
			get
			{
				return myMinorPort;
			}
			set
			{
				this.myMinorPort = value;
			}
		} 
		public virtual int MyInternetPort
		{
			get
			{
				return myInternetPort;
			}
			set
			{
				this.myInternetPort = value;
			}
		} 
		public virtual byte[] HisFileSessionKey
		{
			get
			{
				return hisFileSessionKey;
			}
			set
			{
				this.hisFileSessionKey = value;
			}
		} 
		public virtual uint HisQQ
		{
			get
			{
				return hisQQ;
			}
			set
			{
				this.hisQQ = value;
			}
		} 
		public virtual byte[] MyFileSessionKey
		{
			get
			{
				return myFileSessionKey;
			}
			set
			{
				this.myFileSessionKey = value;
			}
		} 
		public virtual uint MyQQ
		{
			get
			{
				return myQQ;
			}
			set
			{
				this.myQQ = value;
			}
		} 
		public virtual ushort SessionSequence
		{
			get
			{
				return sessionSequence;
			}
			set
			{
				this.sessionSequence = value;
			}
		}

		public virtual byte	MyFace
		{
			get
			{
				return myFace;
			}
			set
			{
				this.myFace = value;
			}
		}
		public virtual byte[] HisInternetIp
		{
			get
			{
				return hisInternetIp;
			}
			set
			{
				this.hisInternetIp = value;
			}
		} 
		public virtual byte[] HisLocalIp
		{
			get
			{
				return hisLocalIp;
			}
			set
			{
				this.hisLocalIp = value;
			}
		} 
		public virtual byte[] MyInternetIp
		{
			get
			{
				return myInternetIp;
			}
			set
			{
				this.myInternetIp = value;
			}
		} 
		public virtual byte[] MyLocalIp
		{
			get
			{
				return myLocalIp;
			}
			set
			{
				this.myLocalIp = value;
			}
		} 
		public virtual int HisInternetPort
		{
			get
			{
				return hisInternetPort;
			}
			set
			{
				this.hisInternetPort = value;
			}
		}
		public virtual TransferPolicy Condition
		{
			get
			{
				return condition;
			}
			set
			{
				this.condition = value;
			}
		}
		public virtual string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				this.fileName = value;
			}
		}

		public virtual uint FileSize
		{
			get
			{
				return fileSize;
			}

			set
			{
				fileSize = value;
			}
		}

		public virtual uint Fragments
		{
			get
			{
				return fragments;
			}
			set
			{
				fragments = value;
			}
		}
	
		public virtual string LocalFileName
		{
			get
			{
				return localFileName;
			}

			set
			{
				localFileName = value;
			}
		}

		public virtual uint MaxFragmentSize
		{
			get
			{
				return maxFragmentSize;
			}
			set
			{
				maxFragmentSize = value;
			}
		}


		public virtual byte[] FileMD5
		{
			get
			{
				return fileMD5;
			}
			set
			{
				fileMD5 = value;
			}
		}


		public virtual byte[] FileNameMD5
		{
			get
			{
				return fileNameMD5;
			}
			set
			{
				fileNameMD5 = value;
			}
		}


		public virtual int FileTransferStatus
		{
			get
			{
				return fileTransferStatus;
			}
			set
			{
				this.fileTransferStatus = value;
			}
		}

		/// <summary>
		/// Resolves the directory that contains localFileName to a full path; a null localFileName
		/// makes FileInfo throw.
		/// </summary>
		public virtual string LocalFilePath
		{
			get
			{
				FileInfo f = new FileInfo(localFileName);
				return new FileInfo(f.DirectoryName).FullName;
			}
		}
		/// <summary>
		/// Null until InitSlideWindow is first called.
		/// </summary>
		public virtual SlideWindow SlideWindow
		{
			get
			{
				return window;
			}
		}
		public virtual bool UseUdp
		{
			get
			{
				return this.useUdp;
			}
		}

		public virtual byte[] FileAgentKey
		{
			get
			{
				return fileAgentKey;
			}
			set
			{
				this.fileAgentKey = value;
			}
		}

		public virtual byte[] FileAgentToken
		{
			get
			{
				return fileAgentToken;
			}
			set
			{
				this.fileAgentToken = value;
			}
		}


	
		/* Events */

		public event FileAbortedHandler	FileAborted;
		public event FileFinishedHandler	FileFinished;
		public event FileInProgressHandler	FileInProgress;
		public event FileConnectedHandler	FileConnected;

		/* Constructor */

		public FileWatcher(QQClient client)
		{
			this.client = client;
			QQUser u = client.User;
			myQQ = u.UIN;
			myFileSessionKey = u.FileSessionKey;
			// The Internet address and port are both copied from the user's local address and
			// port.
			myInternetIp = u.LocalIP;
			myInternetPort = u.LocalPort;
			try
			{
				// Takes the first address DNS returns for this host; on any failure myLocalIp
				// stays null.
				myLocalIp = Util.GetIpByteArrayFromString(Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString()) ;
			}
			catch(Exception){}
			// Uses the first byte of the face entry in the user's contact info.
			myFace = Util.GetByte(u.ContactInfo.infos[u.ContactInfo.face], 0);
			fdp = new FileDataPacket(this);
			fcp = new FileControlPacket(this);
			monitor = new FilePacketMonitor();
			shutdown = false;
			fileTransferStatus = FT_NONE;
			// 65535 bytes holds any single UDP datagram.
			buffer = ByteBuffer.Allocate(65535);

		}
		/// <summary>
		/// Creates the window only once; later calls keep the first size, limit and max.
		/// </summary>
		public virtual void InitSlideWindow(uint size, uint limit, uint max)
		{
			if (window == null)
				window = new SlideWindow(size, limit, max);
		}
		

		/* Methods */

		protected internal virtual void FireFileAbortedEvent()
		{
			// Handlers run on the calling thread, and with no subscribers the event object is
			// simply dropped.
			FileEvent e = new FileEvent(this);
			if (FileAborted != null)
				FileAborted(this, e);
		}

		protected internal virtual void FireFileFinishedEvent()
		{
			FileEvent e = new FileEvent(this);
			if (FileFinished != null)
				FileFinished(this, e);
		}

		protected internal virtual void FireFileInProgressEvent()
		{
			FileEvent e = new FileEvent(this);
			if (FileInProgress != null)
				FileInProgress(this, e);
		}

		protected internal virtual void FireFileConnectedEvent()
		{
			FileEvent e = new FileEvent(this);
			if (FileConnected != null)
				FileConnected(this, e);
		}


		protected internal virtual void CheckCondition()
		{
			// Equal Internet addresses give SameLan, and this check comes before any other.
			if (Util.IsIpEquals(myInternetIp, hisInternetIp))
			{
				this.Condition = TransferPolicy.SameLan;
			}
			else
			{
				
				// in_ is true when this side's Internet and local addresses differ, and out_ is
				// the same test for the peer. If only this side's addresses differ the result is
				// In, and if neither side's do it is Wan.
				bool in_ = !Util.IsIpEquals(this.myInternetIp, this.myLocalIp);
				bool out_ = !Util.IsIpEquals(this.hisInternetIp, this.hisLocalIp);
				if (in_ && out_)
					this.Condition = TransferPolicy.AllBehind;
				else if (in_)
					this.Condition = TransferPolicy.In;		
				else if (out_)
					this.Condition = TransferPolicy.Out;
				else
					this.Condition = TransferPolicy.Wan;
			}
		}

	}

}
