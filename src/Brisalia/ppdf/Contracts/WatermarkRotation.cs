/*
 * Defines the accepted watermark rotation values and the error text that lists them, so the
 * message must stay in step with the list.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public static class WatermarkRotation
    {
        public const string INVALID_ROTATION_MESSAGE = "Invalid Watermark Rotation value. Accepted values are: 0, 45, 90, 180, 270";

        public static readonly List<int> AllowedRotations = new List<int>()
        {
            0, 45, 90, 180, 270
        };
    }
}
