/*
 * Delegate for orientation listeners, whose args carry the new width and height.
 */
using System.Runtime.CompilerServices;
using ZXing;
using GenericConnector.ScanConnection.Model;

namespace GenericConnector.Droid.Services
{
    public delegate void OrientationChangeEventHandler(object sender, OrientationChangeEventArgs e);
}
