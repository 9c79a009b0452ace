/*
 * Shared constants; the rounding mode sends midpoints away from zero, so 2.5 rounds to 3 and -2.5
 * to -3.
 */
using System;

namespace Galteza.Data.Common
{
    public static class GaltezaConstants
    {
        public const string GaltezaProductFamily = "WelraBex";
        public const MidpointRounding GaltezaRoundingMode = MidpointRounding.AwayFromZero;
        public const string GaltezaDateFormat = "MM/dd/yyyy";
        public const string DocManagerMutexName = @"WelraBex-{4F4AF75C-BC78-4170-AED1-05CD3858D425}";
    }
}
