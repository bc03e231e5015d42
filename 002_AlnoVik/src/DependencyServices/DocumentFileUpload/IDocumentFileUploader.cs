/*
 * Uploads one DocumentFile as an awaitable task; each implementation carries out the transfer.
 */
using AlnoVik.MvvM.Models;
using System.Threading.Tasks;

namespace AlnoVik.DependencyServices.DocumentFileUpload
{
    public interface IDocumentFileUploader
    {
        Task UploadFile(DocumentFile file);
    }
}
