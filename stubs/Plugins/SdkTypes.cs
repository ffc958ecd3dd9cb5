// Stand-ins for the plain types that the SDK interfaces name.
namespace PaperPlaneTools
{
    public class Alert
    {
        public string Title;
        public string Message;
    }
}

namespace Tutela
{
    public class FailedToInitializeEventArgs : System.EventArgs
    {
        public string Reason;
    }
}
