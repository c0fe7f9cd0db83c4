using System.Runtime.CompilerServices;

// The stand-in file peer and the tests fill and parse FileDataPacket, whose fill and parse are internal.
[assembly: InternalsVisibleTo("miviNor.Stubs")]
[assembly: InternalsVisibleTo("miviNor.Tests")]
