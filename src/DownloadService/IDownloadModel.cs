/*
 * Declares the model's Kill operation and a read-only SeverName.
 */
namespace DownloadService
{
    public partial interface IDownloadModel
    {
        void Kill();

        string SeverName { get; }
    }
}
