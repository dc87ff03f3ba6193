/*
 * Selects the folder that ILocalFileStorageAdapter methods address: PDFs, signatures, photos or
 * audio records.
 */
using MvvmCross;

namespace ValsaVio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public enum LocalStorageDirectory
    {
        PDFs,
        Signatures,
        Photos,
        AudioRecords
    }
}
