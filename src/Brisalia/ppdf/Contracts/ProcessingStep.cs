/*
 * Names the processing steps. Version.ProcessInfo keys its per-step info by these, and members are
 * numbered by their position.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum ProcessingStep
    {
        ConvertToPdf,
        ProtectPdf,
        PublishToWebViewerOBSOLETE,
        GenerateThumbnail,
        ConvertToWeb,
        ConvertImageToPdf,
        FullTextIndex,
        GenerateVideoThumbnail,
        DecodeCapturedContent,
        ConvertAudioToWeb,
        OptimizeImage,
        PublishToWebViewerV2,
        ProtectPdfV2
    }
}
