using System;

namespace GenericConnector.ScanConnection.Model
{
    /// <summary>The screen's new size in dp after a rotation.</summary>
    public class OrientationChangeEventArgs : EventArgs
    {
        public OrientationChangeEventArgs(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
