using System;

namespace RapidRebar
{
    /// <summary>
    /// The licence of this build of RapidRebar: it ends on expirationDate.
    /// </summary>
    internal static class CheckEntitlement
    {
        internal static readonly DateTime expirationDate = new DateTime(2026, 8, 1);

        internal static bool IsExpired()
        {
            // Local clock; with >= the expiration date itself already counts as expired.
            return DateTime.Now >= expirationDate;
        }
    }
}
