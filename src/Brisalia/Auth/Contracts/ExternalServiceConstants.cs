/*
 * Exposes one fixed Guid, ExternalServiceId, parsed once when the class initializes.
 */
using System;

namespace Brisalia.Auth.Contracts
{
    public static class ExternalServiceConstants
    {
        public static readonly Guid ExternalServiceId = Guid.Parse("ea61de78-220f-4303-aa3a-56c2d695dd5c");
    }
}
