/*
 * Per-format settings: whether to reprocess that format and an optional setting id, null when not
 * configured.
 */
using System;
using Brisalia.Commons.Config;
using Brisalia.Commons.NetStandard2.Config;
using Brisalia.ppdf.Contracts;

namespace asyncReprocessor
{
    public class ContentTypeConfig
    {
        public bool ShouldProcess { get; set; }
        public Guid? ContentSettingId { get; set; }
    }
}
