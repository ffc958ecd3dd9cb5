// Stand-ins for the plain types that the SDK interfaces name.
namespace PaperPlaneTools
{
    public class Alert { }
}

namespace Tutela
{
    public class FailedToInitializeEventArgs : System.EventArgs { }
}
