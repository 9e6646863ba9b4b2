// Stand-in for the ThoughtWorks.QRCode library: its Codec.Util namespace, imported by the callers; nothing in it is used.
namespace ThoughtWorks.QRCode.Codec.Util
{
    internal static class QRCodeUtility { }
}
