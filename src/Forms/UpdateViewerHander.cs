/*
 * Delegate type for handlers that receive a sender and UpdateViewerEventArgs.
 */
namespace DorriTia.Forms
{
    public delegate void UpdateViewerHander(object sender, UpdateViewerEventArgs e);
}
