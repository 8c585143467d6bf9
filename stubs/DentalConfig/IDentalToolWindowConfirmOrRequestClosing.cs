// Stand-in for the DentalConfig library's tool-window closing contract, written from this program's
// calls: a tool window's content asks its host to close it, and confirms before it is closed.
namespace DentalConfig
{
    public delegate void RequestClosingEvent(object sender);

    public interface IDentalToolWindowConfirmOrRequestClosing
    {
        /// <summary>Raised by the content when it wants its host window closed.</summary>
        event RequestClosingEvent RequestClosing;

        /// <summary>true when the content may be closed now.</summary>
        bool ConfirmClosing();
    }
}
