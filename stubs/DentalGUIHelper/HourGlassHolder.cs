// Stand-in for the DentalGUIHelper library's HourGlassHolder, written from this program's calls:
// shows the wait cursor over the whole program while at least one holder is alive.
using System;
using System.Windows.Input;

namespace DentalGUIHelper
{
    public class HourGlassHolder : IDisposable
    {
        // The holders alive on this (UI) thread, and the cursor override from before the first of them.
        [ThreadStatic]
        private static int _activeHolders;
        [ThreadStatic]
        private static Cursor _cursorBefore;

        private bool _disposed;

        public HourGlassHolder()
        {
            if (_activeHolders == 0)
                _cursorBefore = Mouse.OverrideCursor;
            _activeHolders++;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// When the last live holder is disposed, the cursor override from before the first one is
        /// restored, whatever order nested holders are disposed in. A second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _activeHolders--;
            if (_activeHolders == 0)
            {
                Mouse.OverrideCursor = _cursorBefore;
                _cursorBefore = null;
            }
        }
    }
}
