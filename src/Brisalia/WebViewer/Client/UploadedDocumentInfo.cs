/*
 * Alias and link returned after a document upload or update.
 */
using System;

namespace Brisalia.WebViewer.Client
{
    public class UploadedDocumentInfo
    {
        public Uri WebLink { get; set; }
        public string Alias { get; set; }
    } 
}
