/*
 * Update for a processing step, with optional progress and output text.
 */
namespace Brisalia.ppdf.Contracts
{
    public class ProcessingStepUpdate
    {
        public int? Progress { get; set; }
        public string Output { get; set; }
    }
}
