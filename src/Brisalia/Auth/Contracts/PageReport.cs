/*
 * Defines two row shapes for page reports. Each property has a ReportData DataIndex from 2 to 5.
 * The classes differ only at index 3: ReaderCount in one and OpenCount in the other.
 */
using System;
using Brisalia.Auth.Contracts.Reports;

namespace Brisalia.Auth.Contracts
{
    public class PageReport
    {
        [ReportData(DataIndex = 2)]
        public Int32 PageNumber { get; set; }

        [ReportData(DataIndex = 3)]
        public Int32 ReaderCount { get; set; }

        [ReportData(DataIndex = 4)]
        public Double AverageDuration { get; set; }

        [ReportData(DataIndex = 5)]
        public Double TotalDuration { get; set; }
    }

    public class PageReportByReader
    {
        [ReportData(DataIndex = 2)]
        public Int32 PageNumber { get; set; }

        [ReportData(DataIndex = 3)]
        public Int32 OpenCount { get; set; }

        [ReportData(DataIndex = 4)]
        public Double AverageDuration { get; set; }

        [ReportData(DataIndex = 5)]
        public Double TotalDuration { get; set; }
    }
}
